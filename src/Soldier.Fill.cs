/*
 * Adds Soldier members that other parts of the partial class call. The melee and ranged steps
 * start an attack animation with a per-frame callback, which switches the weapon or launches a
 * projectile once, and an end callback, which returns attackState from A to B. Small helpers serve
 * skills, effects and the battle screen, and two searchers scan soldiers for the lowest life or
 * count melee ones. The Skill helpers only build and return enumerator objects; nothing runs until
 * a caller iterates them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LocalUtils;

/// <summary>
/// Soldier 里被调用却没有写出来的部分。
/// </summary>
public sealed partial class Soldier : AnimationBehaviour
{
	/// <summary>
	/// 近战一击：播第 step 段攻击动作，在 meleeTestFrameArray 记的帧窗口里开关武器；动作放完回到待攻击状态。
	/// </summary>
	private void A(Soldier target, int step)
	{
		// The frame tracker is picked per attack step and cleared so this swing tests its weapon
		// window afresh.
		FrameTest frames = meleeTestFrameArray[GetFrameTestIndex(step)];
		frames.Clear();
		Vector2 dir = target.myPosition - myPosition;
		// myPosition's y maps to world z, so the soldier turns on the ground plane only; a target
		// at offset (1, 0) makes it face +x.
		transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.y));
		dub.A(step);
		base.A(step, null, delegate (AnimationState state)
		{
			// The first enable also restarts the attack timer; the callback returns true on every
			// frame.
			switch (frames.Test(state.time, true))
			{
				case FrameTest.Type.FirstEnable:
					OnOffWeapon(true);
					RestartAtkTimeDelta(false);
					break;
				case FrameTest.Type.FirstDisable:
					OnOffWeapon(false);
					break;
			}
			return true;
		}, delegate
		{
			// The weapon is turned off when the action ends, even when the disable frame was not
			// reached.
			OnOffWeapon(false);
			// Only A moves on to B; any state set meanwhile by other code is kept.
			if (attackState == AttackState.A)
			{
				attackState = AttackState.B;
			}
		}, false, AtkSpeed);
	}

	/// <summary>
	/// 远程一击：播第 step 段动作，到 startF 时朝目标发出飞行物（速度 speed）。
	/// </summary>
	private void B(Soldier target, int step, float startF, float speed)
	{
		// The flag makes the per-frame callback launch exactly one projectile, though every later
		// frame is still past startF.
		bool launched = false;
		// The aim point is taken once at the start, at the target's height above its transform, so
		// a target moving afterwards does not change it.
		Vector3 aim = target.transform.position + Vector3.up * target.height;
		Vector2 dir = target.myPosition - myPosition;
		transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.y));
		dub.A(step);
		base.A(step, null, delegate (AnimationState state)
		{
			if (!launched && state.time >= startF)
			{
				launched = true;
				RestartAtkTimeDelta(false);
				StartCoroutine(FlyRoutine(aim, step, speed));
			}
			return true;
		}, delegate
		{
			if (attackState == AttackState.A)
			{
				attackState = AttackState.B;
			}
		}, false, AtkSpeed);
	}

	// Skill 用到的
	private bool InMyTurn { get { return !SingletonBehaviour<LevelBehaviour>.instance.IsLocalBattle(myCamp); } }
	/// <summary>
	/// Melee soldiers count as the front line.
	/// </summary>
	private bool AmIOnFront { get { return !isRange; } }
	private bool isMoving { get { return Check(RoutineId_Soldier.F) == State.A; } }
	private Skill mSkillDbg_triggerBreakSkill1 { get { return skillManager.Active; } }
	private Vector2 offset { get { return Vector2.zero; } }
	/// <summary>
	/// Soldiers hit by the active skill; hitTarget damages each of them.
	/// </summary>
	private List<Soldier> mTargeted = new List<Soldier>();

	private static void DispatchShake(AudioSource source, string clipName, float time = 0f)
	{
		setFx(source, clipName, time);
	}

	/// <summary>
	/// 模型上名为 locator 的结点；没有就用自己。
	/// </summary>
	private Transform HandleOwnerPoint(string locator)
	{
		// An empty or null locator, or a name not found, falls back to the soldier's own
		// transform.
		Transform point = string.IsNullOrEmpty(locator) ? null : Utils.Find(transform, locator);
		return point != null ? point : transform;
	}

	private float HandleHeightByAutoCalcPassive(Vector2 targetPos)
	{
		// The arc height is half the ground distance: a target 6 units away gives a height of 3.
		return (targetPos - myPosition).magnitude * 0.5f;
	}

	private void resetFlyCtrl()
	{
		nextForward = Vector2.zero;
	}

	private void SetLocator(Vector2 pos)
	{
		myPosition = pos;
	}

	private void hitTarget(bool clear)
	{
		// With clear false the list is kept, so the same targets take the next hit as well.
		for (int i = 0; i < mTargeted.Count; i++)
		{
			mTargeted[i].GiveDamage(skillManager.Active);
		}
		if (clear)
		{
			mTargeted.Clear();
		}
	}

	private void PlayFlyBuffSkillFyi(Soldier target)
	{
		// Plays the effect on this soldier's own body bone; the target argument is not used.
		SingletonBehaviour<FXManager>.instance.A(GetFxNameById(Ani_Soldier.D), bodyBone, null, null);
	}

	private void PlayDebuffSkillFyi(Soldier target)
	{
		// Same effect id, but taken from the target and played on the target's body bone.
		SingletonBehaviour<FXManager>.instance.A(target.GetFxNameById(Ani_Soldier.D), target.bodyBone, null, null);
	}

	// LevelBehaviour 用到的
	public void SetCampType_BOSS()
	{
		// The boss flag is set before BossEnter runs.
		myIsMainBossRole = true;
		BossEnter();
	}

	private void ReturnToIdleState()
	{
		// Starts the idle routine (4): a clone has no routine running yet, so StartIdle's message 4
		// would reach none.
		base.B(4, new object[0]);
	}

	/// <summary>
	/// 战斗结束：停下，胜者 isWinner 时播完整的庆祝。
	/// </summary>
	public void Celebrate(bool isWinner)
	{
		ClearData();
		eat(isWinner);
	}

	// 战斗界面用的
	public bool IsHero { get { return skillManager.Active != null; } }
	public bool needDeBuff { get { return skillManager.Active != null && skillManager.Active.IsAimSelected; } }
	public WujiangType wujiangType { get { return (WujiangType)ActorType; } }
	public ESoldierType soldierType { get { return (ESoldierType)ActorType; } }
	/// <summary>
	/// The type number comes from the "actor" table row named after this soldier, 0 when it does
	/// not parse; wujiangType and soldierType both cast the same number.
	/// </summary>
	private int ActorType { get { return Utils.TryParse(ResTableContainer.Get("actor").Get(name, ResTableContainer.actorType), 0); } }

	public void CurrentSkill()
	{
		if (skillManager.Active != null)
		{
			skillManager.Active.ForbidePlayAgain();
		}
	}

	private sealed class MinLifeSoldierSearcher
	{
		public bool mMax;
		public bool mLeft;
		public Soldier mSoldier;
		public float mVal;

		public void SetMinLifeContext(Soldier s)
		{
			// With mMax only ranged soldiers are considered; melee ones are skipped.
			if (mMax && !s.isRange)
			{
				return;
			}
			// With mLeft the life share is compared, e.g. 30 of 120 gives 0.25; otherwise the raw
			// life. The strict less-than keeps the first soldier on ties, and mVal must start
			// above any real value.
			float v = mLeft ? (s.fightData.life / (float)s.initialFightData.life) : s.fightData.life;
			if (v < mVal)
			{
				mSoldier = s;
				mVal = v;
			}
		}
	}

	private sealed class MaxOrMinValNSoldierSearcher
	{
		public int mCount;

		public void SetMaxOrMinValNSoldierCountAndSoldier(Soldier s)
		{
			// Counts melee soldiers only.
			if (!s.isRange)
			{
				mCount++;
			}
		}
	}

	private sealed partial class SkillManager
	{
		public bool mainSoldier { get { return Active != null; } }
	}

	public partial class Skill
	{
		/// <summary>
		/// TriggerValue is truncated to int.
		/// </summary>
		public int WatchConditionCount { get { return (int)TriggerValue; } }
		public bool IsReady { get { return !Playable(); } }
		public void RegisterAttackEffect() { playActionFxForMissileSprite(); }
		private void sendBuffFyi(Soldier target) { mSoldier.PlayFlyBuffSkillFyi(target); }

		private void set_move_rotation(PointParabola p, float t)
		{
			// The heading is taken from two samples 0.01 apart with height dropped; when start
			// equals end the difference is zero and the rotation is left as it was.
			Vector3 dir = p.Evaluate(t + 0.01f) - p.Evaluate(t);
			dir.y = 0f;
			if (dir.sqrMagnitude > 0f)
			{
				mSoldier.transform.rotation = Quaternion.LookRotation(dir);
			}
		}

		/// <summary>
		/// 技能协程，绑在 owner 的 routine 9+i 上。
		/// </summary>
		private IEnumerator Cast(int routineId, params object[] param)
		{
			// routineId is not stored; only this skill and the parameters are set.
			bh cast = new bh();
			cast.bms = this;
			cast.blv = param;
			return cast;
		}

		/// <summary>
		/// 飞行物：start 秒后从 owner 出发，以 speed 飞向 target / point。
		/// </summary>
		internal IEnumerator A(Soldier target, Vector2 point, float start, float speed, int round)
		{
			// Only records the arguments; no flight happens until the returned enumerator is run.
			bf fly = new bf();
			fly.blp = this;
			fly.blg = target;
			fly.blb = point;
			fly.bkx = start;
			fly.C = speed;
			fly.blc = round;
			return fly;
		}

		/// <summary>
		/// 延时 delay 秒，期间技能多占一个 mDelaySkillFramesCount 计数。
		/// </summary>
		internal IEnumerator B(float delay)
		{
			bi wait = new bi();
			wait.bmv = this;
			wait.A = delay;
			return wait;
		}

		private void OnDelayedHit(Soldier sender)
		{
			// Each handler builds a fresh object with this skill; only the start handler also
			// gives it the sender.
			hi hit = new hi();
			hit.cxv = this;
			hit.A();
		}

		private void OnDelayedStart(Soldier sender)
		{
			hi hit = new hi();
			hit.cxu = sender;
			hit.cxv = this;
			hit.B();
		}

		private void OnDelayedStop(Soldier sender)
		{
			hi hit = new hi();
			hit.cxv = this;
			hit.C();
		}
	}
}
