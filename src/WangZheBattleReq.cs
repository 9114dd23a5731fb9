/*
 * Protobuf request to fight the opponent oppId, also sending the player's formations and whether
 * they changed.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class WangZheBattleReq {
	[ProtoMember(1, IsRequired = true)]
	public string oppId;//对手id
	[ProtoMember(2, IsRequired = true)]
	public bool changeFormation ;//true：修改阵法 false：不修改阵法
	[ProtoMember(3, IsRequired = true)]
	public List<Formation> formations; 
}
