/*
 * Gives a soldier a trigger capsule and turns contacts from enemy weapons, skill colliders and
 * projectiles into damage calls on that soldier. Attach sets up a kinematic, gravity-free
 * Rigidbody, stores the owner and builds the capsule through Init. OnTriggerEnter checks the layer
 * pair and identifies the source by its component. It then uses remContainer so that at most one
 * hit is accepted from each attacker per attack round.
 */
using UnityEngine;
using System.Collections.Generic;
using LocalUtils;

/// <summary>
/// 监听碰撞。
/// </summary>
public class HitListener : DecorateBehaviour
{
    private Soldier owner;
    /// <summary>
    /// Maps each attacker key to the last round whose hit was accepted. Weapon, skill-collider and
    /// projectile hits from one attacker all share that entry.
    /// </summary>
    private Dictionary<int, int> remContainer;

	protected  override void Awake ()
    {
		base.Awake ();
        remContainer = new Dictionary<int, int>();
	}

    protected override void OnDestroy()
	{
		owner = null;
		Utils.Free(rigidbody);
		Utils.Free(collider);
        base.OnDestroy();
	}
	
    // 某些角色有两个body结点，此时用body select
	static GameObject GetBodyObject(Soldier s, out bool selectOne)
	{
        bool useSelect = false;
		// selectOne becomes true when the predicate matches a name containing "all". Otherwise the
		// predicate matches names containing "body".
		var ret = Utils.Find(s.transform, (name)=>
		{
			if( name.Contains("all") )// 设置了all其他的就无效了
			{
                useSelect = true;
				return true;
			}
			return name.Contains("body");
		}).gameObject;
        selectOne = useSelect;
		return ret;
	}

    public static HitListener Attach(Soldier s, float mass, float capsuleHeight, float capsuleRadius)
	{
		var rb = Utils.GetOrAddComponent<Rigidbody>(s.gameObject);
		rb.mass = mass;
		rb.drag = 0f;
		rb.angularDrag = 0f;
		rb.useGravity = false;
		rb.isKinematic = true;
		var hl = Utils.GetOrAddComponent<HitListener>(s.gameObject);
        hl.owner = s;
        // owner has to be set before Init, because Init adds the capsule to owner.gameObject.
        hl.Init( capsuleHeight, capsuleRadius );

        return hl;
	}

    /// <summary>
    /// This works only after Attach has set owner.
    /// </summary>
    public void SetRadiusHeight(float capsuleHeight, float capsuleRadius)
    {
        Init(capsuleHeight, capsuleRadius);
    }

    public void Init(float capsuleHeight, float capsuleRadius)
    {
		// The center uses the unscaled half height while the capsule is made 20% taller. Height 2
		// gives center y 1 and height 2.4, spanning y -0.2 to 2.2.
		var half = capsuleHeight * 0.5f;
		capsuleHeight *= 1.2f;
        var cc = Utils.GetOrAddComponent<CapsuleCollider>(owner.gameObject);
        cc.center = new Vector3(0f, half, 0f);
        cc.height = capsuleHeight;
        cc.radius = capsuleRadius;
        cc.isTrigger = true;
    }


	void OnTriggerEnter(Collider other)
    {
        if( !Soldier.ValueValid(owner) )
            return;
		// The other collider's layer is passed to HitBody as the weapon layer, and this object's
		// layer as the body layer.
		var life = other.gameObject.layer;
        var weapon = gameObject.layer;
        if ( LayerManager.HitBody(life, weapon) )
		{
            var wb = other.gameObject.GetComponent<WeaponBinder>();
            if (wb != null)
            {
				if( !Soldier.ValueValid( wb.Owner ) )
				{
					return;
				}

                int round;
                // The hit is accepted when this attacker has no record or a newer round. With 3
                // stored, round 3 is ignored, while round 4 deals damage and stores 4.
                if (!remContainer.TryGetValue(wb.Owner.key, out round) || round < wb.Owner.round)
                {
                    remContainer[wb.Owner.key] = wb.Owner.round;
                    // Without a skill the hit is normal damage. With a skill, skill damage is
                    // dealt, plus normal damage unless the skill's IsNoDupTargetScope is set.
                    if (wb.skill == null)
                    {
                        owner.GiveDamage(wb.Owner);
                    }
                    else
                    {
                        owner.GiveDamage(wb.skill);
                        if (!wb.skill.IsNoDupTargetScope)
                        {
                            owner.GiveDamage(wb.Owner);
                        }
                    }
                }
            }
            else
            {
                var scb = other.gameObject.GetComponent<ISkillCollider>();
                if (scb != null)
                {
                    int round;
                    var atker = scb.skill.adder;
                    if (!Soldier.ValueValid(atker))
                    {
                        return;
                    }

                    if (!remContainer.TryGetValue(atker.key, out round) || round < atker.round)
                    {
                        remContainer[atker.key] = atker.round;
                        owner.GiveDamage(scb.skill);
                    }
                }
                else
                {
                    var fb = other.gameObject.GetComponent<FlyBinder>();
                    if (fb != null)
                    {
						if( !Soldier.ValueValid( fb.Owner ) )
						{
							return;
						}

                        int round;
                        // Projectiles compare their own round rather than the owner's, but they
                        // write to the owner's key entry.
                        if (!remContainer.TryGetValue(fb.Owner.key, out round) || round < fb.round)
                        {
                            remContainer[fb.Owner.key] = fb.round;
                            if (fb.skill == null)
                            {
                                owner.GiveDamage(fb.Owner);
                            }
                            else
                            {
                                owner.GiveDamage(fb.skill);
                                if (!fb.skill.IsNoDupTargetScope)
                                {
                                    owner.GiveDamage(fb.Owner);
                                }
                            }
                            fb.OnHit(owner);
                        }
                    }
                    else
                    {
                        // Any other object on a hitting layer is logged and deals no damage.
                        Debug.LogError("Collide with unknown GameObject " + other.gameObject.name);
                    }
                }
            }
        }
    }
}
