/*
 * Protobuf reply to a fight, carrying a list of LevelInfo.
 */
using System.Collections.Generic;
using ProtoBuf;


[ProtoContract]
public class WangZheBattleResp {
	[ProtoMember(1, IsRequired = true)]
	public List<LevelInfo> levelInfos ;
}
