/*
 * Per-wuJiang entry in TongTianInfo holding a name and a dead flag; TongTianInfo.isDead looks
 * entries up by name.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class TongTianWuJiangItem
{
	[ProtoMember(1, IsRequired=true, DataFormat = DataFormat.Default)]
	public string name;
	[ProtoMember(2, IsRequired=true, DataFormat = DataFormat.Default)]
	public bool isDead;

	public void CopyFrom (TongTianWuJiangItem sou)
	{
		name = sou.name;
		isDead = sou.isDead;
	}
}
