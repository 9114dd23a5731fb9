/*
 * Builds a weapon model from the equip_mod table, parents it under a pivot and marks it with a
 * WeaponBinder, which records the owning Soldier and the weapon's skill. Destroying the binder
 * detaches and frees its whole GameObject.
 */
using UnityEngine;

public class WeaponBinder : DecorateBehaviour {
	private Soldier owner;
	private Soldier.Skill _skill;
	protected override void OnDestroy()
	{
		gameObject.transform.parent = null;
		LocalUtils.Utils.Free(gameObject);
		owner = null;
		base.OnDestroy();
	}


	public static WeaponBinder Decorate(GameObject pivot, string wepFullName, Soldier.CampType camp = Soldier.CampType.A)
	{
		// Only the pivot itself is searched, while a new binder is added to the new weapon object,
		// not to the pivot.
		WeaponBinder wepBinder = pivot.GetComponent<WeaponBinder>();
		if (wepBinder != null)
		{
			Debug.LogWarning("GameObject " + pivot.name + " has been attached a WeaponBinder.");
		}
		else
		{
			var newWep = Equip(pivot, wepFullName, camp);
			wepBinder = DecorateBehaviour.Decorate<WeaponBinder>(newWep);
		}
		return wepBinder;
	}

    public static WeaponBinder Decorate(GameObject pivot, WeaponData wepData, Soldier.CampType camp, bool withCollider)
	{
		// Searching children lets a repeated call reuse the existing weapon and only update its
		// owner and collider setup.
		WeaponBinder wepBinder = pivot.GetComponentInChildren<WeaponBinder>();
		if (wepBinder == null)
		{
			var newWep = Equip(pivot, wepData.weaponName, camp);
			wepBinder = DecorateBehaviour.Decorate<WeaponBinder>(newWep);
		}
		wepBinder.owner = LocalUtils.Utils.FindInParents<Soldier>(pivot);

		if (withCollider)
		{
			var go = wepBinder.gameObject;
			var rg = LocalUtils.Utils.GetOrAddComponent<Rigidbody>(go);
			// A kinematic trigger reports overlaps without physics moving the weapon; the collider
			// starts disabled until OnOff(true). The model must carry a BoxCollider.
			rg.isKinematic = true;
			rg.useGravity = false;

			var bc = go.GetComponent<BoxCollider>();
			bc.isTrigger = true;
			go.collider.enabled = false;
		}
		else
		{
			LocalUtils.Utils.Free(wepBinder.rigidbody);
			LocalUtils.Utils.Free(wepBinder.collider);
		}

		return wepBinder;
	}

	private static GameObject Equip(GameObject pivot, string wepFullName, Soldier.CampType camp)
	{
		var t = ResTableContainer.Get("equip_mod");
		string modFullName = t.Get(wepFullName, "modFullName");
		string matFullName = t.Get(wepFullName, "matFullName");
		
		var newWep = SingletonBehaviour<ObjectCache>.instance.CreateObject(modFullName, true) as GameObject; 
		newWep.transform.position = Vector3.zero;
		newWep.transform.rotation = Quaternion.Euler(0, -90, 90);
		newWep.layer = LayerManager.GetWeaponLayer(camp);
		MatBinder.Decorate(newWep, matFullName, true);
		LocalUtils.Utils.MakeRelation(newWep, pivot, true);
		return newWep;
	}

	public void OnOff(bool flag)
	{
        if (collider.enabled != flag)
		{
            collider.enabled = flag;
		}
	}

	public Soldier Owner { get { return owner; } }

	public Soldier.Skill skill { get { return _skill; } set { _skill = value; } }
}
