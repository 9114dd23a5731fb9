/*
 * Sends one request object through HttpBehaviour and waits for the reply. Request finds
 * HttpBehaviour.Request by reflection with the request's runtime type, yields each frame until the
 * callback sets done, and then calls onFinished with pkg.obj only when both the transport and
 * errorCode succeeded. In every other case it calls onError.
 */
using System;
using System.Collections;

/// <summary>
/// 按协议号发一个请求 (HttpWrapper.6), 经 HttpBehaviour 发送, 回复是 ObjPackage
/// </summary>
public class HttpRequester
{
	private bool showLoading;
	private string url;
	private object request;

	public HttpRequester(bool showLoading, string url, object request)
	{
		this.showLoading = showLoading;
		this.url = url;
		this.request = request;
	}

	public IEnumerator Request<T>(Action<T> onFinished, Action onError = null)
	{
		bool done = false;
		HttpWrapper.ObjPackage<T> pkg = null;
		OnServerResponse<HttpWrapper.ObjPackage<T>> onResponse = (string err, HttpWrapper.ObjPackage<T> resp) =>
		{
			// A transport error throws the reply away, so the error path below is taken even if a
			// package arrived.
			pkg = err == null ? resp : null;
			done = true;
		};
		// 请求类型只在运行时知道
		typeof(HttpBehaviour).GetMethod("Request").MakeGenericMethod(new Type[] { request.GetType(), typeof(HttpWrapper.ObjPackage<T>) })
			.Invoke(SingletonBehaviour<HttpBehaviour>.instance, new object[] { url, request, onResponse, true, true, showLoading, true, true, false });
		while (!done)
			yield return null;

		if (pkg != null && pkg.errorCode == CommonErrors.Success)
		{
			if (onFinished != null)
				onFinished(pkg.obj);
		}
		else if (onError != null)
		{
			onError();
		}
	}
}
