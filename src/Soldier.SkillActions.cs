/*
 * Supplies two nested parts of Soldier: Buffs handlers that apply and undo stat changes, and Skill
 * members that load a skill's resource row, decide when it is ready, pick targets and play its
 * effects. Each buff pair changes fightData, aci or mMoveVelocity with a record's value and
 * reverses it with the matching inverse call or division, so the value must reach both halves
 * unchanged. A Skill's constructor loads its table row, binds a routine and up to two animations
 * on the owner, and sets up box scope and hints. Readiness flows through TriggerTimePercent and
 * ShouldAutoTrigger, and delayed steps and flights run as coroutines started on the owner.
 * LoadTable subscribes handlers in MsgCenterT, and Release unsubscribes them after checking
 * hasAbilityTrigger and whether the skill is still the manager's Active one.
 */
using LocalEvent;
using LocalUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed partial class Soldier : AnimationBehaviour
{
    private partial class Buffs
    {
        /// <summary>
        /// Handlers come in pairs: the plain name applies r.value and the un_ name reverses it with
        /// the same value, so a record must reach its un_ handler with r.value unchanged.
        /// </summary>
        private void inc_atk(BuffRec r)
        {
            m_Soldier.fightData.IncAtk(r.value);
        }

        private void un_inc_atk(BuffRec r)
        {
            m_Soldier.fightData.UnIncAtk(r.value);
        }

        private void dec_atk(BuffRec r)
        {
            m_Soldier.fightData.DecAtk(r.value);
        }

        private void un_dec_atk(BuffRec r)
        {
            m_Soldier.fightData.UnDecAtk(r.value);
        }

        /// <summary>
        /// Physical and magic defence use the same four-handler scheme as atk, each forwarding to
        /// the matching fightData call.
        /// </summary>
        private void inc_phydef(BuffRec r)
        {
            m_Soldier.fightData.IncPhyDef(r.value);
        }

        private void un_inc_phydef(BuffRec r)
        {
            m_Soldier.fightData.UnIncPhyDef(r.value);
        }

        private void dec_phydef(BuffRec r)
        {
            m_Soldier.fightData.DecPhyDef(r.value);
        }

        private void un_dec_phydef(BuffRec r)
        {
            m_Soldier.fightData.UnDecPhyDef(r.value);
        }

        private void inc_magdef(BuffRec r)
        {
            m_Soldier.fightData.IncMagDef(r.value);
        }

        private void un_inc_magdef(BuffRec r)
        {
            m_Soldier.fightData.UnIncMagDef(r.value);
        }

        private void dec_magdef(BuffRec r)
        {
            m_Soldier.fightData.DecMagDef(r.value);
        }

        private void un_dec_magdef(BuffRec r)
        {
            m_Soldier.fightData.UnDecMagDef(r.value);
        }

        /// <summary>
        /// Hit and crit follow the same pattern through fightData; dodge has only the increase
        /// pair.
        /// </summary>
        private void inc_hit(BuffRec r)
        {
            m_Soldier.fightData.IncHit(r.value);
        }

        private void un_inc_hit(BuffRec r)
        {
            m_Soldier.fightData.UnIncHit(r.value);
        }

        private void dec_hit(BuffRec r)
        {
            m_Soldier.fightData.DecHit(r.value);
        }

        private void un_dec_hit(BuffRec r)
        {
            m_Soldier.fightData.UnDecHit(r.value);
        }

        private void inc_dodge(BuffRec r)
        {
            m_Soldier.fightData.IncDodge(r.value);
        }

        private void un_inc_dodge(BuffRec r)
        {
            m_Soldier.fightData.UnIncDodge(r.value);
        }

        private void inc_crit(BuffRec r)
        {
            m_Soldier.fightData.IncCrit(r.value);
        }

        private void un_inc_crit(BuffRec r)
        {
            m_Soldier.fightData.UnIncCrit(r.value);
        }

        private void dec_crit(BuffRec r)
        {
            m_Soldier.fightData.DecCrit(r.value);
        }

        private void un_dec_crit(BuffRec r)
        {
            m_Soldier.fightData.UnDecCrit(r.value);
        }

        /// <summary>
        /// Scales aci by (1 + value), and un_inc_ap_reply divides by the same factor: with value
        /// 0.2, aci 10 becomes 12 and returns to 10. Stacked records multiply, so undoing them in
        /// any order restores the start value up to float rounding.
        /// </summary>
        private void inc_ap_reply(BuffRec r)
        {
            m_Soldier.aci *= (1f + r.value);
        }

        private void un_inc_ap_reply(BuffRec r)
        {
            m_Soldier.aci /= (1f + r.value);
        }

        /// <summary>
        /// Shrinks aci by (1 - value): value 0.25 turns 8 into 6, and un_dec_ap_reply divides 6 by
        /// 0.75 to get 8 back.
        /// </summary>
        private void dec_ap_reply(BuffRec r)
        {
            m_Soldier.aci *= (1f - r.value);
        }

        private void un_dec_ap_reply(BuffRec r)
        {
            m_Soldier.aci /= (1f - r.value);
        }

        /// <summary>
        /// Same multiplicative scheme as aci, applied to mMoveVelocity; value 0.5 turns a speed of
        /// 4 into 6, and the undo divides by 1.5.
        /// </summary>
        private void inc_move_velocity(BuffRec r)
        {
            m_Soldier.mMoveVelocity *= (1f + r.value);
        }

        private void un_inc_move_velocity(BuffRec r)
        {
            m_Soldier.mMoveVelocity /= (1f + r.value);
        }

        private void dec_move_velocity(BuffRec r)
        {
            m_Soldier.mMoveVelocity *= (1f - r.value);
        }

        private void un_dec_move_velocity(BuffRec r)
        {
            m_Soldier.mMoveVelocity /= (1f - r.value);
        }

        /// <summary>
        /// Zero and negative inputs come back with their sign flipped, positive inputs are
        /// multiplied by 0.001. So -3 gives 3, 250 gives 0.25, and 0 gives 0.
        /// </summary>
        public static float NormalizeDebuffPercent(float pct)
        {
            return pct <= 0f ? -pct : pct * 0.001f;
        }

        /// <summary>
        /// Turns a raw table context into the value stored in a new BuffRec and adds it to the slot
        /// for id; time is passed on unchanged. Nothing is added when the owner fails ValueValid,
        /// the id is too high, or a debuff is blocked by the immunity entry.
        /// </summary>
        public void AddBuff(int id, Soldier who, Skill sk, float context, float time)
        {
            // Ids of 41 and above are dropped here, before m_Buffs[id] could index past the buff
            // table.
            if (!Soldier.ValueValid(m_Soldier) || id >= 41)
            {
                return;
            }

            // m_Buffs is indexed directly by buff id, so slot order must match the ids used by
            // callers.
            Buff b = m_Buffs[id];

            // Only debuffs consult the immunity entry, which must sit at slot 40 as an
            // ImmuneDebuff; any other Buff type there makes the cast throw.
            if (b.IsDebuff)
            {
                ImmuneDebuff imDebuff = (ImmuneDebuff)m_Buffs[40];
                if (imDebuff.IsImmune(id))
                {
                    return;
                }
            }

            // For ids 8, 9, 11, 27, 28 and 29 the context is scaled by the caster's initial atk in
            // thousandths: context 500 with atk 2000 gives 500 × 2000 × 0.001 = 1000, and who must
            // not be null. Every other id goes through NormalizeDebuffPercent instead.
            switch (id)
            {
                case 8:
                case 9:
                case 11:
                case 27:
                case 28:
                case 29:
                    {
                        context *= who.initialFightData.atk * 0.001f;
                        break;
                    }
                default:
                    {
                        context = NormalizeDebuffPercent(context);
                        break;
                    }
            }

            b.Add(new BuffRec(who, sk, time, context));
        }

        /// <summary>
        /// Ends every record on every slot, walking from the last slot down, then stops all buff
        /// effects through m_BuffFx.
        /// </summary>
        public void ClearNew()
        {
            for (int i = m_Buffs.Length - 1; i >= 0; --i)
            {
                m_Buffs[i].EndAll();
            }
            m_BuffFx.StopAll();
        }

        /// <summary>
        /// No bounds check here, unlike AddBuff; callers must pass an id within m_Buffs.
        /// </summary>
        public Buff GetBuff(int id)
        {
            return m_Buffs[id];
        }

        public void play_buff_fx(int bid)
        {
            m_BuffFx.Play(bid);
        }

        public void stop_buff_fx(int bid)
        {
            m_BuffFx.Stop(bid);
        }

        /// <summary>
        /// Cancels only the debuff slots; slots that are not debuffs keep their records.
        /// </summary>
        public void Release()
        {
            for (int i = m_Buffs.Length - 1; i >= 0; --i)
            {
                if (m_Buffs[i].IsDebuff)
                {
                    m_Buffs[i].Cancel();
                }
            }
        }
    }

    public partial class Skill
    {
        private SkillData mSkillData;
        private Soldier mSoldier;

        /// <summary>
        /// Time.time of the last Launch; trigger type 4 measures elapsed seconds from it.
        /// </summary>
        private float mCooldownTime;
        /// <summary>
        /// Read by trigger type 1, divided by triggerVal, and exposed as ReadyTimePercent, which
        /// trigger type 7 compares with stepElapData.
        /// </summary>
        private float mTriggerTimePercent;

        /// <summary>
        /// While positive, TriggerTimePercent returns 0, Playable is true and WaitFrames still
        /// invokes its callback; DelayFramesCount lowers it by one.
        /// </summary>
        private int mDelaySkillFramesCount;
        /// <summary>
        /// Animation id 20 + skill_id for the action animation registered on the owner, or -1 when
        /// the table gives no action name.
        /// </summary>
        private int hitActionFramesCount;
        /// <summary>
        /// Animation id 30 + skill_id for the body action animation, or -1 when none is named.
        /// </summary>
        private int hitBodyFramesCount;
        /// <summary>
        /// Routine id 9 + skill_id bound to Cast on the owner; ForbidePlayAgain sends to the same
        /// id.
        /// </summary>
        private int delaySkillOperation;

        // 技能相关资源
        private string mSkActionName;
        private string mFxHeadPrefabName;
        private string mFxBodyPrefabName;
        private string mFxLFootPrefabName;
        private string mFxRFootPrefabName;
        private string mLaunchCameraShake;
        private float mLaunchCameraShakePercent;
        /// <summary>
        /// Four effect names from table columns 40 to 43, picked by hitActionFramesCount in
        /// playActionFxForMissileSprite.
        /// </summary>
        private string[] mBuffActionHit;
        private string mSkActionFxName;
        private string mBuffActionFxName;
        private string mSkActionBodyFxName;
        private string mSkActionLFootFxName;
        private string mSkActionRFootFxName;
        private string mSkActionCameraShake;
        private float mSkActionCameraShakePercent;
        private string mBodyMeshMatName;
        private string mHitFxPrefabName;
        private string mHitCameraShake;
        private float mHitCameraShakePercent;
        private string mAreaBodyFxPrefabName;
        private string mFootFxPrefabName;
        private string mHitBodyFxPrefabName;
        private string mLauchFxAngleDir;
        private float mLauchFxSpeedPercent;
        private string mPassiveCameraShakeRes;
        private string mBodyCircleSFXPrefab;
        private string mBodyActionFxPrefabName;
        private string mBodyMeshName;

        // 受击反馈相关
        private HitReactionType mHitReactionType;
        /// <summary>
        /// Set from debuff entries 60, 62 or 63 during LoadTable; a positive radius with the type
        /// at the enum's zero value is turned into HURT.
        /// </summary>
        private float mHitReactionRadius;

        private DieType mDieHitType;
        private float mDieHitTime;
        private float mDieHitSpeed;

        // collider body
        private string mBodyColliderName;
        private string mBodyActionResources;
        /// <summary>
        /// Created only for scope type 3; Launch hides its object and Release frees it.
        /// </summary>
        private ISkillCollider mSkillCollider;

        // fly binder
        private FlyBinder mFlyBinder;
        /// <summary>
        /// True when the collider resource name contains "_world_"; such colliders are not parented
        /// to the soldier, and the launch shake then omits the percent argument.
        /// </summary>
        private bool mIsWorldFlyBinder;

        private LocalUtils.FrameTest mSkillAutoTriggerTest;

        /// <summary>
        /// Built only for scope types 5 and 6, together with mBoxScopeTargets; resizeWorldPos uses
        /// both, so it needs one of those scope types.
        /// </summary>
        private LocalUtils.AdditionalMath.RangeBox2D mBoxScope;
        private List<Soldier> mBoxScopeTargets;

        private bool bUseActionTrigger;
        /// <summary>
        /// Makes trigger type 5 report ready only on the first TriggerTimePercent call.
        /// </summary>
        private bool mAbilityTriggered;
        /// <summary>
        /// Set once by ForbidePlayAgain; ShouldAutoTrigger returns false from then on.
        /// </summary>
        private bool mForbidPlayAgain;
        private bool mVisible;
        private bool hasBreakBuff;
        private bool mFirstPlay;
        private bool mReadyDeactive;
        private bool bUseBodyActionAsCollider;
        /// <summary>
        /// Set when LoadTable subscribes AbilitySkill to message 114, so Release knows to
        /// unsubscribe it.
        /// </summary>
        private bool hasAbilityTrigger;

        private ScopeHint mScopeHint;
        private Vector2 mTargetPos;
        private float mBootTime;
        /// <summary>
        /// HandleBuffTarget compares the stage element of multi-stage enbuff entries with mStage -
        /// 1.
        /// </summary>
        private int mStage;
        /// <summary>
        /// LoadTable sets defaults of 2 for the period and 0.3 for the weak time; debuff ids 60 and
        /// 61 can override them.
        /// </summary>
        private float mHitReactionPeriod;
        private float mHitReactionWeakTime;
        /// <summary>
        /// Body action box size and offset come from columns 34 to 38, with 3, 0.3, 5, 3 and 0.5
        /// passed to TryParse as fallback values.
        /// </summary>
        private float mBodyActionBoxX;
        private float mBodyActionBoxY;
        private float mBodyActionBoxZ;
        private float mBodyActionOffX;
        private float mBodyActionOffY;

        /// <summary>
        /// Set once in the constructor; true for scope types 5, 7, 8 and 9.
        /// </summary>
        public bool IsNoDupTargetScope { get; }

        public Soldier Owner { get { return mSoldier; } }

        public float ReadyTimePercent { get { return mTriggerTimePercent; } }

        /// <summary>
        /// Holds skill_data.cooldownTime as given, with no scaling.
        /// </summary>
        public float CoolTimePercent { get; }

        public bool HideScopeTips { get; }

        public float TriggerVal { get { return mSkillData.triggerVal; } }

        public bool UseActionTrigger { get { return bUseActionTrigger; } }

        public bool UseBodyActionAsCollider { get { return bUseBodyActionAsCollider; } }

        /// <summary>
        /// mSoldier and mSkillData are assigned before LoadTable because it reads both, and
        /// LoadTable must run before the animation setup below, which reads the action names it
        /// fills.
        /// </summary>
        public Skill(Soldier owner, string cache_name, SkillData skill_data, int skill_id)
        {
            mSkillData = skill_data;
            mSoldier = owner;
            mFirstPlay = true;
            LoadTable(skill_data.name, cache_name);

            // For example skill_id 2 binds Cast to routine 11.
            delaySkillOperation = 9 + skill_id;
            owner.BindRoutine(delaySkillOperation, Cast, true);

            // Empty action names leave the id at -1 and register nothing; otherwise skill_id 2
            // would register animation 22 with 0.15 as the third argument.
            if (!string.IsNullOrEmpty(mSkActionName))
            {
                hitActionFramesCount = 20 + skill_id;
                owner.AddAnimation(hitActionFramesCount, mSkActionName, 0.15f);
            }
            else
            {
                hitActionFramesCount = -1;
            }

            if (!string.IsNullOrEmpty(mBodyActionResources))
            {
                hitBodyFramesCount = 30 + skill_id;
                owner.AddAnimation(hitBodyFramesCount, mBodyActionResources, 0.15f);
            }
            else
            {
                hitBodyFramesCount = -1;
            }

            // Scope types 5 and 6 need a range box built from paramBoxData and a target list for
            // resizeWorldPos.
            if (skill_data.scopeType == 5 || skill_data.scopeType == 6)
            {
                mBoxScope = skill_data.paramBoxData.CreateRangeBox();
                mBoxScopeTargets = new List<Soldier>();
            }

            // ScopeHint.Create gets the skill before IsNoDupTargetScope, CoolTimePercent and
            // HideScopeTips are assigned below, so it sees their default values if it reads them.
            mScopeHint = ScopeHint.Create(this);

            IsNoDupTargetScope = skill_data.scopeType == 5 || skill_data.scopeType == 7 || skill_data.scopeType == 8 || skill_data.scopeType == 9;
            CoolTimePercent = skill_data.cooldownTime;
            HideScopeTips = skill_data.tipType == 0;
        }

        /// <summary>
        /// Asks the object cache to warm one instance of each launch, action, buff-hit, material
        /// and hit effect name read by LoadTable; it runs only when a table row was found.
        /// </summary>
        private void PreLoadResource()
        {
            SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(mFxHeadPrefabName, 1);
            SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(mFxBodyPrefabName, 1);
            SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(mFxLFootPrefabName, 1);
            SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(mFxRFootPrefabName, 1);
            if (mBuffActionHit != null)
            {
                for (int i = mBuffActionHit.Length - 1; i >= 0; --i)
                {
                    SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(mBuffActionHit[i], 1);
                }
            }
            SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(mSkActionFxName, 1);
            SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(mBuffActionFxName, 1);
            SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(mSkActionBodyFxName, 1);
            SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(mSkActionLFootFxName, 1);
            SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(mSkActionRFootFxName, 1);
            SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(mBodyMeshMatName, 1);
            SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(mHitFxPrefabName, 1);
        }

        public void PlayHitCameraShake()
        {
            Soldier.DispatchShake(mSoldier.sound, mHitCameraShake, mHitCameraShakePercent);
        }

        /// <summary>
        /// Instantiates the collider object from the cache, hands it this skill, and parents it to
        /// the soldier unless the name marks it as a world object. The resource must carry an
        /// ISkillCollider component, since GetComponent gives null otherwise and the next line
        /// would throw.
        /// </summary>
        private ISkillCollider createColider(string resName)
        {
            GameObject body = SingletonBehaviour<ObjectCache>.instance.CreateObject(resName, false) as GameObject;

            ISkillCollider sc = body.GetComponent<ISkillCollider>();
            sc.skill = this;

            // Side effect: this also sets mIsWorldFlyBinder, which playLaunchEffects later reads
            // to choose the shake call.
            mIsWorldFlyBinder = resName.Contains("_world_");
            if (!mIsWorldFlyBinder)
            {
                LocalUtils.Utils.MakeRelation(sc.gameObject, mSoldier.gameObject, true);
            }

            return sc;
        }

        /// <summary>
        /// Handler for message 114, whose argument must be a Soldier. It returns at once unless
        /// CheckCampDiff is true for that soldier, then applies each ability debuff of this skill
        /// whose duration element is negative.
        /// </summary>
        private void AbilitySkill(object arg)
        {
            Soldier v = (Soldier)arg;
            if (!mSoldier.CheckCampDiff(v))
            {
                return;
            }

            if (hasAbilityTrigger)
            {
                // The debuff list is read as entries of id, context and duration. Like LoadTable,
                // this loop steps by 4 for multi-stage skills and by 3 otherwise.
                for (int i = 0, icnt = mSkillData.debuffs.Count; i < icnt; i += mSkillData.IsMultiStage ? 4 : 3/*buff.id, buff.context, buff.duration */)
                {
                    int d = mSkillData.debuffs[i];
                    if (SkillData.BuffIds.IsAbilityDebuff(d))
                    {
                        // Only entries with a negative duration are applied here; an entry (d,
                        // 300, -1) calls AddBuff(d, owner, this, 300, -1), and AddBuff then
                        // converts the 300.
                        if (mSkillData.debuffs[i + 2] < 0)
                        {
                            v.buffs.AddBuff(d, mSoldier, this, mSkillData.debuffs[i + 1], mSkillData.debuffs[i + 2]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one row from the skill_res table under the full name built from card and skill
        /// name and maps fixed column positions to resource fields, then scans the debuff list for
        /// hit reaction settings and subscriptions. With no row, the resource fields stay unset and
        /// only the defaults and the debuff scan run.
        /// </summary>
        private void LoadTable(string skName, string cardName)
        {
            string dataSourceName = ResTableFullNameWrapper.GetSkillFullName(cardName, skName);

            IResTable t = ResTableContainer.Instance("skill_res");
            string[] res = t.GetRowAll(dataSourceName);

            if (res != null)
            {
                // Columns 1, 16, 17 and 27 are not read; the row needs at least 45 entries, or
                // indexing res[44] throws.
                mBodyActionResources = ResTableFullNameWrapper.AjustActionFullName(res[0]);
                mFxHeadPrefabName = res[2];
                mFxBodyPrefabName = res[3];
                mFxLFootPrefabName = res[4];
                mFxRFootPrefabName = res[5];
                mLaunchCameraShake = res[6];
                mLaunchCameraShakePercent = LocalUtils.Utils.TryParse(res[7], 0f);
                mSkActionName = ResTableFullNameWrapper.AjustActionFullName(res[8]);
                mSkActionFxName = res[9];
                mSkActionBodyFxName = res[10];
                mSkActionLFootFxName = res[11];
                mSkActionRFootFxName = res[12];
                mSkActionCameraShake = res[13];
                mSkActionCameraShakePercent = LocalUtils.Utils.TryParse(res[14], 0f);
                mBodyMeshMatName = res[15];

                mHitFxPrefabName = res[18];
                mHitCameraShake = res[19];
                mHitCameraShakePercent = LocalUtils.Utils.TryParse(res[20], 0f);
                mHitBodyFxPrefabName = res[21];
                mAreaBodyFxPrefabName = res[22];
                mFootFxPrefabName = res[23];
                mLauchFxAngleDir = res[24];
                mLauchFxSpeedPercent = LocalUtils.Utils.TryParse(res[25], 0f);

                // A non-numeric column 26 falls back to 0 before the cast to DieType.
                int dieTypeInt;
                if (!int.TryParse(res[26], out dieTypeInt))
                {
                    dieTypeInt = 0;
                }
                mDieHitType = (DieType)(dieTypeInt);
                mDieHitTime = LocalUtils.Utils.TryParse(res[28], 0f);
                // Column 29 is read only when the die hit time is positive; otherwise mDieHitSpeed
                // keeps its default of 0.
                if (mDieHitTime > 0)
                {
                    mDieHitSpeed = LocalUtils.Utils.TryParse(res[29], 0f);
                }

                // Only scope type 3 reads column 30 and creates a collider object, which
                // createColider parents to mSoldier.
                if (mSkillData.scopeType == 3)
                {
                    mBodyColliderName = res[30];
                    mSkillCollider = createColider(mBodyColliderName);
                }

                mPassiveCameraShakeRes = res[31];
                mBodyCircleSFXPrefab = res[32];
                mBodyActionFxPrefabName = res[33];
                mBodyActionBoxX = LocalUtils.Utils.TryParse(res[34], 3f);
                mBodyActionBoxY = LocalUtils.Utils.TryParse(res[35], 0.3f);
                mBodyActionBoxZ = LocalUtils.Utils.TryParse(res[36], 5f);
                mBodyActionOffX = LocalUtils.Utils.TryParse(res[37], 3f);
                mBodyActionOffY = LocalUtils.Utils.TryParse(res[38], 0.5f);
                mBuffActionFxName = res[39];

                mBuffActionHit = new string[4];
                for (int i = 0; i < 4; ++i)
                {
                    mBuffActionHit[i] = res[40 + i];
                }

                mBodyMeshName = res[44];

                PreLoadResource();
            }

            mBootTime = mSkillData.bootTime;
            mHitReactionPeriod = 2f;
            mHitReactionWeakTime = 0.3f;
            mHitReactionRadius = 0;
            mHitReactionType = HitReactionType.STAND;
            // Entries are (id, value, value2) triples, or quadruples for multi-stage skills, whose
            // fourth element is skipped here. For entry 61 with values (1500, 0), the period
            // becomes 1.5 and the type HURT.
            for (int i = 0, iCnt = mSkillData.debuffs.Count, res_offset = mSkillData.IsMultiStage ? 4 : 3; i < iCnt; i += res_offset)
            {
                int d = mSkillData.debuffs[i];
                switch (d)
                {
                    // Id 60 sets radius and weak time without touching the type; later entries
                    // overwrite earlier ones, so the last matching entry wins.
                    case 60:
                        {
                            mHitReactionRadius = Buffs.NormalizeDebuffPercent(mSkillData.debuffs[i + 1]);
                            mHitReactionWeakTime = Buffs.NormalizeDebuffPercent(mSkillData.debuffs[i + 2]);
                            break;
                        }
                    case 61:
                        {
                            mHitReactionPeriod = Buffs.NormalizeDebuffPercent(mSkillData.debuffs[i + 1]);
                            mHitReactionType = mSkillData.debuffs[i + 2] == 0 ? HitReactionType.HURT : HitReactionType.GROUND_BURST_HURT;
                            break;
                        }
                    // Ids 62 and 63 set both type and radius; (63, 2000) gives GROUND with radius
                    // 2.
                    case 62:
                        {
                            mHitReactionType = HitReactionType.SKY;
                            mHitReactionRadius = Buffs.NormalizeDebuffPercent(mSkillData.debuffs[i + 1]);
                            break;
                        }
                    case 63:
                        {
                            mHitReactionType = HitReactionType.GROUND;
                            mHitReactionRadius = Buffs.NormalizeDebuffPercent(mSkillData.debuffs[i + 1]);
                            break;
                        }

                    default:
                        break;
                }
                // An id that breaks the skill never subscribes here. An ability debuff subscribes
                // only when triggerType is 5, and Subscribe runs once per matching entry.
                if (SkillData.BuffIds.WillBreakSkill(mSkillData.debuffs[i]))
                {
                    hasBreakBuff = true;
                }
                else if (SkillData.BuffIds.IsAbilityDebuff(mSkillData.debuffs[i])
                        && mSkillData.triggerType == 5)
                {
                    MsgCenterT<int>.instance.Subscribe(114, AbilitySkill);
                    hasAbilityTrigger = true;
                }
            }

            // The comparison is with the enum's zero value, so a positive radius left by entry 60
            // alone, with the type still at that value, becomes HURT.
            if (mHitReactionRadius > 0 && mHitReactionType == 0)
            {
                mHitReactionType = HitReactionType.HURT;
            }

            // The subscriptions to messages 132 and 133 depend on this skill being the skill
            // manager's Active one at load time.
            if (mSoldier.skillManager.Active == this)
            {
                MsgCenterT<int>.instance.Subscribe(132, NormalBuffReleased);
                MsgCenterT<int>.instance.Subscribe(133, HandleSoldierDiePersistBuff);
            }
        }

        /// <summary>
        /// Frees what the constructor and LoadTable set up: the scope hint, the message
        /// subscriptions and the collider object.
        /// </summary>
        public void Release()
        {
            if (mScopeHint != null)
            {
                mScopeHint.Release();
            }

            if (hasAbilityTrigger)
            {
                MsgCenterT<int>.instance.Unsubscribe(114, AbilitySkill);
            }

            if (mSoldier.skillManager.Active == this)
            {
                MsgCenterT<int>.instance.Unsubscribe(132, NormalBuffReleased);
                MsgCenterT<int>.instance.Unsubscribe(133, HandleSoldierDiePersistBuff);
            }

            if (mSkillCollider != null)
            {
                LocalUtils.Utils.Free(mSkillCollider.gameObject);
            }
        }

        private void NormalBuffReleased(object arg)
        {
        }

        private void HandleSoldierDiePersistBuff(object arg)
        {
        }

        public void reportError(string info)
        {
            Debug.LogError(info + " skillName: " + name + " solider: " + mSoldier.name);
        }

        /// <summary>
        /// Records the launch time used by trigger type 4 and hides the collider object.
        /// </summary>
        public void Launch()
        {
            mCooldownTime = Time.time;

            if (mSkillCollider != null)
            {
                LocalUtils.Utils.SetActive(mSkillCollider.gameObject, false);
            }
        }

        /// <summary>
        /// True when the target's y lies strictly within effectDist of the owner's y, and always
        /// when effectDist is zero or below. With owner y 10 and distance 4, y 6 and y 14 fail and
        /// 13.9 passes.
        /// </summary>
        private bool InScreen(Soldier v)
        {
            if (mSkillData.effectDist <= 0)
            {
                return true;
            }

            return mSoldier.pos.y - mSkillData.effectDist < v.pos.y
                && v.pos.y < mSoldier.pos.y + mSkillData.effectDist;
        }

        /// <summary>
        /// Applies the same strict band test as InScreen to the enemy list; skills not aimed at
        /// enemies, or with no distance limit, pass at once, and an empty enemy list gives false.
        /// </summary>
        public bool anyTargetInScreen()
        {
            if (!mSkillData.TargetEnemy || mSkillData.effectDist <= 0)
            {
                return true;
            }

            float pos = mSoldier.pos.y;
            float bottom = pos - mSkillData.effectDist;
            float up = pos + mSkillData.effectDist;
            List<Soldier> enemy = SingletonBehaviour<LevelBehaviour>.instance.GetEnemyFormat(mSoldier.Camp);

            for (int i = enemy.Count - 1; i >= 0; --i)
            {
                if (bottom < enemy[i].pos.y)
                {
                    if (enemy[i].pos.y < up)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// All four conditions must hold. Because &amp;&amp; stops at the first false,
        /// TriggerTimePercent, which changes state for trigger types 5 and 6, runs only when the
        /// soldier is still and replay is not forbidden.
        /// </summary>
        public bool ShouldAutoTrigger()
        {
            return !mSoldier.isMoving && !mForbidPlayAgain && TriggerTimePercent() >= 1 && anyTargetInScreen();
        }

        /// <summary>
        /// Returns a readiness ratio clamped to 0..1, or 0 while delayed frames are pending. Type 1
        /// divides mTriggerTimePercent by triggerVal, 4 divides seconds since Launch by triggerVal,
        /// 5 is ready once, 6 compares initial against current life, and 7 compares stepElapData
        /// with ReadyTimePercent; any other type gives 0.
        /// </summary>
        public float TriggerTimePercent()
        {
            float res = 0f;

            if (mDelaySkillFramesCount > 0)
            {
                return res;
            }

            switch (mSkillData.triggerType)
            {
                case 1:
                    res = mTriggerTimePercent / mSkillData.triggerVal;
                    break;

                case 4:
                    {
                        // With triggerVal 8 and 6 seconds since Launch this gives 0.75; after 8
                        // seconds it clamps to 1.
                        res = (Time.time - mCooldownTime) / mSkillData.triggerVal;
                        break;
                    }

                case 5:
                    {
                        // The first call returns 1 and sets the flag, so every later call returns
                        // 0; calling this method only to read the value uses up the trigger.
                        if (!mAbilityTriggered)
                        {
                            res = 1f;
                            mAbilityTriggered = true;
                        }
                        break;
                    }

                case 6:
                    {
                        if (!bUseActionTrigger)
                        {
                            // Initial life × triggerVal percent ÷ current life: with initial 1000,
                            // triggerVal 50 and current 500, 1000 × 50 × 0.01 / 500 = 1, so it
                            // sets bUseActionTrigger, after which this type yields 0.
                            res = mSoldier.initialFightData.life * mSkillData.triggerVal * 0.01f / mSoldier.fightData.life;
                            if (res >= 1f)
                            {
                                bUseActionTrigger = true;
                            }
                        }
                        break;
                    }

                case 7:
                    {
                        // Strictly greater: equal values leave the result at 0.
                        if (mSoldier.stepElapData > ReadyTimePercent)
                        {
                            res = 1f;
                        }
                        break;
                    }
            }

            return Mathf.Clamp01(res);
        }

        /// <summary>
        /// Only the first call sets the flag and sends an empty argument array to the routine id
        /// bound to Cast in the constructor; later calls do nothing.
        /// </summary>
        public void ForbidePlayAgain()
        {
            if (!mForbidPlayAgain)
            {
                mForbidPlayAgain = true;
                mSoldier.SendMsgToAllPublicRoutine(delaySkillOperation, new object[0]);
            }
        }

        /// <summary>
        /// Computes an aim point from enemies by scope type: 5 averages valid enemies within
        /// effectDist in y, 8 averages whichever side holds more in-band enemies, and every other
        /// type returns (MaxValue, MaxValue).
        /// </summary>
        private Vector2 CollectAreas(int scopeType)
        {
            List<Soldier> enemy = SingletonBehaviour<LevelBehaviour>.instance.GetEnemyFormat(mSoldier.Camp);
            Vector2 pos = Vector2.zero;
            switch (scopeType)
            {
                case 5:
                    {
                        int cnt = 0;
                        for (int i = 0; i < enemy.Count; ++i)
                        {
                            if (Soldier.ValueValid(enemy[i]))
                            {
                                float dy = Mathf.Abs(enemy[i].pos.y - mSoldier.pos.y);
                                // Inclusive here, unlike the strict band in InScreen; an
                                // effectDist of 0 keeps only enemies at exactly the owner's y.
                                if (dy <= mSkillData.effectDist)
                                {
                                    ++cnt;
                                    pos += enemy[i].pos;
                                }
                            }
                        }

                        // No enemy in range yields Vector2.zero, not the MaxValue pair returned
                        // for the other scope types.
                        return (cnt > 0) ? (pos / cnt) : Vector2.zero;
                    }

                case 8:
                    {
                        int front_cnt = 0;
                        int back_cnt = 0;
                        Vector2 front_pos = Vector2.zero;
                        Vector2 back_pos = Vector2.zero;
                        for (int i = enemy.Count - 1; i >= 0; --i)
                        {
                            if (InScreen(enemy[i]))
                            {
                                if (enemy[i].pos.y >= mSoldier.pos.y)
                                {
                                    ++front_cnt;
                                    front_pos += enemy[i].pos;
                                }
                                else
                                {
                                    ++back_cnt;
                                    back_pos += enemy[i].pos;
                                }
                            }
                        }

                        // Ties go to the front side, which counts enemies at or ahead of the
                        // owner's y. With no enemies this returns the zero front_pos; the back
                        // branch runs only when back_cnt exceeds front_cnt, so it never divides by
                        // 0. Fronts at (0,5) and (2,7) with one back enemy give (1,6).
                        return (front_cnt >= back_cnt) ? ((front_cnt <= 0) ? front_pos : (front_pos / front_cnt)) : (back_pos / back_cnt);
                    }

                case 6:
                case 7:
                default:
                    return new Vector2(float.MaxValue, float.MaxValue);
            }
        }

        /// <summary>
        /// Compares squared distances, which order enemies the same as distances; the backward scan
        /// with strict less-than keeps the higher index on ties, and an empty list gives null.
        /// </summary>
        private Soldier DefaultSearchClosest(List<Soldier> enemy)
        {
            Soldier targetOrFalse = null;
            float targetDist = float.MaxValue;
            for (int i = enemy.Count - 1; i >= 0; --i)
            {
                float dist = (enemy[i].pos - mSoldier.pos).sqrMagnitude;
                if (dist < targetDist)
                {
                    targetDist = dist;
                    targetOrFalse = enemy[i];
                }
            }

            return targetOrFalse;
        }

        /// <summary>
        /// Chooses a lock target from the enemy list by lockType; unlisted types return null.
        /// </summary>
        private Soldier SearchLockTarget2(Soldier highestLock)
        {
            List<Soldier> enemy = SingletonBehaviour<LevelBehaviour>.instance.GetEnemyFormat(mSoldier.Camp);
            Soldier targetOrFalse = null;
            switch (mSkillData.lockType)
            {
                // lowest life
                case 2:
                    {
                        float minLifePercent = float.MaxValue;
                        for (int i = enemy.Count - 1; i >= 0; --i)
                        {
                            // The float cast makes the ratio fractional; a soldier at 300 of 1000
                            // life scores 0.3 and beats one at 600 of 1500, which scores 0.4.
                            float lifePercent = (float)(enemy[i].fightData.life) / enemy[i].initialFightData.life;
                            if (lifePercent < minLifePercent)
                            {
                                minLifePercent = lifePercent;
                                targetOrFalse = enemy[i];
                            }
                        }

                        break;
                    }

                // search cloest front
                case 3:
                    {
                        float targetDist = float.MaxValue;
                        for (int i = enemy.Count - 1; i >= 0; --i)
                        {
                            // Nearest enemy with AmIOnFront set; when none is, the nearest of all
                            // enemies is used.
                            if (enemy[i].AmIOnFront)
                            {
                                float dist = (enemy[i].pos - mSoldier.pos).sqrMagnitude;
                                if (dist < targetDist)
                                {
                                    targetDist = dist;
                                    targetOrFalse = enemy[i];
                                }
                            }
                        }

                        if (targetOrFalse == null)
                        {
                            targetOrFalse = DefaultSearchClosest(enemy);
                        }

                        break;
                    }

                // default search cloest
                case 4:
                    targetOrFalse = DefaultSearchClosest(enemy);
                    break;

                case 6:
                    // Uses the caller's highestLock when given, otherwise the closest enemy.
                    targetOrFalse = (highestLock != null) ? highestLock : DefaultSearchClosest(enemy);
                    break;

                case 7:
                    // Type 7 picks a random enemy. Range with an int upper bound excludes that
                    // bound, and an empty list gives null.
                    targetOrFalse = enemy.Count > 0 ? enemy[UnityEngine.Random.Range(0, enemy.Count)] : null;
                    break;
            }

            return targetOrFalse;
        }

        /// <summary>
        /// True only for a valid owner with pending delayed frames; WaitFrames and
        /// DeactiveWhenNotInShowSkillTime rely on the same count.
        /// </summary>
        public bool Playable()
        {
            return Soldier.ValueValid(mSoldier) && mDelaySkillFramesCount > 0;
        }

        private bool trigggerSkActionHitDamage(UnityEngine.AnimationState state)
        {
            return Playable();
        }

        /// <summary>
        /// Passed to PlayFX as a predicate; true once mReadyDeactive is set or the owner no longer
        /// passes ValueValid.
        /// </summary>
        private bool QueryToDieIn()
        {
            return mReadyDeactive || !Soldier.ValueValid(mSoldier);
        }

        /// <summary>
        /// Used as the checker for flat_to_target effects that request material checks; true when
        /// the skill is hidden or not playable.
        /// </summary>
        private bool DeactiveWhenNotInShowSkillTime()
        {
            return !mVisible || !Playable();
        }

        private void DelayFramesCount()
        {
            --mDelaySkillFramesCount;
        }

        /// <summary>
        /// Counts time down once per FixedUpdate, by AtkSpeed when scaled or by 1 otherwise, so
        /// time is measured in fixed steps, not seconds; steps where AtkSpeed is NaN do not count.
        /// The callback runs only if delayed frames are still pending at the end. Time 10 with
        /// AtkSpeed 2 ends after 5 steps.
        /// </summary>
        private IEnumerator WaitFrames(float time, Action f, bool bScaleFlight)
        {
            while (time > 0)
            {
                yield return new WaitForFixedUpdate();
                if (!LocalUtils.Utils.IsNan(mSoldier.AtkSpeed))
                {
                    time -= bScaleFlight ? mSoldier.AtkSpeed : 1;
                }
            }

            if (mDelaySkillFramesCount > 0)
            {
                f.Invoke();
            }
        }

        /// <summary>
        /// The coroutine runs on the owner, so the wait stops if the owner's GameObject is
        /// deactivated or destroyed.
        /// </summary>
        private void StartWaitFrames(float time, Action f, bool bScaleFlight)
        {
            mSoldier.StartCoroutine(WaitFrames(time, f, bScaleFlight));
        }

        /// <summary>
        /// State 2 delays a hit, 1 a start, and 5 or 6 a stop, each by context steps; other states
        /// start nothing. The lambda captures sender and passes it to the callback when it fires.
        /// </summary>
        private void DelaySkill(int state, Soldier sender, float context, bool bScaleFlight)
        {
            switch (state)
            {
                case 2:
                    StartWaitFrames(context, () => { OnDelayedHit(sender); }, bScaleFlight);
                    break;

                case 1:
                    StartWaitFrames(context, () => { OnDelayedStart(sender); }, bScaleFlight);
                    break;

                case 5:
                case 6:
                    StartWaitFrames(context, () => { OnDelayedStop(sender); }, bScaleFlight);
                    break;
            }
        }

        private void hitSkActionBuffHit()
        {
            this.HandleBuffTarget(AddEnBuffToTarget, false);
        }

        /// <summary>
        /// id is the index of a four-element enbuff entry: [id] is the target type read by
        /// HandleBuffTarget, [id + 1] the buff id, [id + 2] the context, and [id + 3] the time
        /// argument scaled by 0.001, so 2500 becomes 2.5.
        /// </summary>
        private void AddEnBuffToTarget(Soldier s_t, Skill s_skill, int id, Soldier t)
        {
            t.buffs.AddBuff(s_skill.mSkillData.enbuffs[id + 1], s_t, s_skill,
                s_skill.mSkillData.enbuffs[id + 2], s_skill.mSkillData.enbuffs[id + 3] * 0.001f);
            s_skill.sendBuffFyi(t);
        }

        /// <summary>
        /// Runs SetMinLifeContext over every soldier, starting from no soldier and float.MaxValue,
        /// and returns whatever the searcher settles on, or null for an empty list; bMax and bLeft
        /// go straight into its fields.
        /// </summary>
        private Soldier FindMinLifeSoldier(List<Soldier> soldiers, bool bMax, bool bLeft)
        {
            MinLifeSoldierSearcher mp = new MinLifeSoldierSearcher
            {
                mMax = bMax,
                mLeft = bLeft,
                mSoldier = null,
                mVal = float.MaxValue
            };
            soldiers.ForEach(mp.SetMinLifeContext);
            return mp.mSoldier;
        }

        /// <summary>
        /// Walks the enbuffs entries and calls onTarget for each soldier picked by an entry's
        /// target type, choosing from GetSelfFormat for the owner's camp. Entries are four elements
        /// long, or five when stateFunc is set on a multi-stage skill, the fifth holding the stage.
        /// </summary>
        private void HandleBuffTarget(Action<Soldier, Skill, int, Soldier> onTarget, bool stateFunc = false)
        {
            List<Soldier> enemy = SingletonBehaviour<LevelBehaviour>.instance.GetSelfFormat(mSoldier.Camp);

            int c = mSkillData.enbuffs.Count;
            bool skipNotCurrentStage = stateFunc && mSkillData.IsMultiStage;
            int res_step = skipNotCurrentStage ? 5 : 4;
            // targetId is the index of an entry's first element, not a buff id; AddEnBuffToTarget
            // reads the following elements from it.
            for (int targetId = 0; targetId < c; targetId += res_step)
            {
                if (skipNotCurrentStage)
                {
                    // Only entries whose stage element equals mStage - 1 run; with mStage 2, only
                    // stage 1 entries pass.
                    if (mSkillData.enbuffs[targetId + 4] != mStage - 1)
                    {
                        continue;
                    }
                }

                switch (mSkillData.enbuffs[targetId])
                {
                    // Type 1 targets the owner itself; type 4 targets every soldier in the list.
                    case 1:
                        onTarget(mSoldier, this, targetId, mSoldier);
                        continue;

                    case 4:
                        {
                            for (int i = 0; i < enemy.Count; ++i)
                            {
                                onTarget(mSoldier, this, targetId, enemy[i]);
                            }

                            continue;
                        }

                    // Type 2 takes every soldier not on the front, then tops up from front
                    // soldiers until two in total are reached. Three back soldiers give three
                    // targets; one back and three front give two.
                    case 2:
                        {
                            int bCnt = 0;
                            for (int i = 0; i < enemy.Count; ++i)
                            {
                                if (!enemy[i].AmIOnFront)
                                {
                                    ++bCnt;
                                    onTarget(mSoldier, this, targetId, enemy[i]);
                                }
                            }

                            if (bCnt < 2)
                            {
                                for (int i = 0; i < enemy.Count; ++i)
                                {
                                    if (enemy[i].AmIOnFront)
                                    {
                                        ++bCnt;
                                        onTarget(mSoldier, this, targetId, enemy[i]);
                                    }

                                    if (bCnt == 2)
                                    {
                                        break;
                                    }
                                }
                            }

                            continue;
                        }

                    // Mirror of type 2: all front soldiers first, then soldiers not on the front
                    // until the count reaches two.
                    case 3:
                        {
                            int bCnt = 0;
                            for (int i = 0; i < enemy.Count; ++i)
                            {
                                if (enemy[i].AmIOnFront)
                                {
                                    ++bCnt;
                                    onTarget(mSoldier, this, targetId, enemy[i]);
                                }
                            }

                            if (bCnt < 2)
                            {
                                for (int i = 0; i < enemy.Count; ++i)
                                {
                                    if (!enemy[i].AmIOnFront)
                                    {
                                        ++bCnt;
                                        onTarget(mSoldier, this, targetId, enemy[i]);
                                    }

                                    if (bCnt == 2)
                                    {
                                        break;
                                    }
                                }
                            }

                            continue;
                        }

                    // Type 5 searches with bMax false and bLeft true and plays the impact effect
                    // on the pick; types 7 and 8 also show the effect, with other flags.
                    case 5:
                        {
                            Soldier p = FindMinLifeSoldier(enemy, false, true);
                            if (p != null)
                            {
                                onTarget(mSoldier, this, targetId, p);
                                ShowImpactFx(p);
                            }

                            continue;
                        }

                    // Type 6 hits one randomly drawn soldier; an empty list does nothing.
                    case 6:
                        {
                            if (enemy.Count > 0)
                            {
                                Soldier p = enemy[UnityEngine.Random.Range(0, enemy.Count)];
                                onTarget(mSoldier, this, targetId, p);
                            }
                            continue;
                        }

                    // Type 7 counts soldiers through MaxOrMinValNSoldierSearcher: a count of
                    // exactly 1 takes the only soldier when the list holds one entry, or searches
                    // with bMax true otherwise; any other count searches with both flags false.
                    case 7:
                        {
                            MaxOrMinValNSoldierSearcher mp = new MaxOrMinValNSoldierSearcher
                            {
                                mCount = 0
                            };
                            enemy.ForEach(mp.SetMaxOrMinValNSoldierCountAndSoldier);
                            Soldier targetOrFalse = null;
                            if (mp.mCount == 1)
                            {
                                if (enemy.Count == 1)
                                {
                                    targetOrFalse = enemy[0];
                                }
                                else
                                {
                                    targetOrFalse = FindMinLifeSoldier(enemy, true, false);
                                }
                            }
                            else
                            {
                                targetOrFalse = FindMinLifeSoldier(enemy, false, false);
                            }

                            if (targetOrFalse != null)
                            {
                                onTarget(mSoldier, this, targetId, targetOrFalse);
                                ShowImpactFx(targetOrFalse);
                            }
                            continue;
                        }

                    case 8:
                        {
                            Soldier p = FindMinLifeSoldier(enemy, false, false);
                            if (p != null)
                            {
                                onTarget(mSoldier, this, targetId, p);
                                ShowImpactFx(p);
                            }
                            continue;
                        }

                    // Unlisted types are logged through reportError, and the loop moves on to the
                    // next entry.
                    default:
                        reportError("unsupport buff target type " + mSkillData.enbuffs[targetId]);
                        break;
                }
            }
        }

        /// <summary>
        /// Moves either the owner, when target is null, or the target along two parabola halves
        /// over time fixed steps, updating the owner's locator and rotation each step, then hits
        /// the target if there is one.
        /// </summary>
        private IEnumerator actionFlyToTarget(Soldier target, UnityEngine.Vector2 targetPos, float targetHeight, float time, int direction)
        {
            // 0 - left, 1 - right, other - auto
            if (direction != 0 && direction != 1)
            {
                // The automatic choice is left (0) when the target x is less than the owner's
                // local x, else right (1).
                direction = targetPos.x < mSoldier.transform.localPosition.x_2d().x ? 0 : 1;
            }
            Transform mTransUsed;
            UnityEngine.Vector2 speedDelta;
            UnityEngine.Vector2 posDelta;
            Vector2 tarPosDelta;
            Action<Soldier> curTriggerFunc;
            // Without a target the owner moves, speedDelta stays zero so the join point is not
            // pulled back, and trail effects get the owner's fly-buff callback.
            if (target == null)
            {
                mTransUsed = mSoldier.transform;
                posDelta = UnityEngine.Vector2.zero;
                speedDelta = UnityEngine.Vector2.zero;
                curTriggerFunc = mSoldier.PlayFlyBuffSkillFyi;
                tarPosDelta = targetPos;
            }
            else
            {
                mTransUsed = target.transform;
                curTriggerFunc = target.PlayDebuffSkillFyi;
                // The target's offset is added to the aim point, and speedDelta becomes the unit
                // direction from the owner toward it.
                tarPosDelta = targetPos + target.offset;
                speedDelta = tarPosDelta - mSoldier.transform.localPosition.x_2d();
                speedDelta.Normalize();
            }

            // Locator and trail effects follow the transform from parabolaTargetLocator, not the
            // moving transform itself.
            Transform mTransEff = mSoldier.HandleOwnerPoint(mSkillData.parabolaTargetLocator);
            PointParabola curP0 = default(PointParabola);
            curP0.mHeight = targetHeight;
            PointParabola p0 = curP0;
            PointParabola curP1 = default(PointParabola);
            curP1.mHeight = targetHeight;
            PointParabola p1 = curP1;
            UnityEngine.Vector2 fx = tarPosDelta - mTransUsed.localPosition.x_2d();
            fx.Normalize();

            // left to right
            if (direction == 1)
            {
                p0.mStart = mSoldier.HandleOwnerPoint(mSkillData.parabolaStartLocator).localPosition.x_2d();
                p0.mEnd = tarPosDelta;
                p1.mStart = tarPosDelta;
                p1.mEnd = p0.mStart;
            }
            else
            {
                p1.mEnd = mSoldier.HandleOwnerPoint(mSkillData.parabolaStartLocator).localPosition.x_2d();
                p0.mEnd = tarPosDelta;
                p1.mStart = tarPosDelta;
                p0.mStart = p1.mEnd;
            }

            // The end of the first half is pulled back along fx by TRANS_FLY_SPEED_SCALE times
            // speedDelta, and the second half starts there so the path stays joined.
            p0.mEnd = p0.mEnd - fx * (SkillData.TRANS_FLY_SPEED_SCALE * speedDelta);
            p1.mStart = p0.mEnd;

            // t grows by 1/time per fixed step, so time is a step count: time 20 gives a step of
            // 0.05, about ten steps on each half.
            float step = 1f / time; // adjust normalized t
            SkillExtTrailParam pbTrailDown = new SkillExtTrailParam
            {
                target = target,
                pbTrailDown = true
            };

            SkillExtTrailParam mSkillDataTrailUp = new SkillExtTrailParam
            {
                target = target,
                pbTrailDown = false
            };

            float t = 0f;
            while (t < 0.5f)
            {
                mSoldier.resetFlyCtrl();
                t += step;

                // p0 and p1 both receive the same t that runs from 0 to 1 across both loops, so p0
                // is sampled below 0.5 and p1 from there to 1.
                mTransUsed.localPosition = p0.Evaluate(t);
                mSoldier.SetLocator(mTransEff.localPosition.x_2d());

                this.set_move_rotation(p0, t);
                if (mSkillData.parabolaTrailFxDown != null)
                {
                    SingletonBehaviour<FXManager>.instance.AddSkillExtTrail(mSkillData.parabolaTrailFxDown, mTransEff, curTriggerFunc, pbTrailDown, true);
                }
                yield return new WaitForFixedUpdate();
            }

            while (t < 1f)
            {
                mSoldier.resetFlyCtrl();
                t += step;

                mTransUsed.localPosition = p1.Evaluate(t);
                mSoldier.SetLocator(mTransEff.localPosition.x_2d());

                this.set_move_rotation(p1, t);
                if (!string.IsNullOrEmpty(mSkillData.parabolaTrailFxUp))
                {
                    SingletonBehaviour<FXManager>.instance.AddSkillExtTrail(mSkillData.parabolaTrailFxUp, mTransEff, curTriggerFunc, mSkillDataTrailUp, true);
                }
                yield return new WaitForFixedUpdate();
            }

            // After landing, the targeted list is replaced by just this target before hitTarget
            // runs.
            if (target != null)
            {
                mSoldier.mTargeted.Clear();
                mSoldier.mTargeted.Add(target);
                mSoldier.hitTarget(true);
            }
        }

        /// <summary>
        /// Plays an effect on trans and drives its shader UV time at 1/duration per unit, scaled by
        /// 1/Intensity and by AtkSpeed when that is non-zero. Duration 2 gives a UV speed of 0.5;
        /// Intensity 2 and AtkSpeed 1.5 give 0.5 × 1.5 = 0.75. needCheckMaterial adds
        /// DeactiveWhenNotInShowSkillTime as the checker.
        /// </summary>
        private void flat_to_target(string effPrefabPath, Transform trans, float duration, bool needCheckMaterial)
        {
            System.Func<bool> checker;
            if (needCheckMaterial)
            {
                checker = DeactiveWhenNotInShowSkillTime;
            }
            else
            {
                checker = null;
            }
            float v_uv_speed = 1f / duration;
            float activeIntensity = 1f / SingletonBehaviour<InitBehaviour>.instance.Intensity;
            float accumTime = 0f;

            GameObject o = SingletonBehaviour<FXManager>.instance.PlayFX(effPrefabPath, trans, (obj, mList) =>
            {
                // update shader uv time
                (new LocalUtils.TimeScroll(mList, s => accumTime + s * v_uv_speed,
                    () => mSoldier.AtkSpeed == 0f ? activeIntensity : (activeIntensity * mSoldier.AtkSpeed))).stamp();
            }, checker, () =>
            {
            }, true);
        }

        /// <summary>
        /// Callback for the action effect: copies the owner's rotation so the effect faces the same
        /// way.
        /// </summary>
        private void createHeadBodyAndFootFXForSkAction(GameObject obj, List<ParticleSystem> mList)
        {
            obj.transform.rotation = mSoldier.transform.rotation;
        }

        /// <summary>
        /// Plays the buff-hit effect selected by hitActionFramesCount, then the buff action, skill
        /// action, body and foot effects whose names are set, and finally the action camera shake.
        /// Values 0, 1, 2 and 16 map to mBuffActionHit slots 0 to 3.
        /// </summary>
        private void playActionFxForMissileSprite()
        {
            if (hitActionFramesCount < 20)
            {
                switch (hitActionFramesCount)
                {
                    case 0:
                        {
                            if (!string.IsNullOrEmpty(mBuffActionHit[0]))
                            {
                                GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mBuffActionHit[0], mSoldier.transform,
                                    QueryToDieIn, null);
                            }
                            break;
                        }

                    case 1:
                        {
                            if (!string.IsNullOrEmpty(mBuffActionHit[1]))
                            {
                                GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mBuffActionHit[1], mSoldier.transform,
                                    QueryToDieIn, null);
                            }
                            break;
                        }

                    case 2:
                        {
                            if (!string.IsNullOrEmpty(mBuffActionHit[2]))
                            {
                                GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mBuffActionHit[2], mSoldier.transform,
                                    QueryToDieIn, null);
                            }
                            break;
                        }

                    case 16:
                        {
                            if (!string.IsNullOrEmpty(mBuffActionHit[3]))
                            {
                                GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mBuffActionHit[3], mSoldier.transform,
                                    QueryToDieIn, null);
                            }
                            break;
                        }
                }
            }

            if (!string.IsNullOrEmpty(mBuffActionFxName))
            {
                // For trigger type 5 the buff action effect is played without the QueryToDieIn
                // predicate.
                if (mSkillData.triggerType == 5)
                {
                    GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mBuffActionFxName, mSoldier.transform, null, null);
                }
                else
                {
                    GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mBuffActionFxName, mSoldier.transform, QueryToDieIn, null);
                }
            }

            if (!string.IsNullOrEmpty(mSkActionFxName))
            {
                // The action effect is placed at the owner's world position rather than parented
                // to a bone, and its rotation is set by the callback.
                GameObject g = SingletonBehaviour<FXManager>.instance.PlayFX(mSkActionFxName, mSoldier.transform.position,
                        createHeadBodyAndFootFXForSkAction,
                        QueryToDieIn,
                        null,
                        false
                    );
            }

            if (!string.IsNullOrEmpty(mSkActionBodyFxName))
            {
                GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mSkActionBodyFxName, mSoldier.bodyBone,
                    QueryToDieIn, null);
            }

            if (!string.IsNullOrEmpty(mSkActionLFootFxName))
            {
                GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mSkActionLFootFxName, mSoldier.footL,
                    QueryToDieIn, null);
            }

            if (!string.IsNullOrEmpty(mSkActionRFootFxName))
            {
                GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mSkActionRFootFxName, mSoldier.footR,
                    QueryToDieIn, null);
            }

            Soldier.DispatchShake(mSoldier.sound, mSkActionCameraShake, mSkActionCameraShakePercent);
        }

        /// <summary>
        /// Each named launch effect goes through flat_to_target with material checks on, using the
        /// argument as the UV duration.
        /// </summary>
        private void playEffectsForLauched(float userPassiveFunc)
        {
            if (!string.IsNullOrEmpty(mFxHeadPrefabName))
            {
                flat_to_target(mFxHeadPrefabName, mSoldier.transform, userPassiveFunc, true);
            }

            if (!string.IsNullOrEmpty(mFxBodyPrefabName))
            {
                flat_to_target(mFxBodyPrefabName, mSoldier.bodyBone, userPassiveFunc, true);
            }

            if (!string.IsNullOrEmpty(mFxLFootPrefabName))
            {
                flat_to_target(mFxLFootPrefabName, mSoldier.footL, userPassiveFunc, true);
            }

            if (!string.IsNullOrEmpty(mFxRFootPrefabName))
            {
                flat_to_target(mFxRFootPrefabName, mSoldier.footR, userPassiveFunc, true);
            }
        }

        /// <summary>
        /// World-position skills fly the owner to mTargetPos, with height 0 when
        /// cannotFlyTarget_life is set and 1 step when madeFlyTime is 1 or less, else the argument
        /// divided by madeFlyTime. mLauchFxAngleDir must hold an integer string, or int.Parse
        /// throws. Otherwise hit body and foot effects start without material checks.
        /// </summary>
        private IEnumerator createFxAndFly2Target(float userHitReactionCameraShakeFX)
        {
            if (mSkillData.madeBodyFxWorldPos)
            {
                // Yielding the nested IEnumerator runs it inside this coroutine, so this coroutine
                // ends only after the flight.
                yield return actionFlyToTarget(null, mTargetPos,
            mSkillData.cannotFlyTarget_life ? 0 : mSoldier.HandleHeightByAutoCalcPassive(mTargetPos),
            mSkillData.madeFlyTime <= 1 ? 1 : (userHitReactionCameraShakeFX / mSkillData.madeFlyTime),
            int.Parse(mLauchFxAngleDir));
            }
            else
            {
                if (!string.IsNullOrEmpty(mHitBodyFxPrefabName))
                {
                    flat_to_target(mHitBodyFxPrefabName, mSoldier.transform, userHitReactionCameraShakeFX, false);
                }

                if (!string.IsNullOrEmpty(mHitBodyFxPrefabName))
                {
                    flat_to_target(mHitBodyFxPrefabName, mSoldier.bodyBone, userHitReactionCameraShakeFX, false);
                }

                if (!string.IsNullOrEmpty(mFootFxPrefabName))
                {
                    flat_to_target(mFootFxPrefabName, mSoldier.footL, userHitReactionCameraShakeFX, false);
                }

                if (!string.IsNullOrEmpty(mFootFxPrefabName))
                {
                    flat_to_target(mFootFxPrefabName, mSoldier.footR, userHitReactionCameraShakeFX, false);
                }
            }
        }

        /// <summary>
        /// A duration of exactly 1 plays the four launch effects directly; otherwise bFlat picks
        /// UV-driven effects, and without it a coroutine may fly the owner. The camera shake always
        /// follows, without a percent for world colliders.
        /// </summary>
        private void playLaunchEffects(float duration, bool bFlat)
        {
            if (duration == 1f)
            {
                if (!string.IsNullOrEmpty(mFxHeadPrefabName))
                {
                    GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mFxHeadPrefabName, mSoldier.transform,
                        QueryToDieIn, null);
                }

                if (!string.IsNullOrEmpty(mFxBodyPrefabName))
                {
                    GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mFxBodyPrefabName, mSoldier.bodyBone,
                        QueryToDieIn, null);
                }

                if (!string.IsNullOrEmpty(mFxLFootPrefabName))
                {
                    GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mFxLFootPrefabName, mSoldier.footL,
                        QueryToDieIn, null);
                }

                if (!string.IsNullOrEmpty(mFxRFootPrefabName))
                {
                    GameObject obj = SingletonBehaviour<FXManager>.instance.PlayFX(mFxRFootPrefabName, mSoldier.footR,
                        QueryToDieIn, null);
                }
            }
            else if (bFlat)
            {
                playEffectsForLauched(duration);
            }
            else
            {
                mSoldier.StartCoroutine(createFxAndFly2Target(duration));
            }

            if (mIsWorldFlyBinder)
            {
                Soldier.DispatchShake(mSoldier.sound, mLaunchCameraShake);
            }
            else
            {
                Soldier.DispatchShake(mSoldier.sound, mLaunchCameraShake, mLaunchCameraShakePercent);
            }
            mSoldier.mSkillDbg_triggerBreakSkill1.Launch();
        }

        /// <summary>
        /// Moves the range box to the two pivots, then rebuilds mBoxScopeTargets from enemies whose
        /// circle of character radius meets the box; it needs scope type 5 or 6, since only those
        /// create the box and list.
        /// </summary>
        private void resizeWorldPos(Vector2 left, Vector2 right)
        {
            mBoxScope.SetPivot(left, right);
            List<Soldier> enemy = SingletonBehaviour<LevelBehaviour>.instance.GetEnemyFormat(mSoldier.Camp);

            mBoxScopeTargets.Clear();
            for (int i = 0; i < enemy.Count; ++i)
            {
                if (mBoxScope.IsCircleInterBox(enemy[i].pos, enemy[i].character.radius))
                {
                    mBoxScopeTargets.Add(enemy[i]);
                }
            }
        }

        // 指定位置创建技能效果
        private void createFxAtWorldPos(UnityEngine.Vector3 tarPos)
        {
            // The y of tarPos becomes world z and height is fixed at 0, so a point (3, 7)
            // assembles at (3, 0, 7).
            if (!string.IsNullOrEmpty(mHitFxPrefabName))
            {
                SingletonBehaviour<FXManager>.instance.Assemble(mHitFxPrefabName, new UnityEngine.Vector3(tarPos.x, 0f, tarPos.y));
            }
        }
    }
}
