using System;
using System.Collections.Generic;
using UnityEngine;
using LocalUtils;
using LocalUtils.AdditionalMath;

public sealed partial class Soldier
{
	/// <summary>
	/// 技能实例，
	/// 一个回合内一个技能可以使用多次（使用前一次还没结束的情况下）
	/// </summary>
	public partial class Skill
	{
		/// <summary>
		/// 动态配置可能会添加瞬移效果。
		/// 所以背后还是调用万能原子：瞬移
		/// </summary>
		private bool TryTeleport(Soldier target)
		{
			// ahq records whether this call applied anything; IsTeleportInvincible reads it later.
			ahq = false;
			int liteNum = afx.enbuffs.Count;
			// Clear the teleport target first, so that a skill without a teleport record leaves no
			// target from an earlier use.
			this.afy.ads = null;
			// 判定是否是带数值的buff
			int lm = afx.IsMultiStage ? 5 : 4;
			for (int li = 0; li < liteNum; li += lm)
			{
				if (afx.enbuffs[li + 1] == 16)
				{
					// 暂时只支持无敌状态下的瞬移
					if (afx.enbuffs[li] == 1)
					{
						// Only a duration of -1 applies buff 16. Any other duration is skipped,
						// but the loop goes on.
						if (afx.enbuffs[li + 3] == -1) // 持续时间为无限
						{
							this.afy.adx.A(16, this.afy, this,
							               afx.enbuffs[li + 2],
							               afx.enbuffs[li + 3] * 0.001f);
							ahq = true;
						}
					}
				}
				else if (afx.enbuffs[li + 1] == 36)
				{
					// Configure the teleport atom with the target and direction before it is
					// applied, so the apply call uses those values.
					Teleport td = (Teleport)this.afy.adx.A(36);
					td.SetData(target, aht);
					this.afy.ads = target;
					this.afy.adx.A(36, this.afy, this, 0f, 0f);
					ahq = true;
				}
			}
			return ahq;
		}

		/// <summary>
		/// 瞬移的无敌效果已经生效才算
		/// 判定依据有些绕
		/// </summary>
		/// <returns><c>true</c> if this instance is invincible; otherwise, <c>false</c>.</returns>
		private bool IsTeleportInvincible()
		{
			// This is true only when this skill applied a teleport and the owner's buff 16 is
			// currently active.
			if (ahq)
			{
				return this.afy.adx.A(16).E;
			}
			return false;
		}

		/// <summary>
		/// true表示，正在瞄准状态中，且被选中,等待确认
		/// </summary>
		public bool IsAimSelected
		{
			get
			{
				// Only counts while the owner's side is aiming and ahn is set. Otherwise the
				// answer is always false.
				if (SingletonBehaviour<LevelBehaviour>.instance.eap(afy.acp))
				{
					if (ahn) // 取最新的结果数据(动态数据）
					{
						List<Soldier> combatLeagueA = SingletonBehaviour<LevelBehaviour>.instance.eag(SingletonBehaviour<LevelBehaviour>.instance.eah(afy.acp));
						// Walk backwards so that RemoveAt does not shift entries that have not
						// been checked yet. Entries failing Soldier.C are dropped from the
						// returned list.
						for (int i = combatLeagueA.Count - 1; i >= 0; i--)
						{
							Soldier soldier = combatLeagueA[i];
							if (!Soldier.C(soldier))
							{
								combatLeagueA.RemoveAt(i);
								continue;
							}
							if (this.A(soldier)) return true;
						}
					}
				}
				return false;
			}
		}

		private void ShowImpactFx(Soldier target)
		{
			if (!string.IsNullOrEmpty(R))
			{	// 在身上的特效，跟随玩家
				GameObject fxObj = SingletonBehaviour<FXManager>.instance.A(R, target.transform, null, null);
			}
			if (!string.IsNullOrEmpty(Q))
			{	// 在身上的特效，跟随玩家
				GameObject fxObj = SingletonBehaviour<FXManager>.instance.A(Q, target.adl, null, null);
			}
			if (!string.IsNullOrEmpty(P))
			{	// 在身上的特效，跟随玩家
				GameObject fxObj = SingletonBehaviour<FXManager>.instance.A(P, target.ada, null, null);
			}
			if (!string.IsNullOrEmpty(W))
			{
				GameObject fxObj = SingletonBehaviour<FXManager>.instance.A (W, target.acd.ToVec3 (), null , null);
			}
			Soldier.A(target.aea, S, agx);
		}

