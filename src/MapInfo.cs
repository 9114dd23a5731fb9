/*
 * Map settings serialized through protobuf: a name and an effect name, integer road dimensions, a
 * spawn offset, and a time of day whose values the TIME_ constants name.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class MapInfo
{

    public const int TIME_DAY = 0;
    public const int TIME_NIGHT = 1;

    [ProtoMember(1, IsRequired = true)]
    public string name;
    [ProtoMember(2, IsRequired = true)]
    public string fxName;
    [ProtoMember(3, IsRequired = true)]
    public int roadWidth;
    [ProtoMember(4, IsRequired = true)]
    public int roadLength;
    //出生点Y轴偏移
    [ProtoMember(5, IsRequired = true)]
    public float originYOffset;
    //0白天1夜晚
    [ProtoMember(6, IsRequired = true)]
    public int time;

}
