/*
 * Resolves what a soldier's skill does once it lands. TryTeleport turns teleport and invincibility
 * enbuff records into buffs on the caster. ApplyHit applies debuffs, damage and impact effects to
 * a target, then either a death type or a hit reaction. Enbuff and debuff lists are flat int lists
 * read in fixed-size records whose stride grows by one for multi-stage skills, and mStage, raised
 * by NextStage, picks which debuff records apply. The trigger methods build up the charge that
 * CurrentTrigger reports. The nested ScopeHint classes build aiming markers: Create picks a
 * subclass, Show places it and highlights soldiers in range, and Hide and Release return objects
 * to ObjectCache.
 */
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
			// The flag is cleared first so it only reflects this call, and IsTeleportInvincible
			// later reads it.
			ahq = false;
			// enbuffs is read as records: [li+1] is the buff id, [li+2] its value and [li+3] a
			// duration in milliseconds; multi-stage skills carry one more field, so the stride is
			// 5 instead of 4.
			int liteNum = mSkillData.enbuffs.Count;
			// prevKiller is cleared here and only set again when a teleport record (buff 36) is
			// found.
			this.mSoldier.prevKiller = null;
			// 判定是否是带数值的buff
			int lm = mSkillData.IsMultiStage ? 5 : 4;
			for (int li = 0; li < liteNum; li += lm)
			{
				// Buff 16 only counts when the record's first field is 1 and its duration is -1.
				// That duration is passed on as -1 * 0.001f = -0.001 seconds.
				if (mSkillData.enbuffs[li + 1] == 16)
				{
					// 暂时只支持无敌状态下的瞬移
					if (mSkillData.enbuffs[li] == 1)
					{
						if (mSkillData.enbuffs[li + 3] == -1) // 持续时间为无限
						{
							this.mSoldier.buffs.AddBuff(16, this.mSoldier, this,
							               mSkillData.enbuffs[li + 2],
							               mSkillData.enbuffs[li + 3] * 0.001f);
							ahq = true;
						}
					}
				}
				else if (mSkillData.enbuffs[li + 1] == 36)
				{
					// The teleport buff is fetched and given its target and mTargetPos before
					// AddBuff, so the buff has its data by the time it starts.
					Teleport td = (Teleport)this.mSoldier.buffs.GetBuff(36);
					td.SetData(target, mTargetPos);
					this.mSoldier.prevKiller = target;
					this.mSoldier.buffs.AddBuff(36, this.mSoldier, this, 0f, 0f);
					ahq = true;
				}
			}
			// True if at least one record added buff 16 or buff 36.
			return ahq;
		}

		/// <summary>
		/// 瞬移的无敌效果已经生效才算
		/// 判定依据有些绕
		/// </summary>
		/// <returns><c>true</c> if this instance is invincible; otherwise, <c>false</c>.</returns>
		private bool IsTeleportInvincible()
		{
			// ahq can also be true from a buff-36 record alone, so the active state of buff 16 is
			// what decides the result.
			if (ahq)
			{
				return this.mSoldier.buffs.GetBuff(16).IsActive;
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
				// Both the level's eap check for the owner's camp and hasBreakBuff must hold
				// before any soldier is examined.
				if (SingletonBehaviour<LevelBehaviour>.instance.eap(mSoldier.myCamp))
				{
					if (hasBreakBuff) // 取最新的结果数据(动态数据）
					{
						List<Soldier> combatLeagueA = SingletonBehaviour<LevelBehaviour>.instance.eag(SingletonBehaviour<LevelBehaviour>.instance.eah(mSoldier.myCamp));
						// The list is walked backwards, so RemoveAt on an entry that fails
						// ValueValid does not shift entries still to be visited. Invalid soldiers
						// are removed from the list that eag returned.
						for (int i = combatLeagueA.Count - 1; i >= 0; i--)
						{
							Soldier soldier = combatLeagueA[i];
							if (!Soldier.ValueValid(soldier))
							{
								combatLeagueA.RemoveAt(i);
								continue;
							}
							// Returns on the first valid soldier that InScreen accepts; false if
							// none does.
							if (this.InScreen(soldier)) return true;
						}
					}
				}
				return false;
			}
		}

		private void ShowImpactFx(Soldier target)
		{
			// Each effect is optional and is skipped when its prefab name is null or empty. The
			// first three are attached to the target's transform, adl and bodyBone, and the fourth
			// is played once at the target's position.
			if (!string.IsNullOrEmpty(mHitBodyFxPrefabName))
			{	// 在身上的特效，跟随玩家
				SingletonBehaviour<FXManager>.instance.A(mHitBodyFxPrefabName, target.transform, null, null);
			}
			if (!string.IsNullOrEmpty(mFootFxPrefabName))
			{	// 在身上的特效，跟随玩家
				SingletonBehaviour<FXManager>.instance.A(mFootFxPrefabName, target.adl, null, null);
			}
			if (!string.IsNullOrEmpty(mAreaBodyFxPrefabName))
			{	// 在身上的特效，跟随玩家
				SingletonBehaviour<FXManager>.instance.A(mAreaBodyFxPrefabName, target.bodyBone, null, null);
			}
			if (!string.IsNullOrEmpty(mHitFxPrefabName))
			{
				SingletonBehaviour<FXManager>.instance.PlayFX (mHitFxPrefabName, target.myPosition.ToVec3 (), null , null);
			}
			// setFx runs on every call, even when no prefab name is set.
			Soldier.setFx(target.speakS, mLauchFxAngleDir, mLauchFxSpeedPercent);
		}

		private void ShowHitFx(Soldier target)
		{
			// The same pattern as ShowImpactFx: up to three optional prefabs, attached to
			// transform, adl and bodyBone in turn.
			if (!string.IsNullOrEmpty(mPassiveCameraShakeRes))
			{	// 在身上的特效，跟随玩家
				SingletonBehaviour<FXManager>.instance.A(mPassiveCameraShakeRes, target.transform, null, null);
			}
			if (!string.IsNullOrEmpty(mBodyActionFxPrefabName))
			{	// 在身上的特效，跟随玩家
				SingletonBehaviour<FXManager>.instance.A(mBodyActionFxPrefabName, target.adl, null, null);
			}
			if (!string.IsNullOrEmpty(mBodyCircleSFXPrefab))
			{	// 在身上的特效，跟随玩家
				SingletonBehaviour<FXManager>.instance.A(mBodyCircleSFXPrefab, target.bodyBone, null, null);
			}
		}

		private void ApplyHitStiff (Soldier target)
		{
			// Only a target in state A reacts; every other state leaves the target unchanged.
			switch (target.hitSkillState) {
				case HitBySkillState.A:
					if (target.CanAstep) {
						target.hitSkillState = HitBySkillState.B;
						// A stunned target skips the animation and goes straight to the completion
						// callback it would otherwise get when the loop animation finishes.
						if (target.IsStunned) {
							target.BeEffectedBySkillBSDone ();
						} else {
							// 判定是否已经播放
							bool played = target.buffs.GetBuff (8).IsActive || (IsSkillDam && target.buffs.GetBuff (9).IsActive);
							if (!played) {
								target.PlayLoopAnimation (3, new Action (target.BeEffectedBySkillBSDone));
							}
						}
					}
					break;
			}
		}

		public void NextStage ()
		{
			// mStage is raised before the enbuff pass, so anything in that pass that reads mStage
			// sees the new stage.
			mStage++;
			if (mSkillData.enbuffs.Count > 0) {
				this.HandleBuffTarget(new Action<Soldier, Skill, int, Soldier>(this.AddEnBuffToTarget), true);
			}
		}

		public void ResetTrigger ()
		{
			// Clears the charge that AddTrigger, UpdateTriggerByTime and AddTriggerByDamage build
			// up.
			mTriggerTimePercent = 0f;
		}

		public void ApplyHit (Soldier target)
		{
			// Debuffs are applied before damage. Each record is [li]=buff id, [li+1]=value and
			// [li+2]=duration in ms, plus [li+3]=stage for multi-stage skills.
			if (mSkillData.debuffs.Count > 0) {
                int liteNum = mSkillData.debuffs.Count;
                int lm = mSkillData.IsMultiStage ? 4 : 3;
                for (int li = 0; li < liteNum; li += lm)
                {
                    // 如果是4位（有状态数）
                    if (mSkillData.IsMultiStage)
                    {
                        // A record tagged with stage n applies only while mStage is n + 1. For
                        // example, with mStage = 2 only records tagged 1 are applied.
                        if (mSkillData.debuffs[li + 3] != mStage - 1) continue;
                    }
                    target.buffs.AddBuff(mSkillData.debuffs[li], this.mSoldier, this, mSkillData.debuffs[li + 1], 0.001f * mSkillData.debuffs[li + 2]);
                }
            }
            // 技能伤害计算
            int damage;
            HitDamType hitType;
            // A skill with no damFactor deals no damage and uses hit type A, which rules out the
            // damage-driven reactions below.
            if (HasDamage)
            {
				hitType = target.CalcSkillHit (mSoldier, this, out damage);
				// skillManager only receives the damage when the hit type is not A. The target's own
				// A(damage, hitType) call always runs.
				if (hitType != HitDamType.A) {
					target.skillManager.TutoredUpdate (damage);
				}
				target.ShowFightHUDInfoInBloodHPEngin (damage, hitType);
			} else {
				damage = 0;
				hitType = HitDamType.A;
			}
			// The BattleCamera call runs only when a positive mDieHitSpeed is set, whether or not
			// the target dies.
			if (mDieHitSpeed > 0f) {
				SingletonBehaviour<BattleCamera>.instance.dzw(mDieHitTime, mDieHitSpeed);
			}
			ShowImpactFx(target);
			// A dead target gets a death variant and skips hit reactions. Types C and E push the
			// body away from the attacker; when both positions are equal, Unity's normalized gives
			// a zero vector.
			if (target.Life <= 0) {
				Vector2 dir;
				switch (mDieHitType) {
					case DieType.A:
						target.B (6);
						break;
					case DieType.B:
						target.B (6, mDieHitType, mSoldier.Direction, mBodyActionBoxX, mBodyActionBoxY);
						break;
					case DieType.C:
						dir = (target.myPosition - mSoldier.myPosition).normalized;
						target.B (6, mDieHitType, dir, mBodyActionBoxX, mBodyActionBoxY);
						break;
					case DieType.D:
						target.B (6, mDieHitType, mSoldier.Direction, mBodyActionBoxZ, mBodyActionOffX, mBodyActionOffY);
						break;
					case DieType.E:
						dir = (target.myPosition - mSoldier.myPosition).normalized;
						target.B (6, mDieHitType, dir, mBodyActionBoxZ, mBodyActionOffX, mBodyActionOffY);
						break;
				}
			} else if (target.CanAstep) {
				// A reaction needs damage, a reaction type other than A, a target in state A or B,
				// a random roll below mHitReactionRadius, no block from buff 10 and no immunity
				// from buff 40.
				if (damage > 0) {
					bool reacted = false;
					if (mHitReactionType != HitReactionType.A) {
						if (target.CanAstep) {
							if (target.hitSkillState == HitBySkillState.A || target.hitSkillState == HitBySkillState.B) {
								// Randf is only drawn once the earlier checks pass, so whether the
								// level's random sequence advances depends on them.
								if (SingletonBehaviour<LevelBehaviour>.instance.RandomGenerator.Randf() < mHitReactionRadius) {
									CtrlShield shield = (CtrlShield)target.buffs.GetBuff (10);
									if (!shield.TryBlock ()) {
										ImmuneDebuff immune = (ImmuneDebuff)target.buffs.GetBuff (40);
										if (!immune.IsImmune (mHitReactionType)) {
											reacted = true;
											int anim = 3;
											// Animation 3 is the default; only type D changes it,
											// to 15.
											switch (mHitReactionType) {
												// （远距离）击退
												case HitReactionType.B:
													target.hitSkillState = HitBySkillState.C;
													// Both knockbacks move the target by coroutine
													// unless it is in a melee frame. B pushes along the
													// attacker's facing, and C pushes directly away from
													// the attacker.
													if (!target.isInMeleeFrame) {
														target.StartCoroutine (target.GotoMoveSpeed (mSoldier.Direction, mHitReactionPeriod, mHitReactionWeakTime, true));
													}
													break;
												//（近距离）击退
												case HitReactionType.C:
													target.hitSkillState = HitBySkillState.C;
													if (!target.isInMeleeFrame) {
														Vector2 pushDir = (target.myPosition - mSoldier.myPosition).normalized;
														target.StartCoroutine (target.GotoMoveSpeed (pushDir, mHitReactionPeriod, mHitReactionWeakTime, true));
													}
													break;
												// 被击飞
												case HitReactionType.D:
													target.hitSkillState = HitBySkillState.D;
													anim = 15;
													break;
												case HitReactionType.E:
													target.hitSkillState = HitBySkillState.E;
													break;
											}
											target.PlayLoopAnimation (anim, new Action (target.BeEffectedBySkillBSDone));
										}
									}
								}
							}
						}
					}
					// When no reaction fired, the hit stiffness from ApplyHitStiff applies
					// instead, unless the target is in an out-of-melee frame.
					if (!reacted && !target.isOutMeleeFrame) {
						ApplyHitStiff (target);
					}
				} else if (target.buffs.GetBuff (34).IsActive) {
					// 竟然还能接受到攻击
					target.A (14, false, true);
				}
			}
		}

		public void AddTrigger(float value)
		{
			// Adds to the charge unconditionally, unlike the other two trigger methods, which only
			// act for trigger type 1.
			mTriggerTimePercent += value;
		}

		public void UpdateTriggerByTime()
		{
			if (mSkillData.triggerType == 1)
			{
				// Called periodically; each call adds zc times the owner's attackInterval.
				mTriggerTimePercent += SingletonBehaviour<LevelBehaviour>.instance.zc * mSoldier.attackInterval;
			}
		}
		public void AddTriggerByDamage(int damage)
		{
			if (mSkillData.triggerType == 1)
			{
				// For example, damage 500, triggerVal 2 and a starting life of 1000 add zd * 500 *
				// 2 / 1000 = 1 * zd.
				mTriggerTimePercent += SingletonBehaviour<LevelBehaviour>.instance.zd * damage * mSkillData.triggerVal / mSoldier.initialFightData.life;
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
			// A skill without damage reports all three values as zero.
			if (!HasDamage) {
				phyDam = 0f;
				skillDam = 0f;
				divisor = 0f;
			} else {
				// 确定平均是参考哪个量
				switch (mSkillData.triggerType) {
					// 技能CD上限
					case 1:
						// Trigger type 1 uses a fixed divisor of 10, and unknown types use 60.
						divisor = 10f;
						break;
					// 技能点
					case 4:
						divisor = mSkillData.triggerVal;
						break;
					// 基于行动值
					case 2:
						divisor = mSkillData.triggerVal * mSoldier.attackInterval;
						break;
					// 基于单位距离的行动值
					case 3:
						divisor = mSkillData.triggerVal * mSoldier.meleeStartFArrayLength * mSoldier.attackInterval;
						break;
					default:
						divisor = 60f;
						break;
				}
				// The whole value goes to one channel, chosen by the owner's attack type. For
				// example, atk 200, damFactor 1.5 and trigger type 4 with triggerVal 3 give 200 *
				// 1.5 / 3 = 100.
				if (mSoldier.initialFightData.IsPhyAtk) {
					phyDam = mSoldier.initialFightData.atk * mSkillData.damFactor / divisor;
					skillDam = 0f;
				} else {
					phyDam = 0f;
					skillDam = mSoldier.initialFightData.atk * mSkillData.damFactor / divisor;
				}
			}
		}

		/// <summary>
		/// 技能标识（跨客户端通用）
		/// </summary>
		/// <value>The name.</value>
		public string Name { get { return mSkillData.name; } }

		public int TriggerType { get { return mSkillData.triggerType; } }

		public float TriggerValue { get { return mSkillData.triggerVal; } }

		public float CurrentTrigger {
			get {
				// Trigger types 1, 2 and 4 each report a different source; type 3 and all others
				// report 0.
				switch (mSkillData.triggerType) {
					case 1:
						return mTriggerTimePercent;
					case 2:
						return mSoldier.deathSeq;
					// 按时间
					case 4:
						return Time.time;
					default:
						return 0f;
				}
			}
		}

		public int UseCount{
			get{ return delaySkillOperation;}
		}

		public bool HasDamage {
			get {
				// A zero or negative damFactor counts as no damage.
				return mSkillData.damFactor > 0;
			}
		}

		/// <summary>
		/// 实时的技能系数(区分哪种伤害）
		/// </summary>
		public float Power {
			get { 
				// Uses the owner's starting atk, not a live value, and does not depend on the
				// damage type.
				return mSoldier.initialFightData.atk * mSkillData.damFactor;
			}
		}

		/// <summary>
		/// 技能是否以物理伤害为主
		/// 用在关卡机制的计算中
		/// </summary>
		/// <value><c>true</c> if this instance is phy dam; otherwise, <c>false</c>.</value>
		public bool IsPhyDam { get { return HasDamage &&  (mSoldier.initialFightData.IsPhyAtk); } }

		/// <summary>
		/// 技能是否以法术伤害为主
		/// </summary>
		/// <value><c>true</c> if this instance is skill dam; otherwise, <c>false</c>.</value>
		public bool IsSkillDam { get { return HasDamage && (!mSoldier.initialFightData.IsPhyAtk); } }

		/// <summary>
		/// 瞬移方向
		/// </summary>
		public Vector2 TeleportDir { get { return mTargetPos; } }

		public bool UseDClick { get { return mFirstPlay; } }

		/// <summary>
		/// Base of the aiming markers. hintObj is the main marker, which Hide deactivates and
		/// Release recycles; subclasses add their own objects.
		/// </summary>
		private abstract class ScopeHint
		{
			// 这两个属于 DamageEffective
			public const int DamageEffective1 = 1;
			public const int DamageEffective2 = 2;
			// 对应 ScopeEffective
			public const int ScopeEffective = 3;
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
				// Scope types 5 and 6 share HintParamBox. Any other type gets HintEnbuff when the
				// skill targets friends, and otherwise an error is reported and null is returned,
				// which callers must handle.
				switch (skill.mSkillData.scopeType) {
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
						if (skill.mSkillData.TargetFriend) {
							return new HintEnbuff(skill);
						} else {
							skill.reportError("skill setting is wrong. it's neither dam & debuff skill, nor enbuffs.");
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
				// A soldier is highlighted when its circle of character.radius around its position
				// overlaps the range, so a soldier whose body only touches the edge still counts.
				List<Soldier> audienceEffs = SingletonBehaviour<LevelBehaviour>.instance.B(skill.mSoldier.myCamp);
				int num = 0;
				while (num < audienceEffs.Count)
				{
					if (range.IsCircleInterBox(audienceEffs[num].myPosition, audienceEffs[num].character.radius))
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
				// The marker is zeroed before MakeRelation attaches it to the target's
				// SkillTransform.
				this.aimObj.transform.position = Vector3.zero;
				this.aimObj.transform.MakeRelation(target.SkillTransform);
			}

			public override void Hide()
			{
				// The base call handles hintObj and the override also hides the aim marker;
				// Release likewise recycles both.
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
				List<Soldier> audienceEffs = SingletonBehaviour<LevelBehaviour>.instance.B(skill.mSoldier.myCamp);
				// A fresh marker is taken from ObjectCache for every soldier each time Show runs.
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
				// Every marker made by Show is returned to ObjectCache and the list is emptied.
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
				Collider component = skill.mSkillCollider.GetComponent<Collider>();
				// A sphere collider gives a circle hint scaled to its diameter; for example,
				// radius 1.5 gives scale 3 and Circle2D(1.5). A box uses its x size as width and
				// its z size as length.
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
					if (skill.mIsWorldFlyBinder)
					{
						this.hintObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_juxing", false) as GameObject);
					}
					else
					{
						this.hintObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_zhixian", false) as GameObject);
					}
					Vector3 size = (component as BoxCollider).size;
					this.hintObj.transform.SetScale(size.x, 1f, size.z);
					this.range = new Rectangle2D(size.z, size.x);
				}
				else
				{
					// For any other collider type, hintObj and range stay unset.
					skill.reportError("collider type " + component.GetType().Name + " is not supported");
				}
			}

			public override void Show(Soldier target, Vector2 pos)
			{
				// A hint bound to the world sits at the aimed position and faces eaj's direction
				// for the camp, turned 180 degrees about Y when that direction has a negative y.
				// Otherwise it follows the caster's position and facing.
				if (base.skill.mIsWorldFlyBinder)
				{
					base.hintObj.transform.position = new Vector3(pos.x, 0.1f, pos.y);
					if (SingletonBehaviour<LevelBehaviour>.instance.eaj(base.skill.mSoldier.myCamp).y < 0f)
					{
						base.hintObj.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
					}
					else
					{
						base.hintObj.transform.rotation = Quaternion.identity;
					}
					Utils.SetActive(base.hintObj, true);
					this.range.SetPivot(pos, SingletonBehaviour<LevelBehaviour>.instance.eaj(base.skill.Owner.myCamp));
				}
				else
				{
					Transform transform = base.skill.mSoldier.transform;
					base.hintObj.transform.rotation = transform.rotation;
					Vector3 position = transform.position;
					base.hintObj.transform.position = new Vector3(position.x, 0.1f, position.z);
					Utils.SetActive(base.hintObj, true);
					this.range.SetPivot(base.skill.mSoldier.myPosition, (base.skill.Owner.transform.rotation * Vector3.forward).ToVec2());
				}
				this.HighlightInRange(this.range);
			}
		}

		private sealed class HintFlyColliderBox : ScopeHint
		{
			private RangeBox2D range;

			public HintFlyColliderBox (Skill skill) : base(skill)
			{
				// The rectangle's length is 2.5 times the average fly speed; for example, a speed
				// of 4 gives 10.
				float num = 2.5f * skill.mSkillData.AvgFlySpeed;
				this.hintObj = (SingletonBehaviour<ObjectCache>.instance.CreateObject("sh_zhixian", false) as GameObject);
				// The projectile prefab is created only to read its collider size and is recycled
				// at the end of the constructor.
				GameObject gameObject = SingletonBehaviour<ObjectCache>.instance.CreateObject(skill.mBodyMeshMatName, false) as GameObject;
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
					skill.reportError("collider type " + gameObject.collider.GetType().Name + " is not supported");
					// An unsupported collider reports an error and leaves a zero-width hint.
					num2 = 0f;
				}
				this.hintObj.transform.SetScale(num2, 1f, num);
				this.range = new Rectangle2D(num, num2);
				SingletonBehaviour<ObjectCache>.instance.Recycle(gameObject);
			}

			public override void Show(Soldier target, Vector2 pos)
			{
				Transform transform = base.skill.mSoldier.transform;
				base.hintObj.transform.rotation = transform.rotation;
				Vector3 position = transform.position;
				base.hintObj.transform.position = new Vector3(position.x, 0.1f, position.z);
				Utils.SetActive(base.hintObj, true);
				this.range.SetPivot(base.skill.mSoldier.myPosition, (base.skill.Owner.transform.rotation * Vector3.forward).ToVec2());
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
				// For a non-param-box skill the constructor stops after the error, so hintObj and
				// range stay unset.
				if (!skill.mSkillData.IsParamBox)
				{
					// 数据配置问题
					skill.reportError("HintParamBox can only support ParamBox type  rather than " + skill.mSkillData.scopeType);
					return;
				}
				// Type 2 reads its angle from param[0] and its radius from param[2], and only
				// exactly 90 or 180 is accepted. Types 3 and 4 take width from param[1] and length
				// from param[0]. Types 1, 5 and 6 read a radius from param[0], and any other type
				// creates nothing.
				switch (skill.mSkillData.paramBoxData.type)
				{
					case 1:
						this.CreateCircle(skill.mSkillData.paramBoxData.param[0]);
						return;
					case 2:
					{
						float num = skill.mSkillData.paramBoxData.param[0];
						if (num == 90f)
						{
							this.CreateSector90(skill.mSkillData.paramBoxData.param[2]);
							return;
						}
						if (num == 180f)
						{
							this.CreateHalfCircle(skill.mSkillData.paramBoxData.param[2]);
							return;
						}
						skill.reportError("Unsupported degree " + num + " for hint");
						return;
					}
					case 3:
					case 4:
						if (skill.mSkillData.scopeType == 5)
						{
							this.CreateLine(skill.mSkillData.paramBoxData.param[1], skill.mSkillData.paramBoxData.param[0]);
							return;
						}
						this.CreateRect(skill.mSkillData.paramBoxData.param[1], skill.mSkillData.paramBoxData.param[0]);
						return;
					case 5:
						this.CreateHalfCircle(skill.mSkillData.paramBoxData.param[0]);
						return;
					case 6:
						this.CreateSector90(skill.mSkillData.paramBoxData.param[0]);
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
				// The half circle and the circle are scaled by their diameter, while this sector
				// is scaled by its radius.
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
				// Scope type 6 places the hint at the aimed position, as a world-bound static box
				// does. All other types follow the owner's transform.
				if (base.skill.mSkillData.scopeType == 6)
				{
					base.hintObj.transform.position = new Vector3(pos.x, 0.1f, pos.y);
					if (SingletonBehaviour<LevelBehaviour>.instance.eaj(base.skill.mSoldier.myCamp).y < 0f)
					{
						base.hintObj.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
					}
					else
					{
						base.hintObj.transform.rotation = Quaternion.identity;
					}
					Utils.SetActive(base.hintObj, true);
					this.range.SetPivot(pos, SingletonBehaviour<LevelBehaviour>.instance.eaj(base.skill.Owner.myCamp));
				}
				else
				{
					Soldier soldier = base.skill.Owner;
					Transform transform = soldier.transform;
					base.hintObj.transform.rotation = transform.rotation;
					Vector3 position = transform.position;
					base.hintObj.transform.position = new Vector3(position.x, 0.1f, position.z);
					Utils.SetActive(base.hintObj, true);
					this.range.SetPivot(soldier.myPosition, (transform.rotation * Vector3.forward).ToVec2());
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
				// Only the target is kept; the caster, skill and buff id passed in by
				// HandleBuffTarget are ignored.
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
				// The same target walk as the enbuff pass in NextStage, called with false, fills
				// targets, so the markers show whoever that pass would reach.
				base.skill.HandleBuffTarget(new Action<Soldier, Skill, int, Soldier>(this.CollectTarget), false);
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
				// Recycles every marker that Show took from ObjectCache, then empties the list.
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

			/// <summary>
			/// This scope type shows no marker and highlights nobody.
			/// </summary>
			public override void Show(Soldier target, Vector2 pos)
			{
			}
		}
	}
}
