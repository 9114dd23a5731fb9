/*
 * Init response: the TongTian progress info plus the floor items list, which the constructor
 * creates empty.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class TongTianInitResp
{
	[ProtoMember(1, IsRequired=true, DataFormat = DataFormat.Default)]
	public TongTianInfo info;
	[ProtoMember(2, IsRequired=true, DataFormat = DataFormat.Default)]
	public List<TongTianFloorItem> floorItems;

	public TongTianInitResp ()
	{
		floorItems = new List<TongTianFloorItem> ();
	}
}
