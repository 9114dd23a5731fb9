using UnityEngine;

public class testCompondCollider : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// The default force mode applies this once, for a single physics step.
		rigidbody.AddForce (Vector3.forward * 100);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other)
	{
		Debug.Log ("Compond Collide");
	}
}
