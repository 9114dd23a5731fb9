/*
 * Protobuf record of one enemy's battle outcome, located by formation, row and position ids, with
 * a dead flag and blood lost.
 */
using ProtoBuf;

[ProtoContract]
public class AlwaysAttackResultEnemy
{
    [ProtoMember(1, IsRequired = true)]
    public int armyFormatID;

    [ProtoMember(2, IsRequired = true)]
    public int rowID;

    [ProtoMember(3, IsRequired = true)]
    public int posID;

    [ProtoMember(4, IsRequired = true)]
    public bool isDead;

    [ProtoMember(5, IsRequired = true)]
    public int bloodLoss;
}
