/*
 * While generateRoad is set, spawns a pickup from the Resources prefab named Health at random
 * intervals of 1 to 5 seconds. Each one is made a child of this spawner, moved up or down by a
 * whole number, and given timeExist and mass through its step component.
 */
using UnityEngine;

public class GenerateHealth : MonoBehaviour {
	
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
			time-=Time.deltaTime;
			if (time<0) {
				setRundomTime();
				createInstance();
			}
		}
	}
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
		GameObject healthPrefab = Instantiate(Resources.Load("Health", typeof(GameObject))) as GameObject;
		healthPrefab.transform.position = transform.position;
		healthPrefab.transform.parent = transform;
		// Integer Range excludes the upper bound, so offsets run from -6 to 5.
		int randomNum = Random.Range(-6,6);
		healthPrefab.transform.localPosition = healthPrefab.transform.localPosition+ new Vector3 (0,randomNum,0);
		step st = healthPrefab.GetComponent<step> ();
		st.time = timeExist;
		st.mass = mass;
	} 
}