		private void ShowHitFx(Soldier target)
		{
			if (!string.IsNullOrEmpty(T))
			{	// 在身上的特效，跟随玩家
				GameObject fxObj = SingletonBehaviour<FXManager>.instance.A(T, target.transform, null, null);
			}
			if (!string.IsNullOrEmpty(V))
			{	// 在身上的特效，跟随玩家
				GameObject fxObj = SingletonBehaviour<FXManager>.instance.A(V, target.adl, null, null);
			}
			if (!string.IsNullOrEmpty(U))
			{	// 在身上的特效，跟随玩家
				GameObject fxObj = SingletonBehaviour<FXManager>.instance.A(U, target.ada, null, null);
			}
		}

		private void ApplyHitStiff (Soldier target)
		{
			switch (target.aev) {
				case HitBySkillState.A:
					if (target.G) {
						target.aev = HitBySkillState.B;
						if (target.IsStunned) {
							target.K ();
						} else {
							// 判定是否已经播放
							bool played = target.adx.A (8).E || (IsSkillDam && target.adx.A (9).E);
							if (!played) {
								target.A (3, new Action (target.K));
							}
						}
					}
					break;
			}
		}

		public void NextStage ()
		{
			ahv++;
			// On each new stage the enbuffs are reapplied with this.A as the callback.
			if (afx.enbuffs.Count > 0) {
				this.A(new Action<Soldier, Skill, int, Soldier>(this.A), true);
			}
		}

		public void ResetTrigger ()
		{
			aga = 0f;
		}

		public void ApplyHit (Soldier target)
		{
			if (afx.debuffs.Count > 0) {
                int liteNum = afx.debuffs.Count;
                int lm = afx.IsMultiStage ? 4 : 3;
                // Each debuff record has 4 fields when the skill is multi-stage and 3 otherwise:
                // buff id, level, duration in milliseconds and, for multi-stage skills, a stage
                // index.
                for (int li = 0; li < liteNum; li += lm)
                {
                    // 如果是4位（有状态数）
                    if (afx.IsMultiStage)
                    {
                        // ahv is advanced by NextStage, so a record with stage 0 applies after the
                        // first NextStage, stage 1 after the second, and so on.
                        if (afx.debuffs[li + 3] != ahv - 1) continue;
                    }
                    // The duration is converted from milliseconds to seconds: 2000 gives 2.0.
                    target.adx.A(afx.debuffs[li], this.afy, this, afx.debuffs[li + 1], 0.001f * afx.debuffs[li + 2]);
                }
            }
            // 技能伤害计算
            int damage;
            HitDamType hitType;
            if (HasDamage)
            {
				hitType = target.A (afy, this, out damage);
				// adt only receives the damage when the hit type is not A. The target's own
				// A(damage, hitType) call always runs.
				if (hitType != HitDamType.A) {
					target.adt.A (damage);
				}
				target.A (damage, hitType);
			} else {
				// A skill with no damage factor still applies debuffs, effects and death checks,
				// using zero damage and hit type A.
				damage = 0;
				hitType = HitDamType.A;
			}
			// The camera only shakes when the strength ahb is positive.
			if (ahb > 0f) {
				SingletonBehaviour<BattleCamera>.instance.dzw(ahc, ahb);
			}
			ShowImpactFx(target);
			// A dead target takes the death reaction and skips every hit reaction below.
			if (target.Life <= 0) {
				Vector2 dir;
				switch (aha) {
					case DieType.A:
						((CoroutineBehaviour)target).B (6);
						break;
					case DieType.B:
						((CoroutineBehaviour)target).B (6, aha, afy.Direction, ahy, ahz);
						break;
					case DieType.C:
						// Types C and E push the target along the line from the attacker to the
						// target. Types B and D use the attacker's own direction, afy.A.
						dir = (target.acd - afy.acd).normalized;
						((CoroutineBehaviour)target).B (6, aha, dir, ahy, ahz);
						break;
					case DieType.D:
						((CoroutineBehaviour)target).B (6, aha, afy.Direction, aia, aib, aic);
						break;
					case DieType.E:
						dir = (target.acd - afy.acd).normalized;
						((CoroutineBehaviour)target).B (6, aha, dir, aia, aib, aic);
						break;
				}
			} else if (target.G) {
				if (damage > 0) {
					bool reacted = false;
					if (agy != HitReactionType.A) {
						if (target.G) {
							if (target.aev == HitBySkillState.A || target.aev == HitBySkillState.B) {
								// The reaction triggers with probability agz, so 0.3 succeeds for
								// about 30% of hits. After that, a control shield or an immunity
								// to this reaction type can still block it.
								if (SingletonBehaviour<LevelBehaviour>.instance.RandomGenerator.Randf() < agz) {
									CtrlShield shield = (CtrlShield)target.adx.A (10);
									if (!shield.TryBlock ()) {
										ImmuneDebuff immune = (ImmuneDebuff)target.adx.A (40);
										if (!immune.IsImmune (agy)) {
											reacted = true;
											// Animation 3 is the default reaction; only a launch
											// (case D) switches it to 15.
											int anim = 3;
											switch (agy) {
												// （远距离）击退
												case HitReactionType.B:
													target.aev = HitBySkillState.C;
													// The knockback coroutine is not started while aen
													// is set, but the state still changes to C.
													if (!target.aen) {
														target.StartCoroutine (target.A (afy.Direction, ahw, ahx, true));
													}
													break;
												//（近距离）击退
												case HitReactionType.C:
													target.aev = HitBySkillState.C;
													if (!target.aen) {
														Vector2 pushDir = (target.acd - afy.acd).normalized;
														target.StartCoroutine (target.A (pushDir, ahw, ahx, true));
													}
													break;
												// 被击飞
												case HitReactionType.D:
													target.aev = HitBySkillState.D;
													anim = 15;
													break;
												case HitReactionType.E:
													target.aev = HitBySkillState.E;
													break;
											}
											target.A (anim, new Action (target.K));
										}
									}
								}
							}
						}
					}
					// Hit stiffness applies only when no special reaction fired and adu is not
					// set.
					if (!reacted && !target.adu) {
						ApplyHitStiff (target);
					}
				} else if (target.adx.A (34).E) {
					// 竟然还能接受到攻击
					((AnimationBehaviour)target).A (14, false, true);
				}
			}
		}

