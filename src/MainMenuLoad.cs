using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuLoad : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void loadMainMenu(){
		// The game scene is unloaded first, then Menu replaces all loaded scenes.
		SceneManager.UnloadScene("game");
		SceneManager.LoadScene("Menu", LoadSceneMode.Single);
	}
}
