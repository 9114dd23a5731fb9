/*
 * Closes the generic Test over TestRespT by reflection and invokes it with a response delegate
 * held only as object, which reaches OnResp.
 */
using UnityEngine;

public class TestRespT
{

}

public class TestReflectCallBack : MonoBehaviour 
{

	private object func;

	public void Test<RespT>(OnServerResponse<RespT> resp, object obj)
	{
		resp.Invoke (null, (RespT)obj);
	}

	void OnResp(string str, TestRespT resp)
	{
		Debug.Log (resp.GetType().Name);
	}

	// Use this for initialization
	void Start ()
	{
		OnServerResponse<TestRespT> onResp = new OnServerResponse<TestRespT> (this.OnResp);

		func = onResp;

		System.Reflection.MethodInfo methodInfo = GetType ().GetMethod ("Test");
		// GetMethod returns the open generic definition, which cannot be invoked until bound to a
		// type.
		methodInfo = methodInfo.MakeGenericMethod (typeof(TestRespT));
		object returnVal = methodInfo.Invoke (this, new object[]{func, new TestRespT()});
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
