/*
 * Serializable weapon record holding only its name. DeepClone's member copy is independent, since
 * strings are immutable.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class WeaponData
{
    [ProtoMember(1, IsRequired = true)]
    public string weaponName;

    public static WeaponData DeepClone(WeaponData wd)
    {
        return wd.MemberwiseClone() as WeaponData;
    }
}
