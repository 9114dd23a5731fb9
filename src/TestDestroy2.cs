using UnityEngine;

public class TestDestroy2 : MonoBehaviour {

	private GameObject fx;

	private GameObject fx1;

	// Use this for initialization
	void Start () {
		GameObject original = Resources.Load ("art/fx_person_buff_baoji") as GameObject;

		fx = Instantiate (original);
		fx.SetActive (true);

		fx1 = fx;

		// Destroy is deferred to the end of the frame. Afterwards both fx and fx1 compare equal to
		// null, since they are the same object.
		Destroy (fx);
	}
	
	// Update is called once per frame
	void Update () {
	
		Debug.Log (fx1+","+fx);
	}
}