		public void AddTrigger(float value)
		{
			aga += value;
		}

		public void UpdateTriggerByTime()
		{
			if (afx.triggerType == 1)
			{
				// Time-based charge applies only to trigger type 1, scaled by the level rate zc
				// and the owner's ado.
				aga += SingletonBehaviour<LevelBehaviour>.instance.zc * afy.ado;
			}
		}
		public void AddTriggerByDamage(int damage)
		{
			if (afx.triggerType == 1)
			{
				// Damage charge is proportional to the damage relative to max life. For example,
				// with zd 1, damage 200, triggerVal 10 and life 1000, this adds 2.
				aga += SingletonBehaviour<LevelBehaviour>.instance.zd * damage * afx.triggerVal / afy.aco.life;
			}
		}

		/// <summary>
		/// 用来计算怒气
		/// </summary>
		/// <param name="phyDam">phydam</param>
		/// <param name="skillDam"></param>
		/// <param name="divisor"></param>
		public void CalcAvgDamage (out float phyDam, out float skillDam, out float divisor)
		{
			// Skills without damage return all zeros, including the divisor.
			if (!HasDamage) {
				phyDam = 0f;
				skillDam = 0f;
				divisor = 0f;
			} else {
				// 确定平均是参考哪个量
				switch (afx.triggerType) {
					// 技能CD上限
					case 1:
						divisor = 10f;
						break;
					// 技能点
					case 4:
						divisor = afx.triggerVal;
						break;
					// 基于行动值
					case 2:
						divisor = afx.triggerVal * afy.ado;
						break;
					// 基于单位距离的行动值
					case 3:
						divisor = afx.triggerVal * afy.acb * afy.ado;
						break;
					default:
						divisor = 60f;
						break;
				}
				if (afy.aco.IsPhyAtk) {
					// With atk 100, damFactor 1.5 and trigger type 1 (divisor 10), the average is
					// 15. Only one of the two outputs is non-zero, chosen by the owner's attack
					// type.
					phyDam = afy.aco.atk * afx.damFactor / divisor;
					skillDam = 0f;
				} else {
					phyDam = 0f;
					skillDam = afy.aco.atk * afx.damFactor / divisor;
				}
			}
		}

