/*
 * Handles the network side of HttpBehaviour. DoConnectServer first clears the session and keys,
 * then sends an unencrypted first-connect request through DoRequest. On success it stores the
 * session id and derives the AES key from it and the returned random bytes. Later DoRequest calls
 * use these to encrypt bodies and decrypt replies. DoRequest serializes with protobuf-net, tries
 * each server address in turn and turns failures into a code. It then clears the session on
 * expiry, offers a retry dialog, or delivers the result to the callback or to ResponseData under
 * its request id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System;
using ProtoBuf;

public partial class HttpBehaviour
{
	// 无法连接服务器 (本地化键)
	private const string CANNOT_CONNECT = "800";

	public static byte[] Md5Sum(byte[] data)
	{
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider ();
		return md5.ComputeHash (data);
	}

	// AES-CBC-PKCS7, 与 MyPBFileHelper 相同
	private static byte[] Crypt(byte[] data, byte[] key, byte[] iv, bool encrypt)
	{
		using (RijndaelManaged rd = new RijndaelManaged())
		{
			rd.Mode = CipherMode.CBC;
			rd.Padding = PaddingMode.PKCS7;
			using (ICryptoTransform t = encrypt ? rd.CreateEncryptor(key, iv) : rd.CreateDecryptor(key, iv))
			{
				// The whole buffer is processed in one call; when decrypting, a wrong key or IV or
				// damaged data makes this throw, and DoRequest's catch turns that into an error
				// code.
				return t.TransformFinalBlock(data, 0, data.Length);
			}
		}
	}

	#region 连接服务器
	IEnumerator DoConnectServer(OnServerResponse<ConnectServer> onResponse)
	{
		// 首次连接: 没有session, 也没有密钥
		CurrentSession = SESSION_NULL;
		EncryptKey = null;
		EncryptIV = null;
		string code = null;
		LoginResponse resp = null;
		// The trailing flags are showLoading true, retry false, includeOther false and isRetrying
		// false, so a failed first connect comes back here as a code instead of opening the retry
		// dialog.
		yield return StartCoroutine(DoRequest<ServerAccept, LoginResponse>(SESSION_FIRSTCONNECT, new ServerAccept(), false, null, null,
			false, null, null, (string err, LoginResponse r) => { code = err; resp = r; }, null, null, true, false, false, false));

		// A missing reply without a code is reported as CANNOT_CONNECT, so onResponse always
		// receives a non-null code on failure.
		if (code != null || resp == null)
		{
			onResponse(code ?? CANNOT_CONNECT, null);
			yield break;
		}
		CurrentSession = resp.sessionId;
		SessionKey = resp.sessionId;
		EncryptIV = resp.randomBytes;
		// The key depends on the new session id, so it must be derived only after a successful
		// reply and never carried over from an older session.
		EncryptKey = CreateKey(resp.sessionId, resp.randomBytes);
		onResponse(null, resp.config);
	}
	#endregion

	#region 基础请求
	IEnumerator DoRequest<RequestT, ResponseT>(string url, RequestT request, bool er, byte[] erKey, byte[] erIV,
		bool dr, byte[] drKey, byte[] drIV, OnServerResponse<ResponseT> onResponse, Func<bool> expire, Action<float> progress,
		bool showLoading, bool retry, bool includeOther, bool isRetrying)
	{
		// The id is taken before any waiting so it stays unique, and it is only used as the
		// ResponseData key when no callback was given.
		int reqId = RequestID++;
		if (showLoading && SysDelegate.showLoading != null)
			SysDelegate.showLoading();

		byte[] body;
		using (MemoryStream ms = new MemoryStream())
		{
			Serializer.Serialize(ms, request);
			body = ms.ToArray();
		}
		// 没有密钥时(首次连接前)不加密
		er = er && erKey != null;
		dr = dr && drKey != null;
		if (er)
			body = ByteToBase64Byte(Crypt(body, erKey, erIV, true));
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers[SESSION_SESSION] = CurrentSession;
		headers["er"] = er ? "1" : "0";
		headers["dr"] = dr ? "1" : "0";
		headers["includeOther"] = includeOther ? "1" : "0";

		string code = CANNOT_CONNECT;
		ResponseT resp = default(ResponseT);
		// 依次尝试服务器地址, 连不上或超时换下一个
		for (int i = 0; i < urls.Length; ++i)
		{
			WWW www = new WWW(urls[i] + url, body, headers);
			bool expired = false;
			while (!www.isDone)
			{
				if (progress != null)
					progress(www.progress);
				if (expire != null && expire())
				{
					expired = true;
					break;
				}
				yield return null;
			}
			if (progress != null)
				progress(1f);
			if (expired)
				continue;
			if (!string.IsNullOrEmpty(www.error))
			{
				// 有HTTP状态码时用状态码(如902), 否则是连接失败
				if (!char.IsDigit(www.error[0]))
					continue;
				code = PurgeDigits(www.error);
				break;
			}
			try
			{
				byte[] data = www.bytes;
				if (dr)
					data = Crypt(Base64ByteToByte(data), drKey, drIV, false);
				using (MemoryStream ms = new MemoryStream(data))
				{
					resp = Serializer.Deserialize<ResponseT>(ms);
				}
				// A null code marks success for everything after the loop.
				code = null;
			}
			catch (Exception e)
			{
				Debug.LogError(url + ": " + e.Message);
				// A reply that fails to decrypt or deserialize still ends the loop at the break
				// below, so no other address is tried.
				code = ExceptionConst.ERROR.ToString();
			}
			break;
		}

		if (showLoading && SysDelegate.hideLoading != null)
			SysDelegate.hideLoading();

		// On session expiry neither onResponse nor ResponseData gets a result; the keys are
		// cleared and the ReConnect broadcast takes over.
		if (code == ExceptionConst.SESSION_EX.ToString())
		{
			// session过期: 回到开始界面重新连接
			CurrentSession = SESSION_NULL;
			EncryptKey = null;
			EncryptIV = null;
			MsgCenterT<int>.instance.Broadcast((int)MessageType.ReConnect);
			yield break;
		}
		// The retry dialog replaces delivery: onResponse is not called. When either delegate is
		// missing, the error falls through to the normal delivery below.
		if (code != null && retry && SysDelegate.showWarning != null && SysDelegate.getLocalStr != null)
		{
			SysDelegate.showWarning(SysDelegate.getLocalStr("networking_cannotConnect"), SysDelegate.getLocalStr(code),
				SysDelegate.getLocalStr("networking_retry"), RetryLastRequest, false);
			yield break;
		}
		if (onResponse != null)
			onResponse(code, resp);
		else
			ResponseData[reqId] = new HttpResponse(code, resp);
	}
	#endregion
}
