/*
 * When a player enters this trigger, plays the pickup sound, grants that player a pulse and
 * destroys the pickup.
 */
using UnityEngine;

public class PulseBombFound : MonoBehaviour {
	void OnTriggerEnter(Collider collider){
		if (collider.tag == "Player") {
			GameManager.instance.PlaySound(GameManager.Sounds.pulsecollect);
			Player player = collider.gameObject.GetComponent<Player>();
			player.AddPulseBomb();
			Destroy (this.gameObject);
		}
	}
}
