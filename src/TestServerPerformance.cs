/*
 * Holds inspector fields only: user name, test count, delay minutes and repeat count.
 */
using UnityEngine;

public class TestServerPerformance : MonoBehaviour {

	public string userName;

	public int testCnt = 500;

	public float delayMinutes = 1f;

	public int repeatCnt = 1;
}
