/*
 * Resolves the project's named layers once when the type loads and maps camps to them: camp0 uses
 * Body and Weapon, and the other camp uses Body1 and Weapon1. HitBody decides which layer pairs
 * count as a hit. The mask helpers build bitmasks, and the Switch methods move a hierarchy between
 * the plain and S-prefixed layers.
 */
using UnityEngine;
using LocalUtils;

/// <summary>
/// 用户定义的层：蒙皮，武器
/// </summary>
public static class LayerManager
{
	/// <summary>
	/// "Body"
	/// </summary>
	public static readonly int Body = LayerMask.NameToLayer("Body");
	/// <summary>
	/// "Weapon"
	/// </summary>
	public static readonly int Weapon = LayerMask.NameToLayer("Weapon");
	/// <summary>
	/// "SkinnedBody"
	/// </summary>
	public static readonly int SBody = LayerMask.NameToLayer("SBody");
	/// <summary>
	/// "SkinnedWeapon"
	/// </summary>
	public static readonly int SWeapon = LayerMask.NameToLayer("SWeapon");
	/// <summary>
	/// With mesh collider
	/// </summary>
	public static readonly int Default = LayerMask.NameToLayer("Default");
	/// <summary>
	/// NameToLayer returns -1 for a name that is not defined in the project's layer settings, so
	/// any of these fields can be -1.
	/// </summary>
	public static readonly int SDefault = LayerMask.NameToLayer("SDefault");

	public static readonly int Body1 = LayerMask.NameToLayer("Body1");
	public static readonly int Weapon1 = LayerMask.NameToLayer("Weapon1");

	public static readonly int After3DUILayer = LayerMask.NameToLayer ("UILayer");
	public static readonly int Before3DUILayer = LayerMask.NameToLayer ("BeforeUILayer");
	public static readonly int Dialog3DLayer = LayerMask.NameToLayer("Dialog3D");
    public static readonly int NoShow = LayerMask.NameToLayer("NoShow");//消失层，不显示也不产生碰撞
	public static readonly int UI3DFxLayer = LayerMask.NameToLayer("UI3DFX");
	public static readonly int MainScene = LayerMask.NameToLayer("MainScene");

    // 含蒙皮的中间结点（如hero_body_mesh）和skinned_mesh层次不同
    static readonly int BodyMask, Body1Mask;
	/// <summary>
	/// Camp0's mask covers both Body and SBody, so skinned bodies are included. The other camp's
	/// mask holds only Body1.
	/// </summary>
	static LayerManager()
	{
		BodyMask = GetAllLayerMask(Body, SBody);
		Body1Mask = GetLayerMask(Body1);
	}

	/// <summary>
	/// "Body"的下一个
	/// </summary>
	public static int OtherBody(int layer)
	{
		// Any layer other than Body or Body1 is logged and returns 0, the index of Unity's
		// built-in Default layer.
		if (layer == Body)
		{
			return Body1;
		}
		else if (layer == Body1)
		{
			return Body;
		}
		Debug.Log("input layer is not a body.");
		return 0;
	}

    public static bool IsBody(int layer)
    {
        // SBody counts as a body, but Body1 has no S-prefixed counterpart.
        return (layer == Body || layer == SBody || layer == Body1);
    }

	public static int GetBodyMask(Soldier.CampType camp)
	{
		return camp == Soldier.CampType.camp0 ? BodyMask : Body1Mask;
	}

	public static int GetWeaponLayer(Soldier.CampType camp)
	{
		return camp == Soldier.CampType.camp0 ? Weapon : Weapon1;
	}

	public static int GetBodyLayer(Soldier.CampType camp)
	{
		return camp == Soldier.CampType.camp0 ? Body : Body1;
	}

    public static bool HitBody(int weaponLayer, int bodyLayer)
    {
        // Camp0 weapon layers (Weapon, SWeapon) hit only Body1, and Weapon1 hits Body or SBody.
        // For instance, SWeapon against Body is false.
        return (weaponLayer == SWeapon && bodyLayer == Body1) || (weaponLayer == Weapon && bodyLayer == Body1)
            || (weaponLayer == Weapon1 && bodyLayer == Body) || (weaponLayer == Weapon1 && bodyLayer == SBody);
    }

    public static int GetWeaponLayerBy(int bodyLayer)
	{
		// Any layer except Body, including SBody, yields Weapon1.
		return bodyLayer == Body ? Weapon : Weapon1;
	}

	static int GetLayerMask(int layer)
	{
		// There is no range check, and C# uses only the low five bits of the shift count.
		return 1 << layer;
	}

	public static int GetAllLayerMask(params int[] layers)
	{
		// An empty list returns -1, which has all bits set and selects every layer.
		if( layers.Length == 0 )
		{
			return -1;
		}
		var mask = 0;
		for( int i = (layers.Length - 1); i >= 0; --i )
		{
			// The & 31 keeps the shift in range. For example, layers 8 and 9 give 256 | 512 = 768.
			mask |= 1 << (layers[i] & 31);
		}
		return mask;
	}

    public static void SwitchToSpecialLayer(Transform bodyRoot)
    {
        // Only Default, Body and Weapon move, while Body1, Weapon1 and every other layer stay put.
        // SwitchToNormalLayer reverses exactly these three mappings.
        Utils.Traverse(bodyRoot, (trans) =>
        {
            if (trans.gameObject.layer == Default)
            {
                trans.gameObject.layer = SDefault;
            }
            else if (trans.gameObject.layer == Body)
            {
                trans.gameObject.layer = SBody;
            }
            else if (trans.gameObject.layer == Weapon)
            {
                trans.gameObject.layer = SWeapon;
            }
        });
    }

    public static void SwitchToNormalLayer(Transform bodyRoot)
    {
        Utils.Traverse(bodyRoot, (trans) =>
        {
            if (trans.gameObject.layer == SDefault)
            {
                trans.gameObject.layer = Default;
            }
            else if (trans.gameObject.layer == SBody)
            {
                trans.gameObject.layer = Body;
            }
            else if (trans.gameObject.layer == SWeapon)
            {
                trans.gameObject.layer = Weapon;
            }
        });
    }
}