		/// <summary>
		/// 技能标识（跨客户端通用）
		/// </summary>
		/// <value>The name.</value>
		public string Name { get { return afx.name; } }

		public int TriggerType { get { return afx.triggerType; } }

		public float TriggerValue { get { return afx.triggerVal; } }

		/// <summary>
		/// The meaning of the value depends on the trigger type: the charge accumulated here, the
		/// owner's aej, or the clock for trigger type 4.
		/// </summary>
		public float CurrentTrigger {
			get {
				switch (afx.triggerType) {
					case 1:
						return aga;
					case 2:
						return afy.aej;
					// 按时间
					case 4:
						return Time.time;
					default:
						return 0f;
				}
			}
		}

		public int UseCount{
			get{ return agf;}
		}

		public bool HasDamage {
			get {
				// A damage factor of zero or less means the skill deals no damage. IsPhyDam,
				// IsSkillDam and CalcAvgDamage all depend on this.
				return afx.damFactor > 0;
			}
		}

		/// <summary>
		/// 实时的技能系数(区分哪种伤害）
		/// </summary>
		public float Power {
			get { 
				return afy.aco.atk * afx.damFactor;
			}
		}

		/// <summary>
		/// 技能是否以物理伤害为主
		/// 用在关卡机制的计算中
		/// </summary>
		/// <value><c>true</c> if this instance is phy dam; otherwise, <c>false</c>.</value>
		public bool IsPhyDam { get { return HasDamage &&  (afy.aco.IsPhyAtk); } }

		/// <summary>
		/// 技能是否以法术伤害为主
		/// </summary>
		/// <value><c>true</c> if this instance is skill dam; otherwise, <c>false</c>.</value>
		public bool IsSkillDam { get { return HasDamage && (!afy.aco.IsPhyAtk); } }

		/// <summary>
		/// 瞬移方向
		/// </summary>
		public Vector2 TeleportDir { get { return aht; } }

		public bool UseDClick { get { return aho; } }

		private abstract class ScopeHint
		{
			// 这两个属于 DamageEffective
			public const int DamageEffective1 = 1;
			public const int DamageEffective2 = 2;
			// 对应 ScopeEffective
			public const int ScopeEffective = 3;
			/// <summary>
			/// Markers are placed at a height of 0.1 so they sit just above the ground. The Show
			/// methods use the same literal value.
			/// </summary>
			protected const float HintHeight = 0.1f;
			protected Skill skill;
			protected GameObject hintObj;

			public abstract void Show(Soldier target, Vector2 pos);

			protected ScopeHint (Skill skill)
			{
				this.skill = skill;
			}

			public static ScopeHint Create(Skill skill)
			{
				// Scope types 5 and 6 share one class; Show tells them apart. Any other scope type
				// is only valid for a skill that targets friends.
				switch (skill.afx.scopeType) {
					case 1:
						return new HintOne(skill);
					case 2:
						return new HintAllEnemy(skill);
					case 3:
						return new HintStaticColliderBox(skill);
					case 4:
						return new HintWeaponBox(skill);
					case 5:
					case 6:
						return new HintParamBox(skill);
					case 7:
						return new HintFlyColliderBox(skill);
					default:
						if (skill.afx.TargetFriend) {
							return new HintEnbuff(skill);
						} else {
							skill.ebh("skill setting is wrong. it's neither dam & debuff skill, nor enbuffs.");
							return null;
						}
				}
			}

			public virtual void Hide()
			{
				Utils.SetActive(hintObj, false);
			}

			public virtual void Release()
			{
				SingletonBehaviour<ObjectCache>.instance.Recycle(hintObj);
			}

			protected void HighlightInRange(RangeBox2D range)
			{
				List<Soldier> audienceEffs = SingletonBehaviour<LevelBehaviour>.instance.B(skill.afy.acp);
				int num = 0;
				while (num < audienceEffs.Count)
				{
					// A unit is highlighted when its collision circle touches the range, not only
					// when its centre is inside it.
					if (range.IsCircleInterBox(audienceEffs[num].acd, audienceEffs[num].acm.radius))
					{
						SingletonBehaviour<LevelBehaviour>.instance.MyHighlight.A(audienceEffs[num], LevelBehaviour.Highlight.Type.B);
					}
					num++;
				}
			}
		}

