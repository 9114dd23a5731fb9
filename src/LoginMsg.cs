/*
 * Declares protobuf-net contracts for login and registration messages. ConnectServer is nested in
 * LoginResponse, and a list of ZoneStatus sits in UserLoginResponse. The numbers in ProtoMember
 * are wire tags, so changing one breaks compatibility with data written under the old number.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class LoginResponse
{
    [ProtoMember(1, IsRequired = true)]
    public string sessionId;

    [ProtoMember(2, IsRequired = true)]
    public byte[] randomBytes;

    [ProtoMember(3, IsRequired = true)]
    public ConnectServer config;
}

[ProtoContract]
public class UserLoginRequest
{
    [ProtoMember(1, IsRequired = true)]
    public string usr;

    [ProtoMember(2, IsRequired = true)]
    public byte[] pwd;

    [ProtoMember(3, IsRequired = true)]
    public string deviceId;
}

[ProtoContract]
public class ZoneStatus
{
    [ProtoMember(1, IsRequired = true)]
    public string name;

    [ProtoMember(2, IsRequired = true)]
    public string chName;

    [ProtoMember(3, IsRequired = true)]
    public int status;

    [ProtoMember(4, IsRequired = true)]
    public int zoneId;
}

[ProtoContract]
public class UserLoginResponse
{
	/// <summary>
	/// The list is created up front, so an instance holds an empty list, not null, before any zones
	/// are added.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public List<ZoneStatus> zones = new List<ZoneStatus>();

	[ProtoMember(2, IsRequired = true)]
	public string playerId;
}

[ProtoContract]
public class RegisterRequest
{
    /// <summary>
    /// This contract uses properties instead of fields; protobuf-net maps them by tag number in the
    /// same way.
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public string account { get; set; }

    [ProtoMember(2, IsRequired = true)]
    public byte[] pwd { get; set; }
}

[ProtoContract]
public class ConnectServer
{
    [ProtoMember(1, IsRequired = true)]
    public string config;
}
