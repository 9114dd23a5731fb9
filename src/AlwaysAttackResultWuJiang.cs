/*
 * Protobuf record of one named WuJiang's battle outcome: a dead flag and blood lost.
 */
using ProtoBuf;

[ProtoContract]
public class AlwaysAttackResultWuJiang
{
    [ProtoMember(1, IsRequired = true)]
    public string name;

    [ProtoMember(2, IsRequired = true)]
    public bool isDead;

    [ProtoMember(3, IsRequired = true)]
    public int bloodLoss;
}
