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
	/// 近战一击：播第 step 段攻击动作，在 aca 记的帧窗口里开关武器；动作放完回到待攻击状态。
	/// </summary>
	private void A(Soldier target, int step)
	{
		FrameTest frames = meleeTestFrameArray[GetFrameTestIndex(step)];
		frames.Clear();
		Vector2 dir = target.myPosition - myPosition;
		transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.y));
		dub.A(step);
		base.A(step, null, delegate (AnimationState state)
		{
			switch (frames.Test(state.time, true))
			{
				case FrameTest.Type.FirstEnable:
					A(true);
					B(false);
					break;
				case FrameTest.Type.FirstDisable:
					A(false);
					break;
			}
			return true;
		}, delegate
		{
			A(false);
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
		bool launched = false;
		Vector3 aim = target.transform.position + Vector3.up * target.height;
		Vector2 dir = target.myPosition - myPosition;
		transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.y));
		dub.A(step);
		base.A(step, null, delegate (AnimationState state)
		{
			if (!launched && state.time >= startF)
			{
				launched = true;
				B(false);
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

	private static void A(AudioSource source, string clipName, float time)
	{
		setFx(source, clipName, time);
	}

	private void eat(int id)
	{
		PlaySoundSingle(id);
	}

	private IEnumerator eaw(bool state)
	{
		return WaitToAttack(state);
	}

	private void P()
	{
		BeginTint();
	}

	public void SetDirty(bool restoreSkill) { RestartAtkTimeDelta(restoreSkill); }

	// Skill 用到的
	private bool InMyTurn { get { return !SingletonBehaviour<LevelBehaviour>.instance.IsLocalBattle(myCamp); } }
	private void onError(string message) { ShowDebugInfo(message); }
	private bool AmIOnFront { get { return !isRange; } }
	private bool isMoving { get { return Check(RoutineId_Soldier.F) == State.A; } }
	private Skill mSkillDbg_triggerBreakSkill1 { get { return skillManager.Active; } }
	private Vector2 offset { get { return Vector2.zero; } }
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
		Transform point = string.IsNullOrEmpty(locator) ? null : Utils.Find(transform, locator);
		return point != null ? point : transform;
	}

	private float HandleHeightByAutoCalcPassive(Vector2 targetPos)
	{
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
		SingletonBehaviour<FXManager>.instance.A(dzo(Ani_Soldier.D), bodyBone, null, null);
	}

	private void PlayDebuffSkillFyi(Soldier target)
	{
		SingletonBehaviour<FXManager>.instance.A(target.dzo(Ani_Soldier.D), target.bodyBone, null, null);
	}

	// LevelBehaviour 用到的
	public void SetCampType_BOSS()
	{
		myIsMainBossRole = true;
		BossEnter();
	}

	private void SetIsMainBossRoleState()
	{
		SetCampType_BOSS();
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

	public void ToPos(bool isStart)
	{
		ChangeTintColorLightState(isStart);
	}

	// 战斗界面用的
	public bool IsHero { get { return skillManager.Active != null; } }
	public bool needDeBuff { get { return skillManager.Active != null && skillManager.Active.IsAimSelected; } }
	public WujiangType wujiangType { get { return (WujiangType)ActorType; } }
	public ESoldierType soldierType { get { return (ESoldierType)ActorType; } }
	private int ActorType { get { return Utils.TryParse(ResTableContainer.Get("actor").Get(name, ResTableContainer.actorType), 0); } }

	public void CurrentSkill()
	{
		if (skillManager.Active != null)
		{
			skillManager.Active.Trigger();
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
			if (mMax && !s.isRange)
			{
				return;
			}
			float v = mLeft ? ((float)s.fightData.life / (float)s.initialFightData.life) : (float)s.fightData.life;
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
			if (!s.isRange)
			{
				mCount++;
			}
		}
	}

	private sealed partial class SkillManager
	{
		public void Create(List<SkillData> skillDatas, int mainSkillIndex) { Setup(skillDatas, mainSkillIndex); }
		public void Reset() { Clear(); }
		public bool mainSoldier { get { return Active != null; } }
		public Skill ebu(int index) { return GetSkill(index); }
		public int ebv() { return TriggerRound(); }
		public int ebs() { return TriggerPound(); }
		public void A(int damage) { TutoredUpdate(damage); }
		public void A() { UpdatePassivePerformanceUntouched(); }
		public void C() { OnTutorialStart(); }
		public void ModifyCd(float value) { ChangeHighlightIntensity(value); }
	}

	public partial class Skill
	{
		public int WatchConditionCount { get { return (int)TriggerValue; } }
		public bool IsReady { get { return !Playable(); } }
		internal void A(float value) { AddTrigger(value); }
		private bool A(Soldier v) { return InScreen(v); }
		public void Trigger() { ForbidePlayAgain(); }
		public void onDestroy() { Release(); }
		public void ChangeHighlightIntensity(float scale) { AddTrigger(scale); }
		public void OnTutorialStart() { ResetTrigger(); }
		public void TutoredUpdate(int damage) { AddTriggerByDamage(damage); }
		public void UpdatePassiveAffectorUntouched() { UpdateTriggerByTime(); }
		public void GetPassivePerformance(out float phyDam, out float skillDam, out float divisor) { CalcAvgDamage(out phyDam, out skillDam, out divisor); }
		public void RegisterAttackEffect() { playActionFxForMissileSprite(); }
		public void PlayAttackSound() { PlayHitCameraShake(); }
		private void sendBuffFyi(Soldier target) { mSoldier.PlayFlyBuffSkillFyi(target); }
		private void addHpLifeWhenTargetIsAlly(Soldier target) { ShowImpactFx(target); }

		private void set_move_rotation(PointParabola p, float t)
		{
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
		/// 延时 delay 秒，期间技能多占一个 agb 计数。
		/// </summary>
		internal IEnumerator B(float delay)
		{
			bi wait = new bi();
			wait.bmv = this;
			wait.A = delay;
			return wait;
		}

		/// <summary>
		/// 按 scopeType 在 hitTime 后结算：1 单体，2 全体敌人，5/6 框内目标。
		/// </summary>
		internal void A(int scopeType, Soldier target, float hitTime, bool bScaleFlight)
		{
			DelaySkill(scopeType, target, hitTime, bScaleFlight);
		}

		private void OnDelayedHit(Soldier sender)
		{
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
