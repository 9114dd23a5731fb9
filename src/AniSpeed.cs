/*
 * Component whose per-frame Update is empty, so it does nothing.
 */
using UnityEngine;

public class AniSpeed : MonoBehaviour {

	void Update ()
  {
	}
}