		private sealed class HintOne : ScopeHint
		{
			private GameObject aimObj;

			public HintOne (Skill skill) : base(skill)
			{
				this.aimObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_aim", false) as GameObject);
			}

			public override void Show(Soldier target, Vector2 pos)
			{
				SingletonBehaviour<LevelBehaviour>.instance.MyHighlight.A(target, LevelBehaviour.Highlight.Type.B);
				Utils.SetActive(this.aimObj, true);
				// Reset the position before attaching the marker to the target, so it sits at the
				// attachment point.
				this.aimObj.transform.position = Vector3.zero;
				this.aimObj.transform.MakeRelation(target.SkillTransform);
			}

			public override void Hide()
			{
				base.Hide();
				Utils.SetActive(this.aimObj, false);
			}

			public override void Release()
			{
				base.Release();
				SingletonBehaviour<ObjectCache>.instance.Recycle(this.aimObj);
			}
		}

		private sealed class HintAllEnemy : ScopeHint
		{
			private List<GameObject> aimObjs;

			public HintAllEnemy (Skill skill) : base(skill)
			{
				this.aimObjs = new List<GameObject>(8);
			}

			public override void Show(Soldier target, Vector2 pos)
			{
				List<Soldier> audienceEffs = SingletonBehaviour<LevelBehaviour>.instance.B(skill.afy.acp);
				// Markers are recreated on every Show; Hide recycles them, so each Show should be
				// followed by a Hide.
				this.aimObjs.Clear();
				int num = 0;
				while (num < audienceEffs.Count)
				{
					SingletonBehaviour<LevelBehaviour>.instance.MyHighlight.A(audienceEffs[num], LevelBehaviour.Highlight.Type.B);
					GameObject gameObject = SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_aim", true) as GameObject;
					gameObject.transform.position = Vector3.zero;
					gameObject.transform.MakeRelation(audienceEffs[num].SkillTransform);
					this.aimObjs.Add(gameObject);
					num++;
				}
			}

			public override void Hide()
			{
				base.Hide();
				int num = 0;
				while (num < this.aimObjs.Count)
				{
					SingletonBehaviour<ObjectCache>.instance.Recycle(this.aimObjs[num]);
					num++;
				}
				this.aimObjs.Clear();
			}
		}

		private sealed class HintStaticColliderBox : ScopeHint
		{
			private RangeBox2D range;

			public HintStaticColliderBox (Skill skill) : base(skill)
			{
				// The marker is sized from the collider on ahd. A sphere is scaled by its
				// diameter, while the range keeps the radius.
				Collider component = skill.ahd.GetComponent<Collider>();
				if (component is SphereCollider)
				{
					this.hintObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_yuan", false) as GameObject);
					float radius = (component as SphereCollider).radius;
					float num = radius * 2f;
					this.hintObj.transform.SetScale(num, 1f, num);
					this.range = new Circle2D(radius);
				}
				else if (component is BoxCollider)
				{
					if (skill.ahf)
					{
						this.hintObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_juxing", false) as GameObject);
					}
					else
					{
						this.hintObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_zhixian", false) as GameObject);
					}
					Vector3 size = (component as BoxCollider).size;
					this.hintObj.transform.SetScale(size.x, 1f, size.z);
					// Rectangle2D takes the length first, which is the box's z size, and the width
					// second, which is the box's x size.
					this.range = new Rectangle2D(size.z, size.x);
				}
				else
				{
					skill.ebh("collider type " + component.GetType().Name + " is not supported");
				}
			}

			public override void Show(Soldier target, Vector2 pos)
			{
				if (base.skill.ahf)
				{
					base.hintObj.transform.position = new Vector3(pos.x, 0.1f, pos.y);
					// When the side's facing points towards negative y, the marker is turned 180
					// degrees so it faces the same way as the range pivot.
					if (SingletonBehaviour<LevelBehaviour>.instance.eaj(base.skill.afy.acp).y < 0f)
					{
						base.hintObj.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
					}
					else
					{
						base.hintObj.transform.rotation = Quaternion.identity;
					}
					Utils.SetActive(base.hintObj, true);
					this.range.SetPivot(pos, SingletonBehaviour<LevelBehaviour>.instance.eaj(base.skill.Owner.acp));
				}
				else
				{
					// When ahf is not set, the range follows the owner's position and forward
					// direction instead of the aimed point.
					Transform transform = base.skill.afy.transform;
					base.hintObj.transform.rotation = transform.rotation;
					Vector3 position = transform.position;
					base.hintObj.transform.position = new Vector3(position.x, 0.1f, position.z);
					Utils.SetActive(base.hintObj, true);
					this.range.SetPivot(base.skill.afy.acd, (base.skill.Owner.transform.rotation * Vector3.forward).ToVec2());
				}
				this.HighlightInRange(this.range);
			}
		}

