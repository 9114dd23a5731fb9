using UnityEngine;

public class testAwake : MonoBehaviour {

	/// <summary>
	/// Logs each lifecycle callback to show the order in which they are called.
	/// </summary>
	void Awake()
	{
		Debug.Log ("Awake");

	}

	// Use this for initialization
	void Start () {
		Debug.Log ("Start");
	}

	void OnEnable()
	{
		Debug.Log ("OnEnable");
	}
	
	// Update is called once per frame
	void Update () {
		Debug.Log ("Update");
	}

	void LateUpdate()
	{
		Debug.Log ("LateUpdate");
	}

	void OnDestroy()
	{
		Destroy (this);

		Debug.Log ("OnDestroy");
	}
}
