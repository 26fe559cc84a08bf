/*
 * Drops a pickup loaded from the Resources prefab PulseBomb every 1 to 5 seconds while
 * generateRoad is true, parents it here and gives its step component timeExist and mass.
 */
using UnityEngine;

public class GeneratePulseBomb : MonoBehaviour {

	float time;
	public float mass = -1;
	public float timeExist = 10; 
	public bool generateRoad=true;
	
	void Start () {
		setRundomTime ();
	}
	
	// Update is called once once per frame
	void Update () {
		if (generateRoad) {
			time -= Time.deltaTime;
			if (time < 0) {
				setRundomTime ();
				createInstance ();
			}
		}
	}
	/// <summary>
	/// Destroys only children tagged Road; ResetGame calls this to empty the spawner.
	/// </summary>
	public void removeWave(){
		foreach(Transform child in transform){
			if(child.gameObject.tag=="Road"){
				Destroy(child.gameObject);
			}
		}
	}
	private void setRundomTime(){
		time = Random.Range (1f, 5f);
	}
	
	private void createInstance(){
		GameObject pulsePrefab = Instantiate(Resources.Load("PulseBomb", typeof(GameObject))) as GameObject;
		pulsePrefab.transform.position = transform.position;
		pulsePrefab.transform.parent = transform;
		int randomNum = Random.Range(-6,6);
		pulsePrefab.transform.localPosition = pulsePrefab.transform.localPosition+ new Vector3 (0,randomNum,0);
		step st = pulsePrefab.GetComponent<step> ();
		st.time = timeExist;
		st.mass = mass;
	} 

}
