using ProtoBuf;

/// <summary>
/// 聊天表体对象
/// </summary>
[ProtoContract]
public class ChatInfo
{
	/// <summary>
	/// 聊天详情表
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public System.Collections.Generic.List<ChatDetail> detailList;

	/// <summary>
	/// 请求时间
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	public string time;

	/// <summary>
	/// 小喇叭数量
	/// </summary>							 
	[ProtoMember(3, IsRequired = true)]
	public int num_xiaolaba;

	/// <summary>
	/// 广播武将的头像
	/// </summary>							 
	[ProtoMember(4, IsRequired = true)]
	public string headTex;
}

/// <summary>
/// 聊天详情表
/// </summary>
[ProtoContract]
public class ChatDetail
{
	/// <summary>
	/// 发言人名称
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public string sender;

	/// <summary>
	/// 聊天内容
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	public string context;

	/// <summary>
	/// 发言人VIP
	/// </summary>
	[ProtoMember(3, IsRequired = true)]
	public int vip;

	/// <summary>
	/// 时间
	/// </summary>
	[ProtoMember(4, IsRequired = true)]
	public string time;

	/// <summary>
	/// 是自己
	/// </summary>
	[ProtoMember(5, IsRequired = true)]
	public bool isMy;

	/// <summary>
	/// 头像TextureName
	/// </summary>
	[ProtoMember(6, IsRequired = true)]
	public string textureName;
}

/// <summary>
/// 聊天 > 头像列表
/// <para> 武将ID列表 </para>
/// </summary>
[ProtoContract]
public class ChatHeadsInfo
{
	/// <summary>
	/// The list is created up front so an instance built without deserialization still has a
	/// non-null list.
	/// </summary>
	public ChatHeadsInfo () {
		wujiangIds = new System.Collections.Generic.List<string> ();
	}

	/// <summary>
	/// 武将ID列表
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public System.Collections.Generic.List<string> wujiangIds;

	/// <summary>
	/// 可选的头像
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	public System.Collections.Generic.List<ChatHeadInfo> headInfoList = new System.Collections.Generic.List<ChatHeadInfo> ();
}
