/*
 * Protobuf message with five required fields giving a reward's claim status, soul name, total
 * days, per-claim count and remaining validity. CopyFrom overwrites every field from another
 * instance.
 */
using ProtoBuf;

[ProtoContract]
public class RewardWuJiangInitResp
{
    /// <summary>
    /// 0：可领取；1：已领取
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public int rewardWuJiangStatus;
    /// <summary>
    /// 将灵Name
    /// </summary>
    [ProtoMember(2, IsRequired = true)]
    public string soulName;
    /// <summary>
    /// 一共有几天
    /// </summary>
    [ProtoMember(3, IsRequired = true)]
    public int totalDay;
    /// <summary>
    /// 奖励次数
    /// </summary>
    [ProtoMember(4, IsRequired = true)]
    public int dailyCount;
    /// <summary>
    /// 剩余有效天数
    /// </summary>
    [ProtoMember(5, IsRequired = true)]
    public int validity;

    /// <summary>
    /// Copies all five fields by plain assignment, so soulName refers to the same string; a null
    /// sou throws NullReferenceException.
    /// </summary>
    public void CopyFrom(RewardWuJiangInitResp sou)
    {
        this.rewardWuJiangStatus = sou.rewardWuJiangStatus;
        this.soulName = sou.soulName;
        this.totalDay = sou.totalDay;
        this.dailyCount = sou.dailyCount;
        this.validity = sou.validity;
    }
}
