/*
 * Protobuf-serializable weapon holding a name, an owner, a hand type and a nested WeaponAttrDetail
 * that is created at construction.
 */
using System;
using LocalUtils;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class Weapon
{
	[ProtoMember(1, IsRequired = true)]
	public string name;

	[ProtoMember(2, IsRequired = true)]
	public WeaponAttrDetail detail = new WeaponAttrDetail();

	[ProtoMember(3, IsRequired = true)]
	public string owner;

    [ProtoMember(4, IsRequired = true)]
    public int weaponHandType;

	/// <summary>
	/// Two weapons count as equal when name and owner match via Utils.IsStrEqual; detail and
	/// weaponHandType are not compared.
	/// </summary>
	public bool IsEqual(Weapon weapon)
	{
		return Utils.IsStrEqual(name, weapon.name) && Utils.IsStrEqual(owner, weapon.owner);
	}

	public void CopyFrom(Weapon weapon)
	{
		name = weapon.name;
		// Copies into the existing detail object rather than sharing the source's.
		detail.CopyFrom(weapon.detail);
		owner = weapon.owner;
        weaponHandType = weapon.weaponHandType;
	}
}
