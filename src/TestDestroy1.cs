using UnityEngine;

public class TestDestroy1 : MonoBehaviour {

	private TestDestroy2 destroy2;

	// Use this for initialization
	void Start () {
		destroy2 = this.gameObject.GetComponent<TestDestroy2> ();
	}
	
	// Update is called once per frame
	void Update () {
		// Unity's overloaded null check is true once the component is destroyed, even though the
		// reference remains.
		if (destroy2 != null) {
			Debug.Log (destroy2.name);
		} else {
			Debug.Log ("null");
		}
	}
}
