/*
 * Singleton HTTP client for protobuf requests, built on DoRequest coroutines that take key and IV
 * arguments for encrypting requests and decrypting responses. Request, ConnectServer and Login
 * each store the call in lastRecord before starting a coroutine, so RetryLastRequest can replay
 * the latest one through reflection. RequestResource starts a request without recording it.
 * DoLogin reads its result afterwards from ResponseData by request id through ResultFormatter,
 * which removes the entry. Awake creates ResponseData, so it must run before any request starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using LocalUtils;
using System.Text;
using System;
using ProtoBuf;

public partial class HttpBehaviour: SingletonBehaviour<HttpBehaviour>
{
	// 服务器地址列表
	public string[] urls = new string[]{ "http://localhost:8080/zhmjServer/"};

	// 超时可重试
	private const float TimeoutRetry = 20f;

	// 请求ID
	private int RequestID = 0;

	/// <summary>
	/// CurrentSession starts with this same text, which is a four-letter string and not a null
	/// reference.
	/// </summary>
	private const string SESSION_NULL = "null";

	private string CurrentSession = "null";

	private string SessionKey;
	
	/// <summary>
	/// ConnectServer and Login store these names in lastRecord.url, and RetryLastRequest matches
	/// the first two by their literal text, so a change to either value must be made in both
	/// places.
	/// </summary>
	private const string SESSION_FIRSTCONNECT = "firstConnect";
	private const string SESSION_LOGIN = "login";
	private const string SESSION_REGISTER = "register";
	private const string SESSION_SESSION = "session";

	#region 加密
	/// <summary>
	/// The same pair is passed as both the request key and IV and the response key and IV in every
	/// DoRequest call below.
	/// </summary>
	byte[] EncryptKey;
	byte[] EncryptIV;
	#endregion
	
	#region 返回值接口
	/// <summary>
	/// Holds results keyed by request id until ResultFormatter reads and removes them; Awake
	/// creates it.
	/// </summary>
	private Dictionary<int, HttpResponse> ResponseData;
	
	/// <summary>
	/// Pairs the response code with an untyped response object, which ResultFormatter casts back to
	/// the type the caller expects.
	/// </summary>
	private struct HttpResponse
	{
		public string Code;
		public object ResponseValue;
        public HttpResponse(string code,object responseValue)
        {
            this.Code = code;
            this.ResponseValue = responseValue;
        }
	}

	private int GenRequestID()
    { 
        return RequestID;    
    }

    #endregion

    #region 最后一次请求
	/// <summary>
	/// Holds everything needed to reissue the latest call. The two Type fields let RetryLastRequest
	/// rebuild the generic Request method, and usr and pwd are filled only by Login.
	/// </summary>
	private class LastRec
	{
		public Type RequestPBType;
		public Type ResponsePBType;

		public string url;
		public System.Object request;
		public System.Object onResponse;
		public bool er;
		public bool dr;
		public bool retry;
		public bool showLoading;
		public bool includeOther;

		public string usr;
		public string pwd;
        public override string ToString()
        {
            return string.Format("LastRec: \nrequestPBType{0}\nresponsePBType{1}\nurl{2}\n", RequestPBType, ResponsePBType,url);
        }
	}
	private LastRec lastRecord;
	#endregion

    #region Enums
	/// <summary>
	/// Named integer codes whose values run from 900 to 935 but are not contiguous.
	/// </summary>
	private class ExceptionConst
	{
        /// <summary>
        /// 安全登录并取回userID
        /// HttpBehaviour -> Login
        /// </summary>
        public const int BEGIN_SESSION = 900;
        /// <summary>
        /// 游戏基础请求失败
        /// </summary>
        public const int ERROR = 901;
        /// <summary>
        /// session_exception
        /// </summary>
        public const int SESSION_EX = 902;

        /// <summary>
        /// hint_wrong_version
        /// </summary>
        public const int VALIDATE_KEY_SEED_VERSION = 903;

        /// <summary>
        ///  data_used
        /// </summary>
        public const int REGISTER_USER_NAME = 904;

        /// <summary>
        /// 手机号已被使用
        /// </summary>
        public const int REGISTER_PHONE_USED = 905;

        /// <summary>
        ///pay_current_no is null;
        /// </summary>
        public const int PayInfoNull = 906;

        /// <summary>
        ///currect_broken;
        /// </summary>
        public const int CurrectBroken = 907;

        /// <summary>
        ///hint_no_enoughcard;
        /// </summary>
        public const int HintNoEnoughCard = 908;

        public const int TakeGoldInsufficient = 909;
        public const int NiuNiuPlayerTiedPlayer = 910;
        public const int WeiXinAccountTiedOther = 911;
        public const int OtherDeviceLoginThisUser = 912;

        public const int HINT_NO_CHANGE = 915;
        public const int HINT_001_LIMIT_10_CARDS_WHEN_PLAY_AUDIO = 921;
        public const int HINT_002_DEVICE_NOT_FOUND = 922;
        public const int HINT_003_BIND_DEVICE_EXCEPTION = 923;
        public const int HINT_004_UNKNOW_DEVICE = 924;
        public const int HINT_005_COLLECT_DEVICE_EXCEPTION = 925;
        public const int HINT_006_COUNT_OUT_RANGE = 926;
        public const int HINT_007_TIME_INVALIDATE = 927;
        public const int HINT_008_PLAY_AUDIO_EXCEPTION = 928;
        public const int HINT_009_SERVER_ERROR = 929;
        public const int HINT_010_CALLBACK_ERROR = 930;
        public const int HINT_011_BIND_DEVICE_NUM_EXCEED = 931;
        public const int HINT_012_USER_BALANCE_INSUFFICIENT = 932;
        public const int HINT_013_SEND_MSG_FEE_NOT_ENOUGH = 933;
        public const int HINT_014_ALREADY_ACTION = 934;
        public const int HINT_015_NUM_SEND_OUT_LIMIT = 935;
	}
    #endregion

    #region Properties

    private bool retrying;
	public bool IsLogined
	{
		get
		{
			return retrying;
		}
	}

	#endregion
	
    

	protected override void Awake ()
    {
		base.Awake ();
        // ResponseData must exist before any request coroutine runs; DontDestroyOnLoad keeps this
        // singleton and its running coroutines alive across scene loads.
        ResponseData = new Dictionary<int, HttpResponse>();
		DontDestroyOnLoad (this.gameObject);
	}

    public static byte[] ByteToBase64Byte(byte[] formatter)
    {
        // Encodes the bytes as Base64 text and returns that text's ASCII bytes; for example, {1,
        // 2, 3} becomes "AQID", which is the four bytes 65, 81, 73 and 68.
        string str = System.Convert.ToBase64String(formatter);
        
        return Encoding.ASCII.GetBytes(str);
    }
    public static byte[] Base64ByteToByte(byte[] formatter)
    {
        // Inverse of ByteToBase64Byte; input that is not valid Base64 makes
        // Convert.FromBase64String throw FormatException.
        string str = Encoding.ASCII.GetString(formatter);

        return System.Convert.FromBase64String(str);
    }

	/// <summary>
	/// Purges the digits.
	/// </summary>
	/// <returns>The digits.</returns>
	/// <param name="str">String.</param>
	string PurgeDigits (string str)
	{
		// Returns the first run of consecutive digits, or the whole string when it has none.
		// Example: for "ab12c34" the index is 2, '1' is appended and the next character is a digit
		// so the loop continues, '2' is appended, then 'c' follows so it breaks, giving "12".
		char[] digits = new char[]{ '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
		int index = str.IndexOfAny (digits);
		if (index >= 0) {
			string temp = string.Empty;
			for (int i = index; i < str.Length; ++i) {
				temp += str [i];  
				if (i < str.Length - 1) {
					if (char.IsDigit (str [i + 1])) {
						continue;
					}
				}
				break;
			}
			return temp;
		} else {
			return str;
		}
	}

	private byte[] CreateKey(string seed, byte[] iv)
	{
		// The key is the MD5 hash of the seed's UTF-8 bytes with a fixed suffix, followed by the
		// IV bytes, so it is always 16 bytes long.
		string encSeed = seed + "YOUR_KEY_SALT";
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider ();
		return md5.ComputeHash (Utils.Concat(Encoding.UTF8.GetBytes(encSeed), iv));
	}

    #region 登录
    // 成功则返回userId
	// ret: <=0失败其他都成功,=-2 或 -3用户名或密码错误=0失败
	IEnumerator DoLogin(string usr, string pwd, OnServerResponse<UserLoginResponse> onResponse)
	{
        // The password is sent as the ASCII bytes of the Base64 form of its UTF-8 bytes, while the
        // user name is sent as given.
        UserLoginRequest req = new UserLoginRequest()
        {
            usr = usr,
            pwd = ByteToBase64Byte(Encoding.UTF8.GetBytes(pwd))
        };
		string responseCode;
		UserLoginResponse resp;
		int reqId = GenRequestID();
        // The timeout lambda compares against this start time, so expire becomes true once more
        // than 20 real-time seconds have passed since the login began.
        float beginRequestTime = UnityEngine.Time.realtimeSinceStartup;
        // No callback is passed here. Yielding waits for the request coroutine to finish, and
        // ResultFormatter then reads the outcome stored under reqId.
        yield return StartCoroutine(DoRequest<UserLoginRequest, UserLoginResponse>("login", req, true, EncryptKey, EncryptIV,
                                true, EncryptKey, EncryptIV, null, () =>
        {
            return UnityEngine.Time.realtimeSinceStartup - beginRequestTime > TimeoutRetry;
        }, null, true, false, false, false));

		ResultFormatter (reqId, out responseCode, out resp);
		onResponse (responseCode, resp);

		yield break;
	}
    #endregion


    #region 基础请求

    /// <summary>
    /// Takes the stored result for reqId out of ResponseData, so it can be read only once. If
    /// nothing is stored, it logs an error and returns a null code and default(T); otherwise the
    /// value is cast to T, which throws if the stored object has another type.
    /// </summary>
    private void ResultFormatter<T>(int reqId, out string responseCode, out T response)
    {
        HttpResponse httpResponse;
        if (!ResponseData.TryGetValue(reqId, out httpResponse))
        {
            Debug.LogError("no response of type " + typeof(T).Name + ", ID " + reqId);
            responseCode = null;
            response = default(T);
        }
        else
        {
            ResponseData.Remove(reqId);
            responseCode = httpResponse.Code;
            response = (T)httpResponse.ResponseValue;
        }
    }

    public void RequestResource<RequestT, ResponseT>(string url, RequestT request, OnServerResponse<ResponseT> onResponse, 
        Func<bool> expire, Action<float> progress, bool showLoading)
    {
        // Unlike Request, this leaves lastRecord untouched, so RetryLastRequest cannot replay it,
        // and it passes true for both encryption flags with the shared key and IV.
        StartCoroutine(DoRequest<RequestT, ResponseT>(url, request, true, EncryptKey, EncryptIV, true, EncryptKey, EncryptIV, onResponse,
                      expire, progress, showLoading, false, false, false));
    }

    public void Request<RequestT, ResponseT> (string url, RequestT request, OnServerResponse<ResponseT> onResponse, 
                                            bool er = true, bool dr = true, bool showLoading = true, 
                                            bool retry = true, bool includeOther = false,
                                            bool isRetrying = false)
    {
        // Returning early here also leaves lastRecord pointing at the previous call.
        if (onResponse == null)
        {
            Debug.LogError("Delegate 'onResponse' can't be null");
            return;
        }

        // The record is replaced before the request starts, so RetryLastRequest replays the call
        // made last through Request, ConnectServer or Login.
        lastRecord = new LastRec();
        lastRecord.url = url;
        lastRecord.request = request;
        lastRecord.onResponse = onResponse;
        lastRecord.RequestPBType = typeof(RequestT);
        lastRecord.ResponsePBType = typeof(ResponseT);
        lastRecord.showLoading = showLoading;
        lastRecord.er = er;
        lastRecord.dr = dr;
        lastRecord.retry = retry;
        lastRecord.includeOther = includeOther;

        // The timeout lambda captures this start time; with TimeoutRetry at 20, a request begun at
        // real time 100 s reports expired once real time passes 120 s.
        float beginRequestTime = UnityEngine.Time.realtimeSinceStartup;
        StartCoroutine(DoRequest<RequestT, ResponseT>(url, request, er, EncryptKey, EncryptIV, dr, EncryptKey, EncryptIV, onResponse,
                                () => {
                                    // 加载超时
                                    return UnityEngine.Time.realtimeSinceStartup - beginRequestTime > TimeoutRetry;
                                }, null, showLoading, retry, includeOther, isRetrying));
    }

    #endregion
    #region 连接服务器 登陆 注册

    public void ConnectServer(OnServerResponse<ConnectServer> onResponse){
		if (onResponse == null) {
			Debug.LogError("Delegate 'onResponse' can't be null");
			return;
		}
		// Only url and onResponse are recorded, and this url value routes RetryLastRequest back to
		// ConnectServer.
		lastRecord = new LastRec ();
		lastRecord.url = SESSION_FIRSTCONNECT;
		lastRecord.onResponse = onResponse;
        StartCoroutine(DoConnectServer(onResponse));
    }


	/***
     *	登录
     * @param usr
     * @param pwd
     */
    public void Login(string usr, string pwd, OnServerResponse<UserLoginResponse> onResponse)
    {
		if (onResponse == null) {
			Debug.LogError("Delegate 'onResponse' can't be null");
			return;
		}
		// The user name and password are kept in lastRecord so a retry can call Login again with
		// the same credentials.
		lastRecord = new LastRec ();
		lastRecord.url = SESSION_LOGIN;
		lastRecord.usr = usr;
		lastRecord.pwd = pwd;
		lastRecord.onResponse = onResponse;

		StartCoroutine (DoLogin (usr,pwd, onResponse));
    }

    #endregion
	
	#region 重连
	
	public void RetryLastRequest()
	{
        // Does nothing if no call has been recorded yet.
        if (lastRecord != null)
        {
            string url = lastRecord.url;
            if (url != null)
            {
                switch (url)
                {
                    // These cases match SESSION_FIRSTCONNECT and SESSION_LOGIN. The methods they
                    // call replace lastRecord again, so a retried call can itself be retried.
                    case "firstConnect":
                        base.GetType().GetMethod("ConnectServer").Invoke(this, new object[] {
                                                   lastRecord.onResponse
                                                });
                        return;
                    case "login":
                        base.GetType().GetMethod("Login").Invoke(this, new object[] {
                                                    lastRecord.usr,
                                                    lastRecord.pwd,
                                                    lastRecord.onResponse
                                                });
                        return;
                }
            }

			// Any other url goes through the generic Request rebuilt from the recorded types.
			// Reflection does not apply default parameter values, so the array supplies all nine
			// arguments in declaration order, and the last one, true, marks the call as a retry.
			base.GetType().GetMethod("Request").MakeGenericMethod(new Type[] 
				{lastRecord.RequestPBType, lastRecord.ResponsePBType})
				.Invoke(this, new object[] {
				lastRecord.url,
				lastRecord.request,
				lastRecord.onResponse,
				lastRecord.er,
				lastRecord.dr,
				lastRecord.showLoading,
				lastRecord.retry,
				lastRecord.includeOther,
				true
			});
        }
	}
	#endregion
}
