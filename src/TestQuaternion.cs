using UnityEngine;

public class TestQuaternion : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Quaternion a = Quaternion.Euler (0, 90, 0);
		Quaternion b = Quaternion.Euler (90, 0, 0);

		// a applies first, then b: right turns to (0,0,-1), then to roughly (0,1,0).
		Debug.Log ( b*a * Vector3.right);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
