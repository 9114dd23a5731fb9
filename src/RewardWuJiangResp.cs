/*
 * Protobuf reply to a claim, carrying a success flag, the resulting status code and a WuJiangBase
 * detail object as tags 1 to 3.
 */
using ProtoBuf;

[ProtoContract]
public class RewardWuJiangResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool success;
    /// <summary>
    /// 返回1：已领取；0：待领取
    /// </summary>
    [ProtoMember(2, IsRequired = true)]
    public int rewardWuJiangStatus;
    /// <summary>
    /// 将灵详情
    /// </summary>
    [ProtoMember(3, IsRequired = true)]
    public WuJiangBase info;
}
