/*
 * A protobuf login request with the device id; the response only reuses the global
 * UserLoginResponse.
 */
using ProtoBuf;

namespace com.game.module.http
{
	/// <summary>
	/// 用设备号登录 (HttpWrapper.LoginGame)
	/// </summary>
	[ProtoContract]
	public class UserLoginRequest
	{
		[ProtoMember(1, IsRequired = true)]
		public string deviceId;
	}

	public class UserLoginResponse : global::UserLoginResponse
	{
	}
}