		private sealed class HintFlyColliderBox : ScopeHint
		{
			private RangeBox2D range;

			public HintFlyColliderBox (Skill skill) : base(skill)
			{
				// The length covers 2.5 times the average flying speed, so a speed of 4 gives 10.
				float num = 2.5f * skill.afx.AvgFlySpeed;
				this.hintObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_zhixian", false) as GameObject);
				// This temporary instance is only used to read the projectile's collider size and
				// is recycled at the end.
				GameObject gameObject = SingletonBehaviour<ObjectCache>.instance.CreateObject(skill.agv, false) as GameObject;
				float num2;
				if (gameObject.collider is SphereCollider)
				{
					num2 = (gameObject.collider as SphereCollider).radius * 2f;
				}
				else if (gameObject.collider is BoxCollider)
				{
					num2 = (gameObject.collider as BoxCollider).size.x;
				}
				else
				{
					skill.ebh("collider type " + gameObject.collider.GetType().Name + " is not supported");
					num2 = 0f;
				}
				this.hintObj.transform.SetScale(num2, 1f, num);
				this.range = new Rectangle2D(num, num2);
				SingletonBehaviour<ObjectCache>.instance.Recycle(gameObject);
			}

			public override void Show(Soldier target, Vector2 pos)
			{
				Transform transform = base.skill.afy.transform;
				base.hintObj.transform.rotation = transform.rotation;
				Vector3 position = transform.position;
				base.hintObj.transform.position = new Vector3(position.x, 0.1f, position.z);
				Utils.SetActive(base.hintObj, true);
				this.range.SetPivot(base.skill.afy.acd, (base.skill.Owner.transform.rotation * Vector3.forward).ToVec2());
				this.HighlightInRange(this.range);
			}
		}

		/// <summary>
		/// 参数的范围框
		/// </summary>
		private sealed class HintParamBox : ScopeHint
		{
			private RangeBox2D range;

			public HintParamBox (Skill skill) : base(skill)
			{
				if (!skill.afx.IsParamBox)
				{
					// 数据配置问题
					skill.ebh("HintParamBox can only support ParamBox type  rather than " + skill.afx.scopeType);
					return;
				}
				switch (skill.afx.paramBoxData.type)
				{
					case 1:
						this.CreateCircle(skill.afx.paramBoxData.param[0]);
						return;
					case 2:
					{
						// For type 2, param[0] is an angle in degrees and param[2] is the radius.
						// Only 90 and 180 degrees have markers.
						float num = skill.afx.paramBoxData.param[0];
						if (num == 90f)
						{
							this.CreateSector90(skill.afx.paramBoxData.param[2]);
							return;
						}
						if (num == 180f)
						{
							this.CreateHalfCircle(skill.afx.paramBoxData.param[2]);
							return;
						}
						skill.ebh("Unsupported degree " + num + " for hint");
						return;
					}
					case 3:
					case 4:
						// Scope type 5 draws the line marker, and any other scope type draws the
						// rectangle. Both read param[1] as the width and param[0] as the length.
						if (skill.afx.scopeType == 5)
						{
							this.CreateLine(skill.afx.paramBoxData.param[1], skill.afx.paramBoxData.param[0]);
							return;
						}
						this.CreateRect(skill.afx.paramBoxData.param[1], skill.afx.paramBoxData.param[0]);
						return;
					case 5:
						this.CreateHalfCircle(skill.afx.paramBoxData.param[0]);
						return;
					case 6:
						this.CreateSector90(skill.afx.paramBoxData.param[0]);
						return;
					default:
						return;
				}
			}

