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

	// 方法的短名
	private float A(float atkValue, DamType type) { return DamageInfo(atkValue, type); }
	private void A(int atkValue, HitDamType damType) { ShowFightHUDInfoInBloodHPEngin(atkValue, damType); }
	private HitDamType A(Soldier attacker, Skill skill, out int damage) { return CalcSkillHit(attacker, skill, out damage); }
	private void A(int animId, Action onEnd) { PlayLoopAnimation(animId, onEnd); }
	private IEnumerator A(Vector2 direction, float distance, float duration, bool useController) { return GotoMoveSpeed(direction, distance, duration, useController); }
	private void A(Skill skill) { GiveDamage(skill); }
	private void A(bool sw) { OnOffWeapon(sw); }
	private bool A(int step) { return IsStepTypeDefault(step); }
	private Soldier A(Soldier target) { return RaycastHit(target); }
	private Soldier A(Vector2 toward, float distance) { return RaycastHit(toward, distance); }
	private Vector2 A(Vector2 nf, out bool isAvoidDir) { return FlushDirectionSafe(nf, out isAvoidDir); }
	private Vector2 K(Vector2 nf, bool isAvoidDir) { return FlushDirectionUnsafe(nf, isAvoidDir); }
	private void A(out Soldier front, out Soldier behind, out Soldier boost) { GetCampFrontAndBack(out front, out behind, out boost); }
	private bool A(out Soldier nearMe) { return NearestEnemy2(out nearMe); }
	private bool A(out int step) { return PrepareMultiAttack(out step); }
	private void A(MoveType type) { CalcMovementElocity(type); }
	private bool B(Soldier target) { return ValidBody(target); }
	private void B(bool restoreSkill) { RestartAtkTimeDelta(restoreSkill); }
	private static bool C(Soldier soldier) { return ValueValid(soldier); }
	// DieSelf, routine D, calls C() first: the soldier's routines and skills stop as in ClearData, but not D itself,
	// whose death goes on to Disappear (113).
	private void C()
	{
		for (int i = 4; i <= 8; i++)
			if (i != RoutineId_Soldier.D) base.D(i, -1);
		for (int j = 0; j < skillManager.Count; j++) base.D(skillManager.ebu(j).UseCount, -1);
	}
	private void C(bool restoreSkill) { RestartAtkTimeDelta(restoreSkill); }
	private void E() { CalcStepUnitForward(); }
	private void F() { CalcNextUnitForward(); }
	private void K() { BeEffectedBySkillBSDone(); }
	private Soldier eaq() { return NearestEnemyWithDependence(); }
	private Soldier eas() { return AttackingEnemy(); }
	private bool eax(Soldier target) { return IsInAttackingRange(target); }
	private Coroutine eaa(int fromId, int toId, params object[] param) { return ClonedCoroutine(fromId, toId, param); }
	private void eaf(int eventId, params object[] param) { SendMsgToAllPublicRoutine(eventId, param); }
	private string dzo(int id) { return GetFxNameById(id); }
	private AniInfo dzp(int id) { return GetAnimationInfo(id); }

	// 其它写法里的名字
	private float m_Height { get { return character.height; } }
	private float m_Speed { get { return WALK_SPEED; } set { WALK_SPEED = value; } }
	private float mMoveVelocity { get { return WALK_SPEED; } set { WALK_SPEED = value; } }
	private static bool IsAlive(Soldier soldier) { return ValueValid(soldier); }
	private static bool CheckActiveAndDieStatus(Soldier soldier) { return ValueValid(soldier); }
	public static bool IsValid(Soldier soldier) { return ValueValid(soldier); }
	public static bool Evil(Soldier soldier) { return ValueValid(soldier); }
	public static bool IsRunning(Soldier soldier) { return ValueValid(soldier); }
	private bool ValidEnemy(Soldier target) { return ValueValid(target) && CheckCampDiff(target); }
	private bool IsEnemy(Soldier target) { return CheckCampDiff(target); }
	private void LogError(string message) { ShowDebugInfo(message); }
	private void ASSERT(string message) { ShowDebugInfo(message); }
	private int GetDam(DamType type, float value) { return ApplyDefense(type, value); }
	private void OnHitDamage(int value, HitDamType type) { ShowFightHUDInfoInBloodHPEngin(value, type); }
	private void ChangeRenderShaderTo(ShaderType type) { SetShader(type); }
	private void PlayAnimate(int id, bool randomStart, bool isCrossFade) { PlayAni(id, randomStart, isCrossFade); }
	public void StopAiControl() { StopState(RoutineId_Soldier.D); }
	private void RecoverAi() { ResumeAll(); }
	private void StopAttackEffect() { OnOffWeapon(false); }
	private void RecoverAttackEffect() { }
	private void UpdateHateTarget(Soldier target) { MoveToTarget(target); }
	private void StartAttack() { RestoreFightState(); }
	private void StartWarn() { RestoreFightState(); }
	private AnimationState GetActionState(int id) { return GetAnimationState(id); }
	private void AddState(int id, string aniName, float fadeLength, string fxName) { AddAnimation(id, aniName, fadeLength, fxName); }
	private void AddHitFrame(int id, string aniName, float fadeLength) { AddAnimation(id, aniName, fadeLength); }
	private void PlayOperation(int id, params object[] param) { SendMsgToAllPublicRoutine(id, param); }
	private bool isRendering { get { return IsBossDead && SingletonBehaviour<LevelBehaviour>.instance.IsStarted; } }

	// SoldierSteer、FlyBinder、HitListener 用的名字
	public CampType camp { get { return Camp; } }
	public CollisionFlags Move() { return MoveTo(); }
	public int key { get { return warriorSerialNumber; } }
	public int round { get { return deathSeq; } }
	public void NormalHit(Soldier attacker) { GiveDamage(attacker); }
	public void ExecuteSkillBuff(Skill skill) { GiveDamage(skill); }

	// LevelBehaviour 与界面用的名字
	public bool RawPlantStatus { get; set; }
	public FightMode MyFightMode { get { return Mode; } set { Mode = value; } }
	public void SetPosAndDir(float posX, float posZ, Vector2 forward) { SetPosition(posX, posZ, forward); }
	public void FinalStart() { RestoreFightState(); }
	public void ForwardStart() { MoveForward(); }
	public void StartWalk() { MoveForward(); }
	public void Halt() { ClearData(); }
	public void H() { ClearData(); }
	public void Die() { EasyCoroutine(RoutineId_Soldier.D); }
	public void Highlight(float intensity) { SetLocalIntensity(intensity); }
	public void ResetSoldier() { ReturnToPool(); }
	public void Release() { ReturnToPool(); }
	public void PlayAnimation(int id, Action<AnimationState> startTag, Func<AnimationState, bool> endTag, Action onFinish, bool isFxPlay, float aniSpeed) { AsyncPlayAni(id, startTag, endTag, onFinish, isFxPlay, aniSpeed); }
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

		public Buff A(int id) { return GetBuff(id); }
		public Buff Get(int id) { return GetBuff(id); }
		public void A(int id, Soldier who, Skill sk, float context, float time) { AddBuff(id, who, sk, context, time); }
		public void Attach(int id, Soldier who, Skill sk, float context, float time) { AddBuff(id, who, sk, context, time); }
		public void On_BuffStatus(int id, Soldier who, Skill sk, float context, float time) { AddBuff(id, who, sk, context, time); }
		public void ebd(int bid) { play_buff_fx(bid); }
		public void B(int bid) { stop_buff_fx(bid); }
		public void Reset() { ClearNew(); }
		public void Purify() { Release(); }
	}

	private partial class BuffRec
	{
		public int m_Active;
	}

	private abstract partial class Buff
	{
		protected void Update() { Begin(); }
		protected void Finish() { End(); }
		protected void End(BuffRec rec) { Remove(rec); }
		protected void Remove() { Cancel(); }
		protected void Remove(int index) { RemoveAt(index); }
		protected void Repeat(Action action, float interval) { StartTick(action, interval); }
		protected void OnBegin(int buffId) { ShowBuffTip(buffId); }
		protected void OnEnd(int buffId) { HideBuffTip(buffId); }
		public void AddBuff(BuffRec rec) { Add(rec); }
		public void Release() { Cancel(); }
		private IEnumerator ebb(BuffRec rec) { return CountCo(rec); }
		private IEnumerator F(Action action, float interval) { return RepeatCo(action, interval); }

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

		internal Vector2 A(int scopeType) { return CollectAreas(scopeType); }
		internal Soldier ebk(Soldier highestLock) { return SearchLockTarget2(highestLock); }
		internal void A(Action<Soldier, Skill, int, Soldier> onTarget, bool stateFunc) { HandleBuffTarget(onTarget, stateFunc); }
		internal void A(Soldier caster, Skill skill, int id, Soldier target) { AddEnBuffToTarget(caster, skill, id, target); }
		internal void H() { hitSkActionBuffHit(); }
		internal void ebo(float time, Action f, bool bScaleFlight) { StartWaitFrames(time, f, bScaleFlight); }
		internal void ebh(string info) { reportError(info); }
		internal void A(Vector3 tarPos) { createFxAtWorldPos(tarPos); }
		internal void J(Vector2 left, Vector2 right) { resizeWorldPos(left, right); }
		internal bool A(AnimationState state) { return trigggerSkActionHitDamage(state); }
		internal void G() { DelayFramesCount(); }
		internal void A(float duration, bool bFlat) { playLaunchEffects(duration, bFlat); }
		internal void I() { playActionFxForMissileSprite(); }
		internal bool C() { return Playable(); }
		public bool ebg() { return ShouldAutoTrigger(); }
		public bool IsTriggered() { return ShouldAutoTrigger(); }
		public float ebf() { return TriggerTimePercent(); }
		public void L() { ResetTrigger(); }
		public void D(Soldier target) { ApplyHit(target); }
		public void F() { Launch(); }
		internal bool B(Soldier target) { return TryTeleport(target); }
		internal bool ebm() { return IsTeleportInvincible(); }
		internal void K() { NextStage(); }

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
