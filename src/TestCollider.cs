using UnityEngine;

public class TestCollider : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// This fires only if one collider is a trigger and one side has a rigidbody.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		Debug.Log ("collide with "+other.name);
	}
}
