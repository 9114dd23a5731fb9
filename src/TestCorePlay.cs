using UnityEngine;

public class TestCorePlay : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Application.targetFrameRate = 60;
		// Half-speed game time also stretches any scaled-time waits.
		Time.timeScale = 0.5f;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
