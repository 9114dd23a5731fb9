/*
 * Protobuf contract for one guard wuJiang on a floor: name, star, level and dead flag as required
 * fields 1 to 4. CopyFrom copies all four values from sou.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class TongTianGuardWuJiang
{
	[ProtoMember(1, IsRequired=true, DataFormat = DataFormat.Default)]
	public string wuJiangName;
	[ProtoMember(2, IsRequired=true, DataFormat = DataFormat.Default)]
	public int star;
	[ProtoMember(3, IsRequired=true, DataFormat = DataFormat.Default)]
	public int level;
	[ProtoMember(4, IsRequired=true, DataFormat = DataFormat.Default)]
	public bool isDead;

	public void CopyFrom(TongTianGuardWuJiang sou) {
		wuJiangName = sou.wuJiangName;
		star = sou.star;
		level = sou.level;
		isDead = sou.isDead;
	}
}
