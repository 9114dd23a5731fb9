/*
 * Keeps a soldier's skills, counts trigger events for skills of trigger type 2 and type 3, steps
 * through those skills in list order, and folds per-skill averages into the defence values. The
 * nested Skill enumerators are hand-written coroutine state machines that read and write the
 * owning Skill's fields. bh runs one cast: it locks a target, runs the prepare phase, optionally
 * teleports, launches the attack, waits for outstanding parts, then restores shared soldier state.
 * bf moves a launched effect toward a point, bg adds trigger one frame later, and bi holds one
 * mDelaySkillFramesCount count while it waits. The small hi, hj, hk and hl classes carry state for
 * per-soldier or per-effect callbacks, BossInfo attaches one loaded effect to its owner, and
 * DubManager holds eight clip and value pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public sealed partial class Soldier : AnimationBehaviour
{

	/// <summary>
	/// 每个士兵自带的skillManager
	/// </summary>
	private sealed partial class SkillManager
	{
		/// <summary>
		/// Each skill's list index is also the index it is given when it is built, and main,
		/// pound_next and round_next are indexes into this list.
		/// </summary>
		private List<Soldier.Skill> skills;
		private Soldier soldier;

		/// <summary>
		/// pound counts type-3 skills, pound_count counts TriggerPound calls since the last
		/// activation, and pound_next is the type-3 skill due next, or -1 when there is none.
		/// </summary>
		private int pound;
		private int pound_count;
		private int pound_next;
		/// <summary>
		/// The round fields do the same job for type-2 skills and TriggerRound.
		/// </summary>
		private int round;
		private int round_count;
		private int round_next;
		/// <summary>
		/// Index of the main skill returned by Active; a negative value means none.
		/// </summary>
		private int main;

		/// <summary>
		/// round_next and pound_next only become -1 in Clear, and Setup runs Clear first, so
		/// Setup's "first index" checks depend on that order.
		/// </summary>
		public SkillManager(Soldier A)
		{
			soldier = A;
			skills = new List<Skill>(4);
		}

		/// <summary>
		/// Example: trigger types [1,3,2,3] give pound=2 and pound_next=1, and round=1 and
		/// round_next=2. On null input the list stays empty, so Active returns null because Count
		/// is 0.
		/// </summary>
		public void Setup(List<SkillData> skillDatas, int mainSkillIndex)
		{
			Clear();
			if (skillDatas == null)
			{
				return;
			}
			for (int i = 0; i < skillDatas.Count; i++)
			{
				switch (skillDatas[i].triggerType)
				{
					case 2:
						round++;
						if (round_next < 0)
						{
							round_next = i;
						}
						break;
					case 3:
						pound++;
						if (pound_next < 0)
						{
							pound_next = i;
						}
						break;
				}
				// skills.Count before the Add equals i, so each Skill learns its own index.
				skills.Add(new Soldier.Skill(soldier, soldier.myWarriorName, skillDatas[i], skills.Count));
			}
			// Runs after the list is built so that SetMainSkill can inspect the chosen skill's
			// trigger type.
			SetMainSkill(mainSkillIndex);
		}

		/// <summary>
		/// Passes scale to AddTrigger on every type-1 skill.
		/// </summary>
		public void ChangeHighlightIntensity(float scale)
		{
			for (int i = skills.Count - 1; i >= 0; i--)
			{
				if (skills[i].TriggerType == 1)
				{
					skills[i].AddTrigger(scale);
				}
			}
		}

		/// <summary>
		/// Resets the trigger of every type-1 skill. Other trigger types are untouched.
		/// </summary>
		public void OnTutorialStart()
		{
			for (int i = 0; i < skills.Count; i++)
			{
				if (skills[i].TriggerType == 1)
				{
					skills[i].ResetTrigger();
				}
			}
		}

		/// <summary>
		/// Forwards id to AddTriggerByDamage on every type-1 skill.
		/// </summary>
		public void TutoredUpdate(int id)
		{
			for (int i = 0; i < skills.Count; i++)
			{
				if (skills[i].TriggerType == 1)
				{
					skills[i].AddTriggerByDamage(id);
				}
			}
		}

		/// <summary>
		/// 重置skillManager
		/// </summary>
		public void Clear()
		{
			// Each skill is released before the list drops it. main is not reset here; Setup sets
			// it again.
			for (int i = 0; i < skills.Count; i++)
			{
				skills[i].Release();
			}
			skills.Clear();
			pound = 0;
			round = 0;
			pound_count = 0;
			round_count = 0;
			round_next = -1;
			pound_next = -1;
		}

		/// <summary>
		/// 设置主动技能
		/// </summary>
		private void SetMainSkill(int A)
		{
			// A valid index pointing at a type-3 or type-2 skill is only reported through
			// ShowDebugInfo. The index is stored in every case.
			if (0 <= A && A < skills.Count && (skills[A].TriggerType == 3 || skills[A].TriggerType == 2))
			{
				soldier.ShowDebugInfo("Pound or Round skill can't be setup as main" + soldier.name + "," + skills[A].TriggerType);
			}
			this.main = A;
		}

		public void Update()
		{
			for (int i = 0; i < skills.Count; i++)
			{
				// While it is not this soldier's turn, the main skill is skipped.
				if (i == main && !soldier.InMyTurn)
				{
					continue;
				}

				// Type-3 and type-2 skills fire only through TriggerPound and TriggerRound. Every
				// other skill calls ForbidePlayAgain when ShouldAutoTrigger returns true.
				switch (skills[i].TriggerType)
				{
					case 3:
						break;
					case 2:
						break;
					default:
						if (skills[i].ShouldAutoTrigger())
						{
							skills[i].ForbidePlayAgain();
						}
						break;
				}
			}
		}

		/// <summary>
		/// 尝试激活被动技能
		/// </summary>
		private bool TryActiavtePound(int A)
		{
			// pound_count is shared by all type-3 skills and is compared with the
			// WatchConditionCount of the skill due next. It fires only on exact equality, and the
			// counter restarts at 0.
			int totalCondition = skills[A].WatchConditionCount;
			if (pound_count == totalCondition)
			{
				pound_count = 0;
				return true;
			}
			return false;
		}

		/// <summary>
		/// 返回要执行的被动技能的predicateTyoe
		/// </summary>
		public int TriggerPound()
		{
			// Example: type-3 skills at indexes 1 and 3 need 2 and 1 calls. Call 1 gives -1. Call
			// 2 returns skill 1's UseCount and moves on to 3. Call 3 returns skill 3's UseCount
			// and wraps back to 1.
			if (pound == 0)//没有被动
			{
				return -1;
			}
			pound_count++;
			// With a single type-3 skill, pound_next never has to move.
			if (pound == 1)//只有1个
			{
				return TryActiavtePound(pound_next) ? skills[pound_next].UseCount : -1;
			}
			if (!TryActiavtePound(pound_next))
			{
				return -1;
			}
			// UseCount is read before pound_next moves, so the value returned belongs to the skill
			// that fired.
			int predicateTyoe = skills[pound_next].UseCount;
			int n;
			//must try!
			do
			{
				// pound is at least 2 here, so another type-3 skill exists and the wrapping search
				// always stops.
				pound_next = (pound_next + 1) % skills.Count;
				n = skills[pound_next].TriggerType;
			} while (n != 3);
			return predicateTyoe;
		}

		private bool TryActiavteRound(int A)
		{
			int totalCondition = skills[A].WatchConditionCount;
			if (round_count == totalCondition)
			{
				round_count = 0;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Mirrors TriggerPound for type-2 skills, using round_count and round_next. It returns -1
		/// when nothing fires.
		/// </summary>
		public int TriggerRound()
		{
			if (round == 0)
			{
				return -1;
			}
			round_count++;
			if (round == 1)
			{
				return TryActiavteRound(round_next) ? skills[round_next].UseCount : -1;
			}
			if (!TryActiavteRound(round_next))
			{
				return -1;
			}
			int watchPredicateType = skills[round_next].UseCount;
			int n;
			//must try!
			do
			{
				// round is at least 2 here, so the modulo search reaches another type-2 skill.
				round_next = (round_next + 1) % skills.Count;
				n = skills[round_next].TriggerType;
			} while (n != 2);
			return watchPredicateType;
		}

		/// <summary>
		/// Calls UpdateTriggerByTime on every skill, whatever its trigger type.
		/// </summary>
		public void UpdatePassivePerformanceUntouched()
		{
			for (int i = 0; i < skills.Count; i++)
			{
				skills[i].UpdateTriggerByTime();
			}
		}

		/// <summary>
		/// 对基础战力的技能加成
		/// </summary>
		public void UpdatePassivePerformanceAffected(ref float attack_mul, ref float attack_add, ref float defence_mul, ref float defence_add)
		{
			// tmpa and tmpd sum every skill's CalcAvgDamage outputs; the third output is not used.
			// tmpc counts non-main type-2 and type-3 skills, and tmpt adds their weights. Only the
			// defence values are written.
			float tmpa = 0;
			float tmpd = 0;
			int tmpt = 0;
			int tmpc = 0;
			for (int i = 0; i < skills.Count; i++)
			{
				float ta;
				float td;
				float tc;
				skills[i].CalcAvgDamage(out ta, out td, out tc);
				if (i != main)
				{
					if (skills[i].TriggerType == 2)
					{
						tmpc++;
						tmpt += skills[i].WatchConditionCount;
					}
					else if (skills[i].TriggerType == 3)
					{
						tmpc++;
						// Inside this branch TriggerType is 3, so the weight is 3 × Star.
						tmpt += skills[i].TriggerType * soldier.Star;
					}
				}
				tmpa += ta;
				tmpd += td;
			}
			// Example: one non-main type-2 skill with WatchConditionCount 4 gives tmpt=4 and
			// tmpc=1, so defence_mul becomes defence_mul × 3/4 + tmpa. The float factor comes
			// first, so the division is done in float.
			if (tmpt > 0)
			{
				defence_mul = defence_mul * (tmpt - tmpc) / tmpt + tmpa;
				defence_add = defence_add * (tmpt - tmpc) / tmpt + tmpd;
			}
			else
			{
				// With no weighted skills, the averages are simply added on.
				defence_mul = defence_mul + tmpa;
				defence_add = defence_add + tmpd;
			}
		}

		/// <summary>
		/// 主动技能
		/// </summary>
		public Soldier.Skill Active
		{
			get
			{
				// Returns null for an empty list or a negative main.
				if (skills.Count == 0 || main < 0)
				{
					return null;
				}
				return skills[main];
			}
		}

		/// <summary>
		/// 所有技能是否可用
		/// </summary>
		public bool AllReady
		{
			get
			{
				// Returns true for an empty list. Otherwise every skill must report IsReady.
				for (int i = skills.Count - 1; i >= 0; i--)
				{
					if (!skills[i].IsReady)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// 技能数
		/// </summary>
		public int Count
		{
			get
			{
				return skills.Count;
			}
		}

		/// <summary>
		/// There is no check beyond the list's own. An out-of-range index throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public Skill GetSkill(int index)
		{
			return skills[index];
		}
	}

	public partial class Skill
	{
		internal sealed partial class bf : System.IDisposable, System.Collections.IEnumerator, System.Collections.Generic.IEnumerator<object>
		{
			/// <summary>
			/// blk holds the resume point: 0 is the start, 1 is after the delay, 2, 3 and 4 are the
			/// flight loops, and -1 is done. Cast to uint, -1 is above 4, so a finished or disposed
			/// enumerator returns false at once.
			/// </summary>
			public bool MoveNext()
			{
				uint state = (uint)this.blk;
				this.blk = -1;
				if (state == 0u)
				{
					// A positive bkx yields one WaitForSeconds before launch. Otherwise the code
					// falls straight into launch.
					if (this.bkx > 0f)
					{
						bll = new WaitForSeconds(bkx);
						blk = 1;
						return true;
					}
					state = 1u;
				}

				if (state == 1u)
				{
					// The launch stops if the skill is no longer Playable.
					if (!this.blp.Playable())
					{
						return false;
					}
					bky = true;
					B = UnityEngine.Time.time;
					bkz = this.blp.mSoldier.swordBone.position;
					if (this.blp.mSkillData.lockType == 1)
					{
						LocalUtils.Utils.Assert(this.blp.mSkillData.scopeType == 7, "only fly box can be lock-free.");
						// With lockType 1 the flight follows the soldier's steer direction.
						// Otherwise it aims horizontally from the sword bone toward blb.
						bla = new Vector3(this.blp.mSoldier.steer.F.x, 0f, this.blp.mSoldier.steer.F.y);
					}
					else
					{
						this.bla = new Vector3(this.blb.x - this.bkz.x, 0f, this.blb.y - this.bkz.z).normalized;
					}
					// The first callback binds a box effect to a FlyBinder and faces it along bla.
					// The second callback returns true once bky is cleared, and for a box effect
					// also when the binder is gone or disabled.
					this.bld = SingletonBehaviour<FXManager>.instance.PlayFX(this.blp.mBodyMeshMatName, this.blp.mSoldier.swordBone.position, delegate (UnityEngine.GameObject A, List<UnityEngine.ParticleSystem> B)
					{
						if (this.blp.mSkillData.scopeType == 7)//box
						{
							this.blp.mFlyBinder = FlyBinder.Decorate(A);
							this.blp.mFlyBinder.SetOwner(this.blp.mSoldier);
							this.blp.mFlyBinder.IsEnabled = true;
							this.blp.mFlyBinder.skill = this.blp;
							this.blp.mFlyBinder.round = this.blc;
						}
						A.transform.rotation = Quaternion.LookRotation(this.bla);
					}, delegate
					{
						if (!this.bky)
						{
							return true;
						}
						if (this.blp.mSkillData.scopeType == 7)//box
						{
							return this.blp.mFlyBinder == null || !this.blp.mFlyBinder.enabled;
						}
						return false;
					}, null, false);

					// scopeType chooses the flight loop: 1 goes to 3, 2 and 6 go to 4, 7 goes to
					// 2. Any other value gives 5, which matches no loop and ends.
					switch (this.blp.mSkillData.scopeType)
					{
						case 1:
							state = 3u;
							break;
						case 2:
						case 6:
							state = 4u;
							break;
						case 7:
							state = 2u;
							break;
						default:
							state = 5u;
							break;
					}
				}
				else if (state > 4u)
				{
					return false;
				}

				if (state == 2u)
				{
					// Each of these while loops runs at most one pass per resume: it either breaks
					// or yields null. Every flight is capped at 2.5 seconds from B.
					while (this.bld != null && this.bky)
					{
						if (UnityEngine.Time.time - B > 2.5f)
						{
							break;
						}
						UnityEngine.Transform flyTransform = this.bld.transform;
						// A box flight only moves along bla. Hits are left to the FlyBinder.
						flyTransform.position += this.bla * this.C * UnityEngine.Time.deltaTime;
						this.bll = null;
						this.blk = 2;
						return true;
					}
				}
				else if (state == 3u)
				{
					while (this.bld != null && this.bky)
					{
						if (UnityEngine.Time.time - B > 2.5f)
						{
							break;
						}
						this.ble = this.bld.transform.position;
						this.blf = new Vector2(this.ble.x, this.ble.z);
						// Squared distances avoid a square root. Example: C=10 and deltaTime=0.02
						// give a step of 0.2 and E=0.04, so the flight arrives once it is within
						// 0.2 of blb.
						this.D = this.C * UnityEngine.Time.deltaTime;
						this.E = this.D * this.D;
						this.F = (this.blb - this.blf).sqrMagnitude;
						if (this.F < this.E)
						{//arrive
							// On arrival, DelaySkill runs only if blg is valid and is also within
							// one step of the landing point.
							if (Soldier.ValueValid(blg))
							{
								this.G = (this.blg.myPosition - this.blf).sqrMagnitude;
								if (this.G < this.E)
								{
									this.blp.DelaySkill(this.blp.mSkillData.scopeType, this.blg, 0f, true);
								}
							}
							break;
						}
						else
						{
							this.bld.transform.position = this.ble + this.bla * this.D;
							this.bll = null;
							this.blk = 3;
							return true;
						}
					}
				}
				else if (state == 4u)
				{
					while (this.bld != null && this.bky)
					{
						if (UnityEngine.Time.time - B > 2.5f)
						{
							break;
						}
						this.blh = this.bld.transform.position;
						this.bli = new Vector2(this.blh.x, this.blh.z);
						this.H = this.C * UnityEngine.Time.deltaTime;
						this.I = this.H * this.H;
						this.J = (this.blb - this.bli).sqrMagnitude;
						if (this.J < this.I)
						{//arrive
							// For scopeType 6 the area is resized to the effect's facing and an
							// effect is created at the landing point before DelaySkill runs with
							// no target.
							if (this.blp.mSkillData.scopeType == 6)
							{
								this.blj = this.bld.transform.rotation * UnityEngine.Vector3.forward;
								this.blp.resizeWorldPos(blb, new Vector2(blj.x, blj.z));
								this.blp.createFxAtWorldPos((Vector3)blb);
							}
							this.blp.DelaySkill(this.blp.mSkillData.scopeType, null, 0f, true);
							break;
						}
						else
						{
							this.bld.transform.position = this.blh + this.bla * this.H;
							this.bll = null;
							this.blk = 4;
							return true;
						}
					}
				}
				// Every exit clears bky, which lets PlayFX's second callback report true.
				this.bky = false;
				blk = -1;
				return false;
			}

			[DebuggerHidden]
			public void Dispose()
			{
				this.blk = -1;
			}

			[DebuggerHidden]
			public void Reset()
			{
				throw new System.NotSupportedException();
			}
		}

		internal sealed class bg : IDisposable, IEnumerator, IEnumerator<object>
		{
			/// <summary>
			/// A is the amount bg passes to AddTrigger. blq is the resume point and blr is the
			/// yielded value.
			/// </summary>
			internal float A;

			internal int blq;

			internal object blr;

			internal float B;

			internal Soldier.Skill bls;

			public bg()
			{
			}

			/// <summary>
			/// Yields null once, then calls AddTrigger on bls on the next call, so the trigger
			/// lands one frame late.
			/// </summary>
			public bool MoveNext()
			{
				uint state = (uint)this.blq;
				this.blq = -1;
				switch (state)
				{
					case 0u:
						blr = null;
						blq = 1;
						return true;
					case 1u:
						bls.AddTrigger(A);
						blq = -1;
						break;
				}
				return false;
			}

			[DebuggerHidden]
			public void Dispose()
			{
				blq = -1;
			}

			[DebuggerHidden]
			public void Reset()
			{
				throw new System.NotSupportedException();
			}

			object IEnumerator<object>.Current
			{
				[DebuggerHidden]
				get
				{
					return blr;
				}
			}

			object IEnumerator.Current
			{
				[DebuggerHidden]
				get
				{
					return blr;
				}
			}
		}

		/// <summary>
		/// 主动技能的协程
		/// </summary>
		internal sealed class bh : IDisposable, IEnumerator, IEnumerator<object>
		{
			/// <summary>
			/// blt keeps the animation culling type so it can be restored at the end.
			/// </summary>
			internal UnityEngine.AnimationCullingType blt;

			/// <summary>
			/// blu is the soldier's active skill when the cast starts. Comparing it with bms tells
			/// whether this cast is the main skill.
			/// </summary>
			internal Soldier.Skill blu;

			/// <summary>
			/// blv holds the arguments: [0] a Soldier, [1] an int hit-frame count, [2] an int index
			/// into meleeTestFrameArray.
			/// </summary>
			internal object[] blv;

			internal Soldier blw;

			/// <summary>
			/// blx is the locked target, or null.
			/// </summary>
			internal Soldier blx;

			internal Vector2 bly;

			/// <summary>
			/// blz is prepareSec. bma is HasDamage, which decides whether slow time and the closeup
			/// are started and later undone.
			/// </summary>
			internal float blz;

			internal bool bma;

			/// <summary>
			/// bmb records whether timeScale was already below 1 before SlowOne. bmc is
			/// SlowTimer.Scale at that point.
			/// </summary>
			internal bool bmb;

			internal float bmc;

			/// <summary>
			/// bmd marks an aborted prepare. bme accumulates prepare time.
			/// </summary>
			internal bool bmd;

			internal float bme;

			/// <summary>
			/// D is the current realtime and E is the previous frame's. F is 80% of blz, where the
			/// scale-up ends.
			/// </summary>
			internal float D;

			internal float E;

			internal float F;

			internal bool bmf;

			/// <summary>
			/// G is one frame's prepare time. bmf is set in prologue mode.
			/// </summary>
			internal float G;

			internal List<Soldier> bmg;

			internal List<Soldier>.Enumerator bmh;

			internal Soldier bmi;

			/// <summary>
			/// bmj is the flyInfo length and bmk steps through it two at a time.
			/// </summary>
			internal int bmj;

			internal int bmk;

			internal int bml;

			internal int bmm;

			internal object[] bmn;

			/// <summary>
			/// bmo holds the resume point and bmp is the yielded value.
			/// </summary>
			internal int bmo;

			internal object bmp;

			internal object[] bmq;

			internal int bmr;

			/// <summary>
			/// bms is the skill being cast.
			/// </summary>
			internal Soldier.Skill bms;

			public bh()
			{
			}

			public bool MoveNext()
			{
				// States: 0 is the setup, 1 waits for the melee frame, 2 is the prepare loop, 5 is
				// after prepare, 3 waits for teleport, 6 launches, 4 waits for parts, and 7 goes
				// to cleanup only. Only 1 to 4 are ever stored for resuming.
				uint state = (uint)this.bmo;
				this.bmo = -1;
				switch (state)
				{
					case 0u:
						this.bms.mSoldier.stepElapData = 0f;
						this.blt = bms.mSoldier.animation.cullingType;
						this.blu = this.bms.mSoldier.skillManager.Active;

						// mDelaySkillFramesCount counts the outstanding parts of the cast: it starts at 2, each
						// finished part takes one off, and state 4 waits while it is above 1.
						bms.mDelaySkillFramesCount = 2;
						if (this.bms.mSoldier.Controlled)
						{
							this.bms.mReadyDeactive = true;
							// State 7 matches no block below, so a controlled soldier goes
							// straight to cleanup.
							state = 7u;
						}
						else
						{
							this.bms.mReadyDeactive = false;
							// mTriggerTimePercent is kept in PVP and reset to 0 in every other
							// mode.
							if (SingletonBehaviour<LevelBehaviour>.instance.CurrentMode != LevelBehaviour.Mode.PVP)
							{
								this.bms.mTriggerTimePercent = 0f;
							}
							state = 1u;
						}
						break;
					case 1u:
					case 3u:
					case 4u:
						break;
					case 2u:
						D = UnityEngine.Time.realtimeSinceStartup;
						break;
					default:
						return false;
				}

				if (state == 1u)
				{
					// Yields each frame while another melee frame is in progress, then claims it.
					// Cleanup clears it again.
					if (this.bms.mSoldier.isOutMeleeFrame)
					{
						this.bmp = null;
						this.bmo = 1;
						return true;
					}
					// AlwaysAnimate keeps the soldier animating when it is off-screen. blt is
					// restored at the end.
					this.bms.mSoldier.animation.cullingType = UnityEngine.AnimationCullingType.AlwaysAnimate;
					this.bms.mSoldier.isOutMeleeFrame = true;
					this.bms.mSoldier.floatingTimer = UnityEngine.Time.time;
					this.bms.mCooldownTime = UnityEngine.Time.time;
					if (this.blv.Length > 0)
					{
						this.blw = (Soldier)this.blv[0];
						// blv[1] and blv[2] are read only while hitActionFramesCount is still
						// negative.
						if (this.bms.hitActionFramesCount < 0)
						{
							if (this.blv.Length > 1)
							{
								this.bms.hitActionFramesCount = (int)this.blv[1];
							}
							if (this.blv.Length > 2)
							{
								this.bms.mSkillAutoTriggerTest = this.bms.mSoldier.meleeTestFrameArray[(int)this.blv[2]];
							}
						}
					}
					else
					{
						this.blw = null;
					}

					if (this.bms.mSkillData.TargetEnemy)
					{
						if (this.bms.mSkillData.lockType == 5 || this.bms.mSkillData.lockType == 8)
						{//没有敌人也要转向
							this.bms.mTargetPos = this.bms.CollectAreas(this.bms.mSkillData.lockType);
							this.blx = null;
						}
						else
						{
							this.blx = this.bms.SearchLockTarget2(this.blw);
							if (this.blx != null)
							{
								this.bms.mTargetPos = this.blx.myPosition;
							}
							else
							{
								// float.MaxValue marks "no target position". It is checked before
								// turning the soldier and before creating the hit effect.
								this.bms.mTargetPos = new Vector2(float.MaxValue, float.MaxValue);
							}
						}
						if (this.bms.mTargetPos.x != float.MaxValue)
						{
							this.bly = this.bms.mTargetPos - this.bms.mSoldier.myPosition;
							this.bms.mSoldier.transform.rotation = Quaternion.LookRotation(new Vector3(this.bly.x, 0f, this.bly.y));
						}
					}
					else
					{
						this.bms.mTargetPos = Vector2.zero;
						this.blx = null;
					}

					this.blz = this.bms.mSkillData.prepareSec;

					// Only the main skill runs the prepare presentation. Any other skill goes
					// straight to state 5.
					if (blu == this.bms)
					{
						SingletonBehaviour<LevelBehaviour>.instance.B(this.bms.mSoldier);
						this.bma = this.bms.HasDamage;
						this.bms.mVisible = true;
						this.bms.mScopeHint?.Show(this.blx, this.bms.mTargetPos);
						SingletonBehaviour<LevelBehaviour>.instance.MyHighlight.A(this.bms.mSoldier, LevelBehaviour.Highlight.Type.A);

						if (this.bma)
						{
							//准备开招
							this.bmb = UnityEngine.Time.timeScale < 1f;
							SingletonBehaviour<LevelBehaviour>.instance.SlowTimer.SlowOne();
							MsgCenterT<int>.instance.Broadcast(132, this.bms);
							SingletonBehaviour<BattleCamera>.instance.StartCloseup(this.bms.mSoldier, this.blz);
							this.bmc = SingletonBehaviour<LevelBehaviour>.instance.SlowTimer.Scale;
							this.bms.playLaunchEffects(this.bmc, this.bmb);

							// Animation speed is 1/bmc; for example, a scale of 0.25 plays at
							// speed 4. Once mVisible is false, the callback sets the speed back to
							// 1 and returns false.
							this.bms.mSoldier.A(this.bms.hitBodyFramesCount, delegate (UnityEngine.AnimationState A)
							{
								A.speed = 1f / this.bmc;
							}, (UnityEngine.AnimationState A) =>
							{
								if (this.bms.mVisible)
								{
									return true;
								}
								A.speed = 1f;//Match the global time scale!!!
								return false;
							}, null, false, 1f);
						}
						else
						{
							this.bms.playLaunchEffects(1f, false);
							this.bms.mSoldier.A(this.bms.hitBodyFramesCount, null, (UnityEngine.AnimationState A) => this.bms.mVisible, null, false, 1f);
						}

						this.bmd = false;
						this.bme = 0f;

						// E equals D, so the first prepare frame adds no time.
						D = UnityEngine.Time.realtimeSinceStartup;
						this.E = D;
						// Example: with prepareSec 1.0, camp B eases from scale 1 to 1.2 until 0.8
						// seconds, then goes back linearly to 1 by 1.0 seconds.
						this.F = 0.8f * this.blz;

						this.bmf = SingletonBehaviour<LevelBehaviour>.instance.CurrentMode == LevelBehaviour.Mode.PVE_PROLOGUE;
						state = 2u;
					}
					else
					{
						state = 5u;
					}
				}

				if (state == 2u)
				{
					// An invalid soldier, or one that becomes controlled or whose target stops
					// being a valid body, aborts the prepare.
					if (!Soldier.ValueValid(this.bms.mSoldier))
					{
						this.bms.mSoldier.B(6, new object[0]);
						this.bmd = true;
					}
					else if (this.bms.mSoldier.Controlled ||
						(this.blx != null && !this.bms.mSoldier.ValidBody(this.blx)))
					{
						this.bms.mReadyDeactive = true;
						this.bmd = true;
					}
					else
					{
						// G is measured in real time. Camp B multiplies it by timeScale, so its
						// prepare follows game time.
						this.G = D - E;
						if (this.bms.mSoldier.myCamp == Soldier.CampType.B)
						{
							G = G * UnityEngine.Time.timeScale;
						}
						bme += G;
						// While still preparing, the loop yields. Resuming at 2 refreshes D first.
						if (this.bme < this.blz)
						{
							E = D;
							if (bms.mSoldier.myCamp == Soldier.CampType.B)
							{//放大 B方
								if (this.bme < F)
								{
									this.bms.mSoldier.transform.localScale = this.bms.mSoldier.initialScale * LocalUtils.Animations.MyTween.Tween(LocalUtils.Animations.MyTween.TweenType.EaseOutCubic, 1f, 1.2f, this.bme / F);
								}
								else
								{
									this.bms.mSoldier.transform.localScale = this.bms.mSoldier.initialScale * LocalUtils.Animations.MyTween.Tween(LocalUtils.Animations.MyTween.TweenType.Linear, 1.2f, 1f, (this.bme - F) / (this.blz - F));
								}
							}

							if (this.bmf)
							{
								// The prologue event runs once, because InterruptTutored is set
								// inside it. It fires after 0.3 seconds of the named boss's
								// prepare and adds 300 trigger to the first soldier with the other
								// given name found in LevelBehaviour.B's list for the caster's
								// camp.
								if (!SingletonBehaviour<LevelBehaviour>.instance.InterruptTutored)
								{
									if (this.bms.mSoldier.myIsMainBossRole)
									{
										if (this.bms.mSoldier.name == "wujiang_zhangjiao" && this.bme > 0.3f)
										{
											SingletonBehaviour<LevelBehaviour>.instance.TutorialInterrupt = true;
											SingletonBehaviour<LevelBehaviour>.instance.InterruptTutored = true;
											this.bmg = SingletonBehaviour<LevelBehaviour>.instance.B(this.bms.mSoldier.myCamp);
											this.bmh = this.bmg.GetEnumerator();
											// The try/finally disposes the list enumerator just as
											// foreach would.
											try
											{
												while (this.bmh.MoveNext())
												{
													this.bmi = this.bmh.Current;
													if (this.bmi.name == "wujiang_sunshangxiang")
													{
														this.bmi.skillManager.Active.AddTrigger(300f);
														break;
													}
												}
											}
											finally
											{
												this.bmh.Dispose();
											}
										}
									}
								}
							}
							this.bmp = null;
							this.bmo = 2;
							return true;
						}
					}

					// The presentation is torn down whichever way the prepare ended. Slow time and
					// the closeup are undone only if they were started.
					this.bms.mSoldier.transform.localScale = this.bms.mSoldier.initialScale;
					this.bms.mVisible = false;
					this.bms.mScopeHint?.Hide();
					if (this.bma)
					{
						SingletonBehaviour<LevelBehaviour>.instance.SlowTimer.StopOne();
						SingletonBehaviour<BattleCamera>.instance.A(this.bms.mSoldier);
					}
					SingletonBehaviour<LevelBehaviour>.instance.MyHighlight.A();
					// An aborted prepare skips the attack and goes to cleanup.
					state = this.bmd ? 7u : 5u;
				}

				if (state == 5u)
				{
					//prepareAnimKey动画结束，prepareSec计时结束
					this.bms.mFirstPlay = this.bms.mSkillData.breakableAfterPrepare;
					// If TryTeleport succeeds, state 3 yields each frame while
					// IsTeleportInvincible holds.
					state = this.bms.TryTeleport(this.blx) ? 3u : 6u;
				}

				if (state == 3u)
				{
					if (this.bms.IsTeleportInvincible())
					{
						this.bmp = null;
						this.bmo = 3;
						return true;
					}
					state = 6u;
				}

				if (state == 6u)
				{
					// A delayed part gets its own coroutine, which holds an mDelaySkillFramesCount count for as long
					// as it runs.
					if (this.bms.mBootTime > 0f)
					{
						this.bms.mSoldier.StartCoroutine(this.bms.B(this.bms.mBootTime));
					}
					// Melee (scopeType 4) links both weapon binders to this skill and plays the
					// hit animation at AtkSpeed. Each frame, the test turns the weapon colliders
					// on at FirstEnable, restarting the attack timer, and off at FirstDisable.
					if (this.bms.mSkillData.scopeType == 4)
					{
						if (this.bms.mSkillAutoTriggerTest == null)
						{
							this.bms.reportError("no weaponFrame Data find. check job.xlsx.");
						}
						this.bms.mSkillAutoTriggerTest.Clear();
						if (this.bms.mSoldier.leftWpnBinder != null)
						{
							this.bms.mSoldier.leftWpnBinder.skill = this.bms;
						}
						if (this.bms.mSoldier.rightWpnBinder != null)
						{
							this.bms.mSoldier.rightWpnBinder.skill = this.bms;
						}
						this.bms.mSoldier.A(this.bms.hitActionFramesCount, null, delegate (UnityEngine.AnimationState A)
						{
							if (!this.bms.Playable())
							{
								return false;
							}
							switch (this.bms.mSkillAutoTriggerTest.Test(A.time, true))
							{
								case LocalUtils.FrameTest.Type.FirstEnable:
									this.bms.mSoldier.OnOffWeapon(true);
									this.bms.mSoldier.RestartAtkTimeDelta(false);
									break;
								case LocalUtils.FrameTest.Type.FirstDisable:
									this.bms.mSoldier.OnOffWeapon(false);
									break;
							}
							return true;
						}, delegate
						{
							//disable all wpn collider
							this.bms.mSoldier.OnOffWeapon(false);

							if (this.bms.mSoldier.leftWpnBinder != null)
							{
								this.bms.mSoldier.leftWpnBinder.skill = null;
							}
							if (this.bms.mSoldier.rightWpnBinder != null)
							{
								this.bms.mSoldier.rightWpnBinder.skill = null;
							}
							// The melee animation's end callback turns all weapon colliders off,
							// unlinks the skill from the weapons, and releases this part's mDelaySkillFramesCount
							// count.
							this.bms.mDelaySkillFramesCount--;
						}, false, this.bms.mSoldier.AtkSpeed);//ATTACK!!!
					}
					else if (this.bms.hitActionFramesCount >= 0)
					{
						// Other animated skills check hits each frame with
						// trigggerSkActionHitDamage and call DelayFramesCount when the animation
						// ends.
						this.bms.mSoldier.A(this.bms.hitActionFramesCount, null, new Func<UnityEngine.AnimationState, bool>(this.bms.trigggerSkActionHitDamage), delegate
						{
							this.bms.DelayFramesCount();
						}, true, 1f);//ATTACK!!!
					}
					else
					{
						// With no attack animation, the animation's share of mDelaySkillFramesCount is released right
						// away.
						this.bms.mDelaySkillFramesCount--;
					}

					this.bms.playActionFxForMissileSprite();
					if (this.bms.mSkillData.IsFlySkill)
					{
						// With no flyInfo, one projectile uses flyStart and flySpeed. Otherwise
						// flyInfo is read as pairs. Example: [0.1,5,0.3,8] launches two
						// projectiles, with NextStage called before each one.
						if (this.bms.mSkillData.flyInfo.Count == 0)
						{
							this.bms.mSoldier.RestartAtkTimeDelta(false);
							UnityEngine.Coroutine flyToTarget = this.bms.mSoldier.StartCoroutine(this.bms.A(this.blx, this.bms.mTargetPos, this.bms.mSkillData.flyStart, this.bms.mSkillData.flySpeed, this.bms.mSoldier.deathSeq));
						}
						else
						{
							this.bmj = this.bms.mSkillData.flyInfo.Count;
							this.bms.mStage = 0;
							this.bmk = 0;
							while (this.bmk < this.bmj)
							{
								this.bms.mSoldier.RestartAtkTimeDelta(false);
								this.bms.NextStage();
								UnityEngine.Coroutine flyToTarget = this.bms.mSoldier.StartCoroutine(this.bms.A(this.blx, this.bms.mTargetPos, this.bms.mSkillData.flyInfo[this.bmk], this.bms.mSkillData.flyInfo[this.bmk + 1], this.bms.mSoldier.deathSeq));
								this.bmk += 2;
							}
						}
					}
					else
					{
						if (this.bms.mSkillData.scopeType == 3)
						{
							// A world fly binder moves the skill collider to the target position
							// before testing starts.
							if (this.bms.mIsWorldFlyBinder)
							{
								this.bms.mSkillCollider.transform.position = new Vector3(this.bms.mTargetPos.x, 0f, this.bms.mTargetPos.y);
								this.bms.createFxAtWorldPos((Vector3)this.bms.mTargetPos);
							}
							this.bms.mStage = 0;
							this.bms.mSkillCollider.StartTest();
						}
						else if (this.bms.mSkillData.WillDirectHitEnemy)
						{
							// scopeType 5 sizes the area from the soldier's facing. scopeType 6
							// sizes it at the target position, using the direction
							// LevelBehaviour.eaj returns for the camp.
							if (this.bms.mSkillData.scopeType == 5)
							{
								var rotation = this.bms.mSoldier.transform.rotation;
								this.bms.resizeWorldPos(this.bms.mSoldier.myPosition, LocalUtils.Utils.ToVec2(rotation * UnityEngine.Vector3.forward));
							}
							else if (this.bms.mSkillData.scopeType == 6)
							{
								this.bms.resizeWorldPos(this.bms.mTargetPos, SingletonBehaviour<LevelBehaviour>.instance.eaj(this.bms.mSoldier.myCamp));
							}
							this.bms.mSoldier.RestartAtkTimeDelta(false);
							this.bms.DelaySkill(this.bms.mSkillData.scopeType, this.blx, this.bms.mSkillData.hitTime, false);
							if (this.bms.mTargetPos.x < float.MaxValue)
							{
								this.bms.createFxAtWorldPos((Vector3)this.bms.mTargetPos);
							}
						}
						// A friendly single-stage skill applies its buff hit after hitTime.
						if (this.bms.mSkillData.TargetFriend)
						{
							if (!this.bms.mSkillData.IsMultiStage)
							{
								this.bms.StartWaitFrames(this.bms.mSkillData.hitTime, new System.Action(this.bms.hitSkActionBuffHit), false);
							}
						}
					}
					state = 4u;
				}

				if (state == 4u)
				{
					// While the soldier is valid and not controlled, this yields each frame until
					// at most one part remains. A non-main skill reads entries through the
					// soldier's A, and an entry equal to the main skill's delaySkillOperation
					// interrupts this cast.
					if (Soldier.ValueValid(this.bms.mSoldier))
					{
						if (this.bms.mSoldier.Controlled)
						{
							this.bms.mReadyDeactive = true;
						}
						else if (this.bms.mDelaySkillFramesCount > 1)
						{
							bool interrupted = false;
							if (blu != this.bms)
							{
								while (this.bms.mSoldier.A(this.bml, out this.bmm, out this.bmn))
								{
									if (this.bmm == this.blu.delaySkillOperation)
									{
										this.bms.mReadyDeactive = true;
										interrupted = true;
										break;
									}
								}
							}
							if (!interrupted)
							{
								this.bmp = null;
								this.bmo = 4;
								return true;
							}
						}
					}
				}

				if (blu == this.bms)
				{
					SingletonBehaviour<LevelBehaviour>.instance.C(bms.mSoldier);
					// Only the main skill shows the interrupted HUD text and calls dub.A when
					// mReadyDeactive is set.
					if (this.bms.mReadyDeactive)
					{
						GlobalDelegate.showFightHUDText.Invoke(this.bms.Owner.gameObject, this.bms.Owner.myCamp, SingletonBehaviour<LevelBehaviour>.instance.eai(this.bms.Owner.myCamp), FightHUDInfoType.Interupted, 0);
						bms.mSoldier.dub.A();
					}
				}
				// Cleanup restores the culling type, halts a non-independent collider and resets
				// the per-cast flags, including setting mDelaySkillFramesCount to 0.
				this.bms.mSoldier.animation.cullingType = this.blt;
				if (this.bms.mSkillCollider != null)
				{
					if (!this.bms.mSkillCollider.IsIndependent)
					{
						this.bms.mSkillCollider.Halt();
					}
				}
				this.bms.mForbidPlayAgain = false;
				this.bms.mTriggerTimePercent = 0f;
				this.bms.mDelaySkillFramesCount = 0;
				this.bms.mSoldier.isOutMeleeFrame = false;
				this.bms.mFirstPlay = true;
				// In skill-show mode, the end of the cast is broadcast with id 128.
				if (SingletonBehaviour<LevelBehaviour>.instance.CurrentMode == LevelBehaviour.Mode.PVE_SHOWSKILL)
				{
					MsgCenterT<int>.instance.Broadcast(128, null);
				}
				bmo = -1;
				return false;
			}

			[DebuggerHidden]
			public void Dispose()
			{
				this.bmo = -1;
			}

			[DebuggerHidden]
			public void Reset()
			{
				throw new System.NotSupportedException();
			}

			object IEnumerator<object>.Current
			{
				[DebuggerHidden]
				get
				{
					return this.bmp;
				}
			}

			object IEnumerator.Current
			{
				[DebuggerHidden]
				get
				{
					return this.bmp;
				}
			}
		}

		/// <summary>
		/// 子技能的协程
		/// </summary>
		internal sealed class bi : IDisposable, IEnumerator, IEnumerator<object>
		{
			/// <summary>
			/// A is the wait length in seconds. bmt is the resume point, bmu is the yielded value,
			/// and bmv is the skill whose count is held.
			/// </summary>
			internal float A;

			internal int bmt;

			internal object bmu;

			internal float B;

			internal Soldier.Skill bmv;

			public bi()
			{
			}

			/// <summary>
			/// Raises mDelaySkillFramesCount, yields WaitForSeconds(A), and lowers the count when
			/// MoveNext is called again after the wait. This keeps bh's state 4 waiting in the
			/// meantime.
			/// </summary>
			public bool MoveNext()
			{
				uint state = (uint)this.bmt;
				this.bmt = -1;
				switch (state)
				{
					case 0u:
						this.bmv.mDelaySkillFramesCount++;
						this.bmu = new WaitForSeconds(this.A);
						this.bmt = 1;
						return true;
					case 1u:
						this.bmv.mDelaySkillFramesCount--;
						this.bmt = -1;
						break;
				}
				return false;
			}

			[DebuggerHidden]
			public void Dispose()
			{
				this.bmt = -1;
			}

			[DebuggerHidden]
			public void Reset()
			{
				throw new System.NotSupportedException();
			}

			object IEnumerator<object>.Current
			{
				[DebuggerHidden]
				get
				{
					return this.bmu;
				}
			}

			object IEnumerator.Current
			{
				[DebuggerHidden]
				get
				{
					return this.bmu;
				}
			}
		}

		/// <summary>
		/// Each of these callbacks calls GiveDamage with cxv: A() on every soldier in
		/// LevelBehaviour.B's list for cxv's camp, B() on cxu, and C() on each mBoxScopeTargets
		/// entry through A(Soldier). The last two skip invalid soldiers.
		/// </summary>
		internal sealed class hi
		{
			internal Soldier cxu;

			internal Soldier.Skill cxv;

			public hi()
			{
			}

			internal void A()
			{
				List<Soldier> soldiers = SingletonBehaviour<LevelBehaviour>.instance.B(this.cxv.mSoldier.myCamp);
				for (int i = 0; i < soldiers.Count; i++)
				{
					soldiers[i].GiveDamage(this.cxv);
				}
			}

			internal void B()
			{
				if (Soldier.ValueValid(this.cxu))
				{
					this.cxu.GiveDamage(this.cxv);
				}
			}

			internal void C()
			{
				this.cxv.mBoxScopeTargets.ForEach(new Action<Soldier>(this.A));
			}

			internal void A(Soldier A)
			{
				if (Soldier.ValueValid(A))
				{
					A.GiveDamage(this.cxv);
				}
			}
		}

		/// <summary>
		/// 提升最低hp %比的目标优先级
		/// </summary>
		internal sealed class hj
		{
			/// <summary>
			/// When cxw is set, only isRange soldiers are considered. When B is set, life is
			/// compared as a fraction of initial life.
			/// </summary>
			internal bool cxw;

			internal bool B;

			/// <summary>
			/// cxx starts at the float default 0 unless it is set first, and only values below it
			/// replace cxy. Example with B set: lives 50/100 and 30/200 give 0.5 and 0.15, so the
			/// second soldier wins.
			/// </summary>
			internal float cxx;

			internal Soldier cxy;

			public hj()
			{
			}

			internal void A(Soldier A)
			{
				if (this.cxw && !A.isRange)
				{
					return;
				}
				float num = this.B ? (A.fightData.life / (float)A.initialFightData.life) : A.fightData.life;
				if (num < this.cxx)
				{
					this.cxy = A;
					this.cxx = num;
				}
			}
		}

		internal sealed class hk
		{
			/// <summary>
			/// Counts the soldiers passed to A whose isRange is false.
			/// </summary>
			internal int cxz;

			public hk()
			{
			}

			internal void A(Soldier A)
			{
				if (!A.isRange)
				{
					cxz++;
				}
			}
		}

		/// <summary>
		/// 播放特效
		/// </summary>
		internal sealed class hl
		{
			/// <summary>
			/// A(GameObject, list) stores the particle list, then sets each system's playbackSpeed
			/// to cyb and its material's _LocalIntensity to B. A() sets the speeds back to 1 and
			/// needs the list stored first.
			/// </summary>
			internal List<UnityEngine.ParticleSystem> cya;

			internal float cyb;

			internal float B;

			public hl()
			{
			}

			internal void A(UnityEngine.GameObject A, List<UnityEngine.ParticleSystem> B)
			{
				this.cya = B;
				for (int i = this.cya.Count - 1; i >= 0; i--)
				{
					this.cya[i].playbackSpeed = this.cyb;
					this.cya[i].renderer.material.SetFloat("_LocalIntensity", this.B);
				}
			}

			internal void A()
			{
				for (int i = this.cya.Count - 1; i >= 0; i--)
				{
					this.cya[i].playbackSpeed = 1f;
				}
			}
		}
	}

	/// <summary>
	/// Show loads the effect only when none is held, resets its position, relates it to the owner's
	/// transform and activates it. Hide unparents and deactivates it but keeps it for reuse.
	/// Release frees it, so the next Show loads it again.
	/// </summary>
	private class BossInfo
	{
		private UnityEngine.GameObject effect;
		private bool shown;
		private Soldier owner;

		public BossInfo(Soldier A)
		{
			owner = A;
		}

		public void Show()
		{
			shown = true;
			if (effect == null)
			{
				effect = LocalUtils.Utils.DirectLoad("art/fx_person_ui_boss");
			}
			effect.transform.position = Vector3.zero;
			LocalUtils.Utils.MakeRelation(effect.transform, owner.transform);
			LocalUtils.Utils.SetActive(effect, true);
		}

		public void Release()
		{
			shown = false;
			LocalUtils.Utils.FreeAndNull(ref effect);
		}

		public void Hide()
		{
			if (effect != null)
			{
				effect.transform.parent = null;
				LocalUtils.Utils.SetActive(effect, false);
			}
			shown = false;
		}

		public bool IsShown
		{
			get
			{
				return shown;
			}
		}
	}

	private sealed partial class DubManager
	{
		/// <summary>
		/// Eight AudioClip and float pairs plus one AudioSource. The code here gives them no
		/// behaviour.
		/// </summary>
		private AudioClip clip1;
		private float clip1Value;
		private AudioClip clip2;
		private float clip2Value;
		private AudioClip clip3;
		private float clip3Value;
		private AudioClip clip4;
		private float clip4Value;
		private AudioClip clip5;
		private float clip5Value;
		private AudioClip clip6;
		private float clip6Value;
		private AudioClip clip7;
		private float clip7Value;
		private AudioClip clip8;
		private float clip8Value;
		private AudioSource audioSource;
	}
}
