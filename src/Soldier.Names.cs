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
	// Soldier.cs 里的字段，按声明次序对应的短名
	private static Vector4 abr { get { return uiColorWWA; } }
	private static Vector4 abt { get { return knockRandomRatioVector; } }
	private static Vector4 abu { get { return uiColorWWAx04; } }
	private static Vector4 abv { get { return uiColorWWW; } }
	private static Vector4 abw { get { return uiColorNNN; } }
	private ref bool abx => ref isRange;
	private ref float aby => ref rangeStartF;
	private ref float abz => ref rangeRadius;
	private ref FrameTest[] aca => ref meleeTestFrameArray;
	private ref int acb => ref meleeStartFArrayLength;
	private ref Vector2 acd => ref myPosition;
	private ref Vector2 ace => ref nextForward;
	private ref Vector3 acf => ref initialScale;
	private ref float ach => ref speed;
	// 攻速系数（buff 6/24 改它）
	private float aci = 1f;
	private float ack;
	private ref SoldierSteer acl => ref steer;
	private ref CharacterController acm => ref character;
	private ref FightData acn => ref fightData;
	private ref FightData aco => ref initialFightData;
	private ref CampType acp => ref myCamp;
	private ref float acs => ref myVisionRange;
	private ref FightMode act => ref myFightMode;
	private ref bool acu => ref myIsMainBossRole;
	private ref WeaponBinder acw => ref leftWpnBinder;
	private ref WeaponBinder acx => ref rightWpnBinder;
	private ref Transform acz => ref swordBone;
	private ref Transform ada => ref bodyBone;
	private ref Transform adb => ref footL;
	private ref Transform adc => ref swordBone;
	private ref Transform ade => ref headBone;
	// 模型的网格部件："_all" 或 "_head" + "_body"
	private Transform adk;
	private Transform adl;
	private Transform adm;
	private ref float adn => ref posX;
	private ref float ado => ref attackInterval;
	private ref BossInfo adq => ref bossInfo;
	private ref Soldier ads => ref prevKiller;
	private ref SkillManager adt => ref skillManager;
	private ref bool adu => ref isOutMeleeFrame;
	private ref bool adv => ref isModel;
	private ref bool adw => ref isPause;
	private ref Buffs adx => ref buffs;
	private ref int ady => ref prevRoadL;
	private ref AudioSource aea => ref speakS;
	private ref AudioSource aeb => ref speakM;
	private ref AudioClip[] aee => ref audioClips;
	private ref float[] aef => ref audioTimes;
	private ref DubManager aeg => ref dub;
	private ref AttackState aeh => ref attackState;
	private ref float aei => ref floatingTimer;
	private ref int aej => ref deathSeq;
	private ref int aek => ref warriorSerialNumber;
	private ref bool aen => ref isInMeleeFrame;
	private ref bool aeo => ref nIsArrive;
	private ref int aep => ref astepCount;
	private ref float aer => ref stepElapData;
	private ref ShaderType aes => ref shaderType;
	private ref int aet => ref stepIdentification;
	private ref bool aeu => ref hasRandomMove;
	private ref HitBySkillState aev => ref hitSkillState;
	private ref bool aew => ref isNeedTP;
	private ref int aex => ref quitedCount;
	private ref int aey => ref entranceType;
	private ref int aez => ref deathAnimaCnt;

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
		for (int j = 0; j < adt.Count; j++) base.D(adt.ebu(j).UseCount, -1);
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
	private ref CampType m_Owner => ref myCamp;
	private ref FightData m_NowDisplayAttr => ref fightData;
	private ref FightData m_Attr => ref initialFightData;
	private ref FightData mAble => ref fightData;
	private ref FightData mStaticProp => ref initialFightData;
	private ref Buffs m_Buffs => ref buffs;
	private ref Buffs mBuffs => ref buffs;
	private ref Vector2 m_RvoPos => ref myPosition;
	private ref Vector2 m_TargetMovePos => ref myPosition;
	private ref CharacterController m_Controller => ref character;
	private ref CharacterController mColider => ref character;
	private ref float m_CenterRadius => ref height;
	private ref float m_ColliderRadius => ref bodyRadius;
	private ref float m_AttackDist => ref myAttackRange;
	private float m_Height { get { return character.height; } }
	private ref Vector3 m_Scale => ref initialScale;
	private float m_Speed { get { return WALK_SPEED; } set { WALK_SPEED = value; } }
	private float mMoveVelocity { get { return WALK_SPEED; } set { WALK_SPEED = value; } }
	private ref float m_RunSpeed => ref ack;
	private ref float mDeltaAp => ref aci;
	private ref FightMode m_FightMode => ref myFightMode;
	private ref HitBySkillState HitState => ref hitSkillState;
	private ref SkillManager m_CdDriver => ref skillManager;
	private ref SkillManager mSkillSet => ref skillManager;
	private ref SoldierSteer m_NavPath => ref steer;
	private bool IsLive { get { return IsBossDead; } }
	private bool isMainBossRole { get { return myIsMainBossRole; } }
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
	public Vector2 position { get { return pos; } }
	public CampType camp { get { return Camp; } }
	public CollisionFlags Move() { return MoveTo(); }
	public int key { get { return warriorSerialNumber; } }
	public int round { get { return deathSeq; } }
	public void NormalHit(Soldier attacker) { GiveDamage(attacker); }
	public void ExecuteSkillBuff(Skill skill) { GiveDamage(skill); }

	// LevelBehaviour 与界面用的名字
	public bool RawPlantStatus { get; set; }
	public CampType MyCampType { get { return Camp; } }
	public FightMode MyFightMode { get { return Mode; } set { Mode = value; } }
	public int TotalLife { get { return MaxLife; } }
	public Vector2 Position { get { return pos; } }
	public Vector2 worldCoord { get { return pos; } }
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
	public float Height { get { return CurrentHeight; } }
	public int HP { get { return MaxLife; } }
	public int hp { get { return MaxLife; } }
	public int totalHp { get { return MaxLife; } }
	public int MP { get { return Life; } }
	public int realHp { get { return Life; } }
	public int currentHp { get { return Life; } }
	public int Type { get { return (int)Camp; } }
	public CampType caimp { get { return Camp; } }
	public bool isBoss { get { return myIsMainBossRole; } }
	public bool isActive { get { return IsBossDead; } }
	public bool Alive { get { return IsBossDead; } }
	public float nuqi { get { return CurSkillReqPower; } }
	public float PerSkillCD { get { return CurSkillReqPower; } }
	public string nuqiName { get { return CurSkillName; } }
	public bool SkillRoundReady { get { return IsWaitingForAtk; } }
	public int star { get { return Star; } }
	public int Weak { get { return HP; } }
	public int Guard { get { return Type; } }
	public int OriWeak { get { return MP; } }

	private sealed partial class DubManager
	{
		private ref AudioClip aiz => ref clip1;
		private ref float aja => ref clip1Value;
		private ref AudioClip ajb => ref clip2;
		private ref float ajc => ref clip2Value;
		private ref AudioClip ajd => ref clip3;
		private ref float aje => ref clip3Value;
		private ref AudioClip ajf => ref clip4;
		private ref float ajg => ref clip4Value;
		private ref AudioClip ajh => ref clip5;
		private ref float aji => ref clip5Value;
		private ref AudioClip F => ref clip6;
		private ref float ajj => ref clip6Value;
		private ref AudioClip G => ref clip7;
		private ref float ajk => ref clip7Value;
		private ref AudioClip H => ref clip8;
		private ref float ajl => ref clip8Value;
		private ref AudioSource ajm => ref audioSource;
	}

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

		private ref Soldier afu => ref m_Soldier;
		private ref Buff[] afv => ref m_Buffs;
		private ref BuffFxPlayer afw => ref m_BuffFx;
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
		public ref float m_Value => ref value;
		public ref float context => ref value;
		public ref float m_Duration => ref duration;
		public ref Soldier m_Src => ref caster;
		public ref Skill m_Skill => ref skill;
	}

	private abstract partial class Buff
	{
		protected ref List<BuffRec> m_Records => ref records;
		protected ref Action<BuffRec> m_OnAdd => ref onAdd;
		protected ref Action<BuffRec> m_OnRemove => ref onRemove;
		protected ref Action<int> m_OnBegin => ref onStart;
		protected ref Action<int> m_OnEnd => ref onEnd;
		protected Soldier m_Soldier { get { return c_; } }
		protected Soldier m_Owner { get { return owner; } }
		public bool IsRunning { get { return IsActive; } }
		public bool E { get { return IsActive; } }
		public bool isActive { get { return IsActive; } }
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
		internal ref SkillData afx => ref mSkillData;
		internal ref Soldier afy => ref mSoldier;
		internal ref float afz => ref mCooldownTime;
		internal ref float aga => ref mTriggerTimePercent;
		internal ref int agb => ref mDelaySkillFramesCount;
		internal ref int agc => ref hitActionFramesCount;
		internal ref int agd => ref hitBodyFramesCount;
		internal ref int agf => ref delaySkillOperation;
		internal ref string agv => ref mBodyMeshMatName;
		internal ref float agx => ref mLauchFxSpeedPercent;
		private ref HitReactionType agy => ref mHitReactionType;
		internal ref float agz => ref mHitReactionRadius;
		private ref DieType aha => ref mDieHitType;
		internal ref float ahb => ref mDieHitSpeed;
		internal ref float ahc => ref mDieHitTime;
		internal ref ISkillCollider ahd => ref mSkillCollider;
		internal ref FlyBinder ahe => ref mFlyBinder;
		internal ref bool ahf => ref mIsWorldFlyBinder;
		internal ref FrameTest ahg => ref mSkillAutoTriggerTest;
		internal ref List<Soldier> ahi => ref mBoxScopeTargets;
		internal ref bool ahl => ref mForbidPlayAgain;
		internal ref bool ahm => ref mVisible;
		internal ref bool ahn => ref hasBreakBuff;
		internal ref bool aho => ref mFirstPlay;
		internal ref bool ahp => ref mReadyDeactive;
		internal bool ahq;
		private ref ScopeHint ahs => ref mScopeHint;
		internal ref Vector2 aht => ref mTargetPos;
		internal ref float ahu => ref mBootTime;
		internal ref int ahv => ref mStage;
		internal ref float ahw => ref mHitReactionPeriod;
		internal ref float ahx => ref mHitReactionWeakTime;
		internal ref float ahy => ref mBodyActionBoxX;
		internal ref float ahz => ref mBodyActionBoxY;
		internal ref float aia => ref mBodyActionBoxZ;
		internal ref float aib => ref mBodyActionOffX;
		internal ref float aic => ref mBodyActionOffY;
		internal ref string P => ref mAreaBodyFxPrefabName;
		internal ref string Q => ref mFootFxPrefabName;
		internal ref string R => ref mHitBodyFxPrefabName;
		internal ref string S => ref mLauchFxAngleDir;
		internal ref string T => ref mPassiveCameraShakeRes;
		internal ref string U => ref mBodyCircleSFXPrefab;
		internal ref string V => ref mBodyActionFxPrefabName;
		internal ref string W => ref mHitFxPrefabName;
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
