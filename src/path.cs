using UnityEngine;

/// <summary>
/// The road: spawns a Road wall piece as a child of this object every 1 to 5 seconds while
/// generateRoad is true.
/// </summary>
public class path : MonoBehaviour {

	float time;
	public float mass = -1;
	public float timeExist = 10;
	public bool generateRoad=true;

	void Start () {
		setRundomTime ();
	}

	// Update is called once per frame
	void Update () {
		if (generateRoad) {
			time -= Time.deltaTime;
			if (time < 0) {
				setRundomTime ();
				createInstance ();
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
		GameObject roadPrefab = Instantiate(Resources.Load("Road", typeof(GameObject))) as GameObject;
		roadPrefab.transform.position = transform.position;
		roadPrefab.transform.parent = transform;
		// Integer Random.Range excludes the max, so the offset is -6 to 5.
		int randomNum = Random.Range(-6,6);
		roadPrefab.transform.localPosition = roadPrefab.transform.localPosition+ new Vector3 (0,randomNum,0);
		step st = roadPrefab.GetComponent<step> ();
		st.time = timeExist;
		st.mass = mass;
	}
}
