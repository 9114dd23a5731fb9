using ProtoBuf;

/// <summary>
/// 技能升级请求
/// </summary>
[ProtoContract]
public class SkillLevelupReq
{
    /// <summary>
    /// Name of the hero whose skill is upgraded.
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public string owner;

    [ProtoMember(2, IsRequired = true)]
    public int type;    //  等级分类: 1 = 主动等级; 2 = 自动技能1; 3 = 自动技能2

    /// <summary>
    /// Sent as the skill's current breakLevel.
    /// </summary>
    [ProtoMember(3, IsRequired = true)]
    public int level;   //   进阶等级
}
