/*
 * Describes one top-level stage entry, carried as a protobuf message with six required fields.
 * CopyFrom overwrites this instance field by field from another one.
 */
using ProtoBuf;

[ProtoContract]
public class QunXiongDaGuanInfo
{

    [ProtoMember(1, IsRequired=true)]
    public int id;

    [ProtoMember(2, IsRequired=true)]
    public bool islocked;

    [ProtoMember(3, IsRequired=true)]
    public int power;

    [ProtoMember(4, IsRequired=true)]
    public int leaveCount;

    [ProtoMember(5, IsRequired=true)]
    public int totalCount;

    [ProtoMember(6, IsRequired=true)]
    public Formation formation;

    public void CopyFrom(QunXiongDaGuanInfo sou)
    {
        this.id = sou.id;
        this.islocked = sou.islocked;
        this.power = sou.power;
        this.leaveCount = sou.leaveCount;
        this.totalCount = sou.totalCount;
        // The formation is updated through its own CopyFrom instead of being assigned, so this
        // object keeps its existing Formation reference.
        this.formation.CopyFrom(sou.formation);
    }
}