			private void CreateHalfCircle(float radius)
			{
				this.hintObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_banyuan", false) as GameObject);
				float num = radius * 2f;
				this.hintObj.transform.SetScale(num, 1f, num);
				this.range = new Sector2D(180f, 0f, radius);
			}

			private void CreateSector90(float radius)
			{
				this.hintObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_sanxing90", false) as GameObject);
				// The 90-degree marker is scaled by the radius, while the circle and half-circle
				// markers are scaled by the diameter.
				this.hintObj.transform.SetScale(radius, 1f, radius);
				this.range = new Sector2D(90f, 0f, radius);
			}

			private void CreateLine(float width, float length)
			{
				this.hintObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_zhixian", false) as GameObject);
				this.hintObj.transform.SetScale(width, 1f, length);
				this.range = new Rectangle2D(length, width);
			}

			private void CreateRect(float width, float length)
			{
				this.hintObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_juxing", false) as GameObject);
				this.hintObj.transform.SetScale(width, 1f, length);
				this.range = new Rectangle2D(length, width);
			}

			private void CreateCircle(float radius)
			{
				this.hintObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_yuan", false) as GameObject);
				float num = radius * 2f;
				this.hintObj.transform.SetScale(num, 1f, num);
				this.range = new Circle2D(radius);
			}

			public override void Show(Soldier target, Vector2 pos)
			{
				// Scope type 6 is placed at the aimed point, and type 5 follows the owner.
				if (base.skill.afx.scopeType == 6)
				{
					base.hintObj.transform.position = new Vector3(pos.x, 0.1f, pos.y);
					if (SingletonBehaviour<LevelBehaviour>.instance.eaj(base.skill.afy.acp).y < 0f)
					{
						base.hintObj.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
					}
					else
					{
						base.hintObj.transform.rotation = Quaternion.identity;
					}
					Utils.SetActive(base.hintObj, true);
					this.range.SetPivot(pos, SingletonBehaviour<LevelBehaviour>.instance.eaj(base.skill.Owner.acp));
				}
				else
				{
					Soldier soldier = base.skill.Owner;
					Transform transform = soldier.transform;
					base.hintObj.transform.rotation = transform.rotation;
					Vector3 position = transform.position;
					base.hintObj.transform.position = new Vector3(position.x, 0.1f, position.z);
					Utils.SetActive(base.hintObj, true);
					this.range.SetPivot(soldier.acd, (transform.rotation * Vector3.forward).ToVec2());
				}
				this.HighlightInRange(this.range);
			}
		}

		private sealed class HintEnbuff : ScopeHint
		{
			private List<GameObject> aimObjs;

			private List<Soldier> targets;

			public HintEnbuff (Skill skill) : base(skill)
			{
				this.aimObjs = new List<GameObject>(8);
				this.targets = new List<Soldier>();
			}

			private void CollectTarget(Soldier caster, Skill buffSkill, int buffId, Soldier target)
			{
				this.targets.Add(target);
			}

			public override void Show(Soldier target, Vector2 pos)
			{
				if (this.aimObjs.Count > 0)
				{
					this.aimObjs.Clear();
				}
				if (this.targets.Count > 0)
				{
					this.targets.Clear();
				}
				// Passing false collects the targets that the enbuffs would affect through
				// CollectTarget, presumably without applying the buffs.
				base.skill.A(new Action<Soldier, Skill, int, Soldier>(this.CollectTarget), false);
				int num = 0;
				while (num < this.targets.Count)
				{
					SingletonBehaviour<LevelBehaviour>.instance.MyHighlight.A(this.targets[num], LevelBehaviour.Highlight.Type.B);
					GameObject gameObject = SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_aim", true) as GameObject;
					gameObject.transform.position = Vector3.zero;
					gameObject.transform.MakeRelation(this.targets[num].SkillTransform);
					this.aimObjs.Add(gameObject);
					num++;
				}
			}

			public override void Hide()
			{
				base.Hide();
				int num = 0;
				while (num < this.aimObjs.Count)
				{
					SingletonBehaviour<ObjectCache>.instance.Recycle(this.aimObjs[num]);
					num++;
				}
				this.aimObjs.Clear();
			}
		}

		private sealed class HintWeaponBox : ScopeHint
		{
			public HintWeaponBox (Skill skill) : base(skill)
			{
			}

			public override void Show(Soldier target, Vector2 pos)
			{
			}
		}
	}
}
