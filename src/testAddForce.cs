using UnityEngine;
using System.Collections;

public class testAddForce : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine (AddForce ());
	}

	IEnumerator AddForce()
	{
		yield return new WaitForSeconds(3f);
		
		// A single 10-unit impulse along z, after 3 s of scaled time.
		rigidbody.AddForce (0, 0, 10, ForceMode.Impulse);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
