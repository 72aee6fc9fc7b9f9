/*
 * Fills the container with 30 bird instances at random spots inside the maxX and maxY bounds. It
 * then adds one more at the left edge now and then. Each frame it moves every bird right and
 * destroys any bird past maxX.
 */
using UnityEngine;

public class MapBirds : MonoBehaviour {
	
	public Transform maxY;
	public Transform maxX;
	
	public Transform pigeonContainer;
	public GameObject pigeonPrefab;
	
	public float speed = 3f;
	
	float spawnTime = 1f;
	// Use this for initialization
	void Start () {
		for(int i = 0; i < 30; i ++) {
			GameObject newBird = Instantiate(pigeonPrefab) as GameObject;
			newBird.transform.parent = pigeonContainer;
			
			newBird.transform.localPosition = new Vector3(Random.Range(0,maxX.localPosition.x),Random.Range(0,maxY.localPosition.y),0);
			newBird.transform.eulerAngles = new Vector3(0,0,-45);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time >= spawnTime) {
			
			GameObject newBird = Instantiate(pigeonPrefab) as GameObject;
			newBird.transform.parent = pigeonContainer;
			
			newBird.transform.localPosition = new Vector3(0,Random.Range(0f,maxY.localPosition.y),0);
			newBird.transform.eulerAngles = new Vector3(0,0,-45);
			
			newBird.animation.Play("Flying");
			
			// The next spawn comes 1 to 4 seconds after this one; the first one waits until one
			// second of game time.
			spawnTime = Time.time + Random.Range(1f,4f);
		}
		
		foreach(Transform t in pigeonContainer.transform) {
			if(t.localPosition.x > maxX.localPosition.x)
				Destroy(t.gameObject);
			else {
				// A bird moves speed units a second.
				t.Translate(Vector3.right * (Time.deltaTime * speed));
				t.animation.Play("Flying");
			}
		}
	}
}
