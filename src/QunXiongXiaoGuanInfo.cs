/*
 * Describes one sub-stage inside a top-level stage as a protobuf message. CopyFrom overwrites
 * every field from another instance.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract]
public class QunXiongXiaoGuanInfo
{
    [ProtoMember(1, IsRequired = true)]
    public int daguanId;

    [ProtoMember(2, IsRequired = true)]
    public int id;

	[ProtoMember(3, IsRequired = true)]
	public int unlockLevel;

    [ProtoMember(4, IsRequired = true)]
    public List<string> dropItems;

    [ProtoMember(5, IsRequired = true)]
    public int star;

    [ProtoMember(6, IsRequired = true)]
    public int fight;

	/// <summary>
	/// The list is created here so that CopyFrom can call Clear and Add on it directly.
	/// </summary>
	public QunXiongXiaoGuanInfo (){
		dropItems = new List<string> ();
	}



	public void CopyFrom(QunXiongXiaoGuanInfo sou){
		this.daguanId = sou.daguanId;
		this.id = sou.id;

		this.unlockLevel = sou.unlockLevel;

		this.star = sou.star;
		this.fight = sou.fight;

		// The items are copied into this object's own list instead of taking sou's list reference.
		this.dropItems.Clear ();

		foreach (string item in sou.dropItems) {
			this.dropItems.Add (item);
		}
	}
}
