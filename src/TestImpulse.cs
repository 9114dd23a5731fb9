using UnityEngine;
using System.Collections;

public class TestImpulse : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Forward impulse now, then an equal backward impulse after 2 s of scaled time.
		rigidbody.AddForce (Vector3.forward, ForceMode.Impulse);
		StartCoroutine (ForceBack ());
	}

	IEnumerator ForceBack ()
	{
		yield return new WaitForSeconds (2f);

		rigidbody.AddForce (-Vector3.forward, ForceMode.Impulse);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
