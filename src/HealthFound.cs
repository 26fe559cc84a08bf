using UnityEngine;

public class HealthFound : MonoBehaviour {
	
	public float hillPower = 10;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	/// <summary>
	/// Heals the player that touches this pickup, then removes the pickup so it is used once.
	/// </summary>
	void OnTriggerEnter(Collider collider){
		if (collider.tag == "Player") {
			GameManager.instance.PlaySound(GameManager.Sounds.healthcollect);
			Player player = collider.gameObject.GetComponent<Player>();
			// Throws if a "Player"-tagged collider has no Player component.
			player.GetHill(hillPower);
			Destroy (this.gameObject);
		}
	}

}
