using ProtoBuf;

/// <summary>
/// 购买体力请求参数对象
/// </summary>
[ProtoContract]  
public class BuyReq
{
    /// <summary>
    /// 玩家Id
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public int playerId;
}
