/*
 * protobuf-net message contracts for the update checks used by DownloadManager: the response to
 * the main check, whose updateType selects among DownloadManager's update_ constants, and the
 * request and response of the background check. All members are required and keyed by the tag
 * numbers shown, so the tags must match what the other side sends.
 */
using ProtoBuf;
using UnityEngine;
using Net;

[ProtoContract]
public class CheckDownloadResp
{
	[ProtoMember(1, IsRequired = true)]
	public int updateType;

	[ProtoMember(2, IsRequired = true)]
	public int size;

	[ProtoMember(3, IsRequired = true)]
	public int mainVersion;

	[ProtoMember(4, IsRequired = true)]
	public int subVersion;

	[ProtoMember(5, IsRequired = true)]
	public int macroVersion;

	[ProtoMember(6, IsRequired = true)]
	public string url;
}

[ProtoContract]
public class CheckDownloadBackReq
{
	[ProtoMember(1, IsRequired = true)]
	public int majorVersion;

	[ProtoMember(2, IsRequired = true)]
	public int subVersion;

	[ProtoMember(3, IsRequired = true)]
	public int macroVersion;
}

[ProtoContract]
public class CheckDownloadBackResp
{
	[ProtoMember(1, IsRequired = true)]
	public bool update;

	[ProtoMember(2, IsRequired = true)]
	public int size;

	[ProtoMember(3, IsRequired = true)]
	public int majorVersion;

	[ProtoMember(4, IsRequired = true)]
	public int subVersion;

	[ProtoMember(5, IsRequired = true)]
	public int macroVersion;

	[ProtoMember(6, IsRequired = true )]
	public string url;
}
