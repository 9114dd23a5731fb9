/*
 * Static entry points for the account flow; each builds a request object, sends it through the
 * HttpBehaviour singleton and hands the reply to the caller's callback.
 */
using LocalModels.Bean;
using LocalConstants;
using System.Text;

public static class LoginWrapper
{
	public static void Login(string usr, string pwd, OnServerResponse<UserLoginResponse> onResponse)
	{
		SingletonBehaviour<HttpBehaviour>.instance.Login(usr, pwd, onResponse);
	}

	public static void Register(string usr, string pwd, OnServerResponse<ServerAccept> onResponse)
	{
		RegisterRequest registerRequest = new RegisterRequest();
		registerRequest.account = usr;
		// Registration sends only the MD5 sum of the password's UTF-8 bytes, while Login passes
		// the raw password on to HttpBehaviour.Login.
		registerRequest.pwd = HttpBehaviour.Md5Sum(Encoding.UTF8.GetBytes(pwd));
		// The same flag values are used by ChooseZone and SetNickName; HttpBehaviour.Request
		// defines what they mean.
		SingletonBehaviour<HttpBehaviour>.instance.Request<RegisterRequest, ServerAccept>("register", registerRequest, onResponse, true, true, true, true, false, false);
	}

    public static void ChooseZone(string zone, OnServerResponse<LoginZoneResponse> onResponse)
    {
        LoginZoneRequest req = new LoginZoneRequest();
        req.zone = zone;
        SingletonBehaviour<HttpBehaviour>.instance.Request<LoginZoneRequest, LoginZoneResponse>("doChooseZone", req, onResponse, true, true, true, true, false, false);
    }

    public static void SetNickName(string nickName, OnServerResponse<SetNicknameResponse> onResponse)
	{
		SetNicknameRequest setNicknameRequest = new SetNicknameRequest();
		setNicknameRequest.nickname = nickName;
        // Channel, sub-channel, platform and device id come from the U9SDKHelper singleton, so it
        // must be set up before the nickname is confirmed.
        setNicknameRequest.channel = SingletonBehaviour<U9SDKHelper>.instance.channel;
        setNicknameRequest.sub_channel = SingletonBehaviour<U9SDKHelper>.instance.sub_channel;
        setNicknameRequest.plat = SingletonBehaviour<U9SDKHelper>.instance.plat;
        setNicknameRequest.udid = SingletonBehaviour<U9SDKHelper>.instance.uuid;
		SingletonBehaviour<HttpBehaviour>.instance.Request<SetNicknameRequest, SetNicknameResponse>("confirmNickName", setNicknameRequest, onResponse, true, true, true, true, false, false);
	}
}
