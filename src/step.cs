using UnityEngine;

/// <summary>
/// Moves its object along x by mass units a second, and destroys it once time, in seconds, has run
/// out. The generators set both on each piece they spawn.
/// </summary>
public class step : MonoBehaviour {

	public float time;
	public float mass;

	// Update is called once per frame
	void Update () {
		transform.position = transform.position + new Vector3 (mass * Time.deltaTime, 0, 0);
		time -= Time.deltaTime;
		if (time < 0) {
			Destroy (this.gameObject);
		}
	}
}
