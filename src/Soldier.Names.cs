using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LocalUtils;

/// <summary>
/// The short and older names that the other Soldier parts use for members declared under clear names.
/// </summary>
public sealed partial class Soldier : AnimationBehaviour
{
	// 攻速系数（buff 6/24 改它）
	private float aci = 1f;
	private float ack;
	// 模型的网格部件："_all" 或 "_head" + "_body"
	private Transform adk;
	private Transform adl;
	private Transform adm;

	// DieSelf, routine D, calls C() first: the soldier's routines and skills stop as in ClearData, but not D itself,
	// whose death goes on to Disappear (113).
	private void C()
	{
		for (int i = 4; i <= 8; i++)
			if (i != RoutineId_Soldier.D) base.D(i, -1);
		for (int j = 0; j < skillManager.Count; j++) base.D(skillManager.GetSkill(j).UseCount, -1);
	}

	// 其它写法里的名字
	private float m_Height { get { return character.height; } }
	private float m_Speed { get { return WALK_SPEED; } set { WALK_SPEED = value; } }
	private float mMoveVelocity { get { return WALK_SPEED; } set { WALK_SPEED = value; } }
	private bool ValidEnemy(Soldier target) { return ValueValid(target) && CheckCampDiff(target); }
	public void StopAiControl() { StopState(RoutineId_Soldier.D); }
	private void StopAttackEffect() { OnOffWeapon(false); }
	private void RecoverAttackEffect() { }
	private bool isRendering { get { return IsAlive && SingletonBehaviour<LevelBehaviour>.instance.IsStarted; } }

	// SoldierSteer、FlyBinder、HitListener 用的名字
	public CampType camp { get { return Camp; } }
	public int key { get { return warriorSerialNumber; } }
	public int round { get { return deathSeq; } }

	// LevelBehaviour 与界面用的名字
	public bool RawPlantStatus { get; set; }
	public FightMode MyFightMode { get { return Mode; } set { Mode = value; } }
	public void Halt() { ClearData(); }
	public void Die() { EasyCoroutine(RoutineId_Soldier.D); }
	public bool isPlaying { get { return ValueValid(this) && SingletonBehaviour<LevelBehaviour>.instance.IsStarted; } }

	// 战斗界面用的名字
	public int Type { get { return (int)Camp; } }
	public bool isBoss { get { return myIsMainBossRole; } }

	private partial class Buffs
	{
		/// <summary>
		/// 旧写法的 buff 名，对应 SkillData.BuffIds 的格子
		/// </summary>
		public enum State
		{
			HpShield = SkillData.BuffIds.hpShield,
			MagShield = SkillData.BuffIds.magShield,
			Die = SkillData.BuffIds.hide,
			TurnRight = SkillData.BuffIds.flee,
			TurnLeft = SkillData.BuffIds.flee,
			TurnForward = SkillData.BuffIds.pull,
			Freeze = SkillData.BuffIds.freeze,
			// the prologue's boss is given it for 10000 s and is the one unit whose Invincible begin is skipped
			Petrify = SkillData.BuffIds.invincible,
			Stun = SkillData.BuffIds.stun,
			Knockdown = SkillData.BuffIds.stun,
		}
	}

	private partial class BuffRec
	{
		public int m_Active;
	}

	private abstract partial class Buff
	{
		protected virtual void Clear()
		{
			Cancel();
		}
	}

	public partial class Skill
	{
		internal bool ahq;
		internal ref Vector2 m_TargetPos => ref mTargetPos;
		public Soldier owner { get { return mSoldier; } }
		public Soldier adder { get { return mSoldier; } }
		internal string name { get { return mSkillData.name; } }

		internal sealed partial class bf
		{
			internal int blk;

			internal object bll;

			internal float bkx;

			internal Soldier.Skill blp;

			internal bool bky;

			internal float B;

			internal Vector3 bkz;

			internal Vector3 bla;

			internal Vector2 blb;

			internal int blc;

			internal GameObject bld;

			internal float C;

			internal Vector3 ble;

			internal Vector2 blf;

			internal float D;

			internal float E;

			internal float F;

			internal Soldier blg;

			internal float G;

			internal Vector3 blh;

			internal Vector2 bli;

			internal float H;

			internal float I;

			internal float J;

			internal Vector3 blj;

			object IEnumerator<object>.Current
			{
				get
				{
					return bll;
				}
			}

			object IEnumerator.Current
			{
				get
				{
					return bll;
				}
			}
		}
	}
}
