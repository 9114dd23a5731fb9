/*
 * Picks a nonzero seed, draws 400 floats each from XSRandom and Unity's Random, and logs both
 * means and the XSRandom values.
 */
using UnityEngine;
using LocalUtils;
using LocalUtils.AdditionalMath;

public class TestRand : MonoBehaviour {

	// Use this for initialization
	void Start () {
		int seed = 0;
		// Redraws until the seed is nonzero.
		while(seed==0)
		{
			seed = Random.Range(int.MinValue, int.MaxValue);
		}

		Debug.Log ("seed "+seed);

		XSRandom rand = new XSRandom (seed);
		string str = string.Empty;

		double mean = 0;
		double mean1 = 0;
		for (int i=0; i<400; i++) 
		{
			float randf = rand.Randf ();
			mean += randf;

			mean1 += Random.value;

			str += randf+"\n";
		}

		mean /= 400;

		mean1 /= 400;

		Debug.Log ("mean = "+mean+",mean1 = "+mean1);

		Debug.Log (str);
	}
}
