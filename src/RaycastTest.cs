using UnityEngine;

public class RaycastTest : MonoBehaviour {

	RaycastHit hit;
	Ray ray;
	// Use this for initialization
	void Start () {
		// This ray is never used; Update casts from the current position and forward instead.
		ray.direction = this.gameObject.transform.forward;
		ray.origin = this.gameObject.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		print ("hello matee");
		Debug.DrawRay(transform.position, transform.forward);
		// Casts up to 1000 units every frame and logs whatever it hits first.
		if (Physics.Raycast (transform.position, transform.forward, out hit, 1000)) {
			print (hit.collider.name + " WAS hIT BY THE TEST");
		}
	}
}
