/*
 * Server reply to a skill level-up, with a status, a WuJiang and a material PackageItemInfo.
 */
using ProtoBuf;

/// <summary>
/// 技能升级回应
/// </summary>
[ProtoContract]
public class SkillLevelupResp
{
    [ProtoMember(1, IsRequired = true)]
    public int status;

    [ProtoMember(2, IsRequired = true)]
    public WuJiang wuJiang;

    [ProtoMember(3, IsRequired = true)]
    public PackageItemInfo mat;
}
