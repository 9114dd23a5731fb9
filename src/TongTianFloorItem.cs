/*
 * Protobuf contract for one floor: its id, guarder names, head texture, fight value, guard wuJiang
 * list and drop item strings. The constructor creates both lists so CopyFrom can clear and refill
 * them in place. The UI manager reads floorId, the guarder fields and dropItems from it.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class TongTianFloorItem
{
	[ProtoMember(1, IsRequired=true, DataFormat = DataFormat.Default)]
	public int floorId;
	[ProtoMember(2, IsRequired=true, DataFormat = DataFormat.Default)]
	public string guarderName;
	[ProtoMember(3, IsRequired=true, DataFormat = DataFormat.Default)]
	public string guarderNickName;
	[ProtoMember(4, IsRequired=true, DataFormat = DataFormat.Default)]
	public string headTexture;
	[ProtoMember(5, IsRequired=true, DataFormat = DataFormat.Default)]
	public int fight;
	[ProtoMember(6, IsRequired=true, DataFormat = DataFormat.Default)]
	public List<TongTianGuardWuJiang> wuJiangs;
	[ProtoMember(7, IsRequired=true, DataFormat = DataFormat.Default)]
	public List<string> dropItems;

	public TongTianFloorItem ()
	{
		wuJiangs = new List<TongTianGuardWuJiang>();
		dropItems = new List<string> ();
	}

	/// <summary>
	/// Copies scalar fields directly; each guard entry is copied into a new TongTianGuardWuJiang,
	/// so this object holds none of sou's guard instances.
	/// </summary>
	public void CopyFrom (TongTianFloorItem sou)
	{
		floorId = sou.floorId;
		guarderName = sou.guarderName;
		guarderNickName = sou.guarderNickName;
		headTexture = sou.headTexture;
		fight = sou.fight;

		wuJiangs.Clear();
		for(int i = 0; i < sou.wuJiangs.Count; i++) {
			TongTianGuardWuJiang generalCardBean = new TongTianGuardWuJiang();
			generalCardBean.CopyFrom(sou.wuJiangs[i]);
			wuJiangs.Add(generalCardBean);
		}

		dropItems.Clear ();
		for(int i = 0; i < sou.dropItems.Count; i++) {
			dropItems.Add(sou.dropItems[i]);
		}
	}
}
