/*
 * Soldier is a battlefield unit component that builds itself from WarriorData and resource tables,
 * then serves the fight logic with target searches, range checks, damage filtering and position
 * sync. A new unit goes through Create(data, camp), which builds the model and calls Construct.
 * Construct reads the job and actor tables, runs AtkStateAnimeStandard to register animations and
 * sounds and derive attackInterval, then builds the combat ability, character controller, hit
 * trigger, weapons, effects and skills. A pooled unit is reset by ReturnToPool and reinitialised
 * by the Create(GameObject, WarriorData) overload. Buff state feeds the derived flags IsKinematic,
 * Controlled and isStepping, and myPosition mirrors the transform's XZ position for every distance
 * query.
 */
using System;
using LocalUtils;
using UnityEngine;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;
using Quaternion = UnityEngine.Quaternion;

using Mathf = UnityEngine.Mathf;
using Time = UnityEngine.Time;

public sealed partial class Soldier : AnimationBehaviour
{
    private const float SingleMeleeAttackTime = 0.1f;
    /// <summary>
    /// Construct starts its search for melee columns at this index and counts down until it finds a
    /// filled start-frame column.
    /// </summary>
    private const int DefaultMeleeAttackCount = 4;
    private const int DefaultMeleeAttackFrame = 4;

    private const float DefaultStepBehindInterval = 2f;
    private const float DefaultStepBehindBreakChance = 0.05f;
    private const float DefaultStepBehindMultiplier = 2.5f;
    private const float DefaultFollowMultiplier = 1.3f;
    private const float DefaultRunMultiplier = 1.2f;

    private static readonly Vector4 knockRandomRatioVector = new Vector4(0.5176f, 1.0196f, 2f, 1.0000f);

    // update frame interval
    private EveryDeltaTime thinkingTimer;

    /// <summary>
    /// Set in Construct when either ranged speed is positive; ranged units skip animation index 1,
    /// never toggle weapons, and read rangeStartF instead of melee frames.
    /// </summary>
    private bool isRange;
    /// <summary>
    /// Start frame from the job table divided by 30, so 15 frames becomes 0.5.
    /// </summary>
    private float rangeStartF;
    private float rangeRadius;

    /// <summary>
    /// Number of melee phases found in the job table, and the length of meleeTestFrameArray.
    /// </summary>
    private int meleeStartFArrayLength = 0;
    /// <summary>
    /// One FrameTest per melee phase, built from the meleeNStartF and meleeNEndF columns.
    /// </summary>
    private FrameTest[] meleeTestFrameArray;
    /// <summary>
    /// Logical ground position as (x, z); CalcNextUnitForward and CalcStepUnitForward copy it from
    /// the transform, and every distance and direction query reads it.
    /// </summary>
    private Vector2 myPosition;
    /// <summary>
    /// Facing direction scaled by the clamped walk speed in SetPosition; its squared length sets
    /// the arrival threshold in CalcStepUnitForward.
    /// </summary>
    private Vector2 nextForward;
    private float mass;
    private float bodyRadius;
    /// <summary>
    /// Half of the data height; it is the character controller's center height and the y used by
    /// OverlapSphere and WallDetect.
    /// </summary>
    private float height;
    private SoldierSteer steer;
    private CharacterController character;

    // current fight data
    private FightData fightData;
    // initial fight data
    private FightData initialFightData;

    private CampType myCamp;
    private string myWarriorName;
    private float myAttackRange;
    private float myVisionRange;
    private FightMode myFightMode;

    private bool myIsMainBossRole;

    // FX bones
    private WeaponBinder leftWpnBinder;
    private WeaponBinder rightWpnBinder;
    /// <summary>
    /// CreateFX attaches effects to these bones; Construct's traversal assigns headBone, bodyBone
    /// and swordBone.
    /// </summary>
    private Transform rootBone;
    private Transform pelvisBone;
    private Transform bodyBone;
    private Transform headBone;
    private Transform neckBone;
    private Transform taBone;
    private Transform faLBone;
    private Transform faRBone;
    private Transform shBone;
    private Transform shZBone;
    private Transform wsBone;
    private Transform footL;
    private Transform footR;
    private Transform swordBone;

    // current speed.
    private float speed;
    private float posX;
    /// <summary>
    /// Seconds between attacks: twice the average attack animation length, or
    /// fightData.attackInterval if that is larger.
    /// </summary>
    private float attackInterval;
    private CombatAbility combatAbility;
    private BossInfo bossInfo;
    /// <summary>
    /// Set by GetSoundTime to 1 for two job names and 0 otherwise, and subtracted from every
    /// candidate score in the nearest-unit searches.
    /// </summary>
    private float soundTime;
    private Soldier prevKiller;
    private SkillManager skillManager;
    private bool isOutMeleeFrame;
    private bool isModel;
    private bool isPause;
    private Buffs buffs;
    private int prevRoadL;

    private AudioSource sound;
    private AudioSource speakS;
    private AudioSource speakM;
    private AudioClip[] sound_clip;
    private float[] sTime;
    private AudioClip[] audioClips;
    private float[] audioTimes;
    private DubManager dub;

    private AttackState attackState;
    private float floatingTimer;
    private int deathSeq;
    private int warriorSerialNumber;
    /// <summary>
    /// Shared by all soldiers and pre-incremented, so the first serial handed out is 1; pooling
    /// does not reset it.
    /// </summary>
    private static int Global_SerialNumber = 0;
    private HitListener hitListener;
    private bool isInMeleeFrame;
    private bool nIsArrive;
    private int astepCount;
    private float stepElapData;
    private ShaderType shaderType;
    private int stepIdentification;
    private bool hasRandomMove;
    private HitBySkillState hitSkillState;
    /// <summary>
    /// True only outside the three modes tested in Construct and only for a camp other than Player.
    /// </summary>
    private bool isNeedTP;
    private int quitedCount;
    private int entranceType;
    private int deathAnimaCnt;

    /// <summary>
    /// Written as 0–255 channel values and divided by 255 into Unity's 0–1 range.
    /// </summary>
    private static readonly Vector4 uiColorWWA = new Vector4(255, 224, 64, 100) / 255;
    private static readonly Vector4 uiColorWWAx04 = new Vector4(1f, 1f, 1f, 0.4f);
    private static readonly Vector4 uiColorWWW = new Vector4(0.3f, 0.3f, 0.3f, 0f);
    private static readonly Vector4 uiColorNNN = Vector4.one;

    /// <summary>
    /// The getter clamps the stored value into [0, 8] and writes the clamp back, so a stored 10
    /// reads as 8 and stays 8 afterwards; the setter stores the raw value.
    /// </summary>
    private float  WALK_SPEED
    {
        get
        {
            if (_walkSpeed > 8)
                _walkSpeed = 8;
            if (_walkSpeed < 0)
                _walkSpeed = 0;
            return _walkSpeed;
        }
        set
        {
            _walkSpeed = value;
        }
    }
    private float _walkSpeed;
    /// <summary>
    /// Unlike WALK_SPEED, the getter clamps into [0.5, 2] without writing back, so a stored 3 reads
    /// as 2 but stays 3.
    /// </summary>
    private float RUN_MULTIPLIER 
    {
        get
        {
            if (_runMultiplier > 2)
                return 2f;
            if (_runMultiplier < 0.5f)
                return 0.5f;
            return _runMultiplier;
        }
        set
        {
            _runMultiplier = value;
        }
    }

    private float _runMultiplier;

    private Vector3 initialScale = Vector3.one;

    /// <summary>
    /// True only when all five hold: a mode and camp that need it, a non-None attack state, no
    /// random move, not kinematic, and IsShogun.
    /// </summary>
    private bool isStepping
    {
        get
        {
            return isNeedTP && attackState != AttackState.None && !hasRandomMove
                && !IsKinematic && IsShogun;
        }
    }

    /// <summary>
    /// Only the Knockdown buff counts here; Controlled joins it with IsKinematic.
    /// </summary>
    private bool IsKinematic2
    {
        get
        {
            return buffs.GetBuff((int)Buffs.State.Knockdown).IsActive;
        }
    }

    /// <summary>
    /// The unit counts as kinematic while airborne or floating from a skill hit, or while any of
    /// the Stun, three Turn, or Freeze buffs is active.
    /// </summary>
    private bool IsKinematic {
        get
        {
            return hitSkillState == HitBySkillState.Air || hitSkillState == HitBySkillState.Floating
                || buffs.GetBuff((int)Buffs.State.Stun).IsActive
                || buffs.GetBuff((int)Buffs.State.TurnForward).IsActive
                || buffs.GetBuff((int)Buffs.State.TurnLeft).IsActive
                || buffs.GetBuff((int)Buffs.State.TurnRight).IsActive
                || buffs.GetBuff((int)Buffs.State.Freeze).IsActive;
        }
    }

    private bool Controlled
    {
        get
        {
            return IsKinematic || IsKinematic2;
        }
    }

    private bool IsRandMove
    {
        get
        {
            return IsKinematic || hasRandomMove;
        }
    }

    private bool IsStunned {
        get
        {
            return IsKinematic;
        }
    }

    /// <summary>
    /// Requires no active Petrify buff and a true mainSoldier flag on the skill manager.
    /// </summary>
    private bool IsShogun
    {
        get
        {
            return !buffs.GetBuff((int)Buffs.State.Petrify).IsActive && skillManager.mainSoldier;
        }
    }

    private bool CanAstep
    {
        get
        {
            return !buffs.GetBuff((int)Buffs.State.Petrify).IsActive;
        }
    }

    /// <summary>
    /// Read on the target soldier by ValidBody and NearestEnemy2; true until the Die buff becomes
    /// active.
    /// </summary>
    private bool isEnemyAlive
    {
        get
        {
            return !buffs.GetBuff((int)Buffs.State.Die).IsActive;
        }
    }

    // if the level mode is pvp, the object belongs to the player's camp or is the main boss
    private bool isValidModelWhenPVPMode
    {
        get
        {
            return LevelBehaviour.instance.mode == LevelBehaviour.Mode.PVP || myCamp == CampType.Player || myIsMainBossRole;
        }
    }
    /// <summary>
    /// Only switches to the dissolve shader; state is left untouched.
    /// </summary>
    public void Disappear()
    {
        SetShader(ShaderType.Dissolve);
    }

    /// <summary>
    /// Order matters: Destroy ends with the Normal shader, and Disappear then sets Dissolve, so the
    /// recycled object keeps the dissolve shader; swapping the two calls would leave it Normal.
    /// </summary>
    public void ReturnToPool()
    {
        Destroy();
        Disappear();
        ObjectCache.instance.Recycle(gameObject);
    }

    /// <summary>
    /// Drops fight data, skills, buffs and per-fight flags so a pooled instance starts clean; the
    /// collider is enabled again by Create(GameObject, WarriorData).
    /// </summary>
    private void Destroy()
    {
        fightData = null;
        skillManager.Clear();
        buffs.ClearNew();
        OnOffWeapon(false);
        collider.enabled = false;
        character.enabled = false;

        deathSeq = 0;
        hitListener = null;
        isOutMeleeFrame = false;
        astepCount = 0;
        isInMeleeFrame = false;
        RUN_MULTIPLIER = 1f;
        hasRandomMove = false;
        hitSkillState = HitBySkillState.None;
        transform.localScale = initialScale;
        stepIdentification = 0;
        stepElapData = 0;
        nIsArrive = false;
        SetShader(ShaderType.Normal);
    }

    /// <summary>
    /// True for steps in [9, 9 + skill count): with 3 skills, 9, 10 and 11 match and 12 does not;
    /// with no skills nothing matches.
    /// </summary>
    private bool IsStepTypeDefault(int step)
    {
        int ast = skillManager.Count;
        return ast > 0 && 9 <= step && step < 9 + ast;
    }

    /// <summary>
    /// The skill manager and buffs must exist before Construct or the pooled Create overload runs,
    /// since both call skillManager.Setup and later code reads buffs.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Throttles Update's work to one pass every 0.05 seconds.
        thinkingTimer = new EveryDeltaTime(0.05f);
        steer = new SoldierSteer(this);
        skillManager = new SkillManager(this);

        BindRoutine(RoutineId_Soldier.A, IdleRoutine, true);
        BindRoutine(RoutineId_Soldier.C, AttackRoutine, true);
        // The D routine ignores its id and passes only its arguments on to DieSelf.
        BindRoutine(RoutineId_Soldier.D, (id, args) => DieSelf(args), false);
        BindRoutine(RoutineId_Soldier.F, MoveRoutine, true);
        BindRoutine(RoutineId_Soldier.E, DetourRoutine, true);

        buffs = new Buffs(this);

        // 模型的网格部件，与 ModelWrapper.CreateModel3D 的选法相同
        adk = Utils.Find(transform, (n) => n.Contains("_all"));
        adl = Utils.Find(transform, (n) => n.Contains("_head"));
        adm = Utils.Find(transform, (n) => n.Contains("_body"));
    }
    /// <summary>
    /// Height is forced to 0, and forward is an XZ direction: forward (0, 1) with walk speed 3
    /// gives nextForward (0, 3).
    /// </summary>
    public void SetPosition(float posX, float posZ, Vector2 forward)
    {
        myPosition = new Vector2(posX, posZ);
        this.posX = posX;

        transform.position = new Vector3(posX, 0, posZ);
        transform.rotation = Quaternion.LookRotation(new Vector3(forward.x, 0, forward.y));

        nextForward = forward * WALK_SPEED;
    }

    /// <summary>
    /// Builds a fresh soldier from data and copies the source's camp, model flag, boss role, fight
    /// mode, position and facing, then puts it in the idle state.
    /// </summary>
    public static Soldier Clone(Soldier back, WarriorData data)
    {
        Soldier atkActor = Create(data, back.myCamp);
        atkActor.myCamp = back.myCamp;
        atkActor.isModel = back.isModel;
        if (back.myIsMainBossRole)
        {
            atkActor.SetCampType_BOSS();

        }
        atkActor.myFightMode = back.myFightMode;
        atkActor.SetPosition(back.myPosition.x, back.myPosition.y, back.Direction);
        atkActor.ReturnToIdleState();   // change to the idle state.
        // In the prologue mode this named unit is petrified instead of being announced, so no
        // OnSpawnSoldier message goes out for it.
        if (LevelBehaviour.instance.mode == LevelBehaviour.Mode.PVE_PROLOGUE
            && atkActor.name == "wujiang_bosszhangjiao")
        {
            atkActor.buffs.AddBuff((int)Buffs.State.Petrify, atkActor, null, 0f, 10000f);
        }
        else
            MsgCenterT<int>.instance.Broadcast((int)MsgType.OnSpawnSoldier, atkActor);
        return atkActor;
    }

    /// <summary>
    /// Reinitialises a pooled object that already carries a Soldier; it keeps the attackInterval
    /// from that object's earlier Construct and needs at least one HitListener among its children,
    /// inactive ones included.
    /// </summary>
    public static Soldier Create(UnityEngine.GameObject atkObj, WarriorData atkActor)
    {
        Soldier atkActorObj = atkObj.GetComponent<Soldier>();

        atkActorObj.collider.enabled = true;

        atkActorObj.fightData = FightData.Compute(atkActor.data);
        atkActorObj.initialFightData = FightData.Compute(atkActor.data);
        atkActorObj.combatAbility = CombatAbility.Create(atkActor.data, 1f / atkActorObj.attackInterval);
        atkActorObj.warriorSerialNumber = ++Global_SerialNumber;
        atkActorObj.skillManager.Setup(atkActor.skill, atkActor.mainSkillId);
        HitListener[] listeners = atkActorObj.GetComponentsInChildren<HitListener>(true);
        // Only the first listener found is used.
        atkActorObj.hitListener = listeners[0];
        atkActorObj.hitListener.rigidbody.isKinematic = true;
        atkActorObj.bossInfo.Hide();
        return atkActorObj;
    }

    /// <summary>
    /// The Soldier component is attached to the new model before Construct runs, so Construct can
    /// read its transform and add components.
    /// </summary>
    public static Soldier Create(WarriorData data, CampType camp)
    {
        UnityEngine.GameObject gameObject = ModelWrapper.CreateModel3D(data.warriorName, camp);
        PlaneShadow.Decorate(gameObject);
        Soldier soldier = DecorateBehaviour.Decorate<Soldier>(gameObject);
        soldier.Construct(data, camp);
        return soldier;
    }

    /// <summary>
    /// id indexes the parallel sound_clip and sTime arrays filled by AtkStateAnimeStandard; an
    /// empty slot plays nothing.
    /// </summary>
    private void PlaySoundSingle(int id)
    {
        setFx(sound, sound_clip[id], sTime[id]);
    }

    /// <summary>
    /// Replaces the source's clip, so a later call on the same source cuts off the earlier sound; a
    /// null clip leaves the source untouched.
    /// </summary>
    private static void setFx(UnityEngine.AudioSource source, UnityEngine.AudioClip clip, float time)
    {
        if (clip != null)
        {
            source.clip = clip;
            source.PlayDelayed(time);
        }
    }

    /// <summary>
    /// Looks the clip up in ObjectCache's shared objects; the explicit cast throws if that object
    /// is not an AudioClip.
    /// </summary>
    private static void setFx(UnityEngine.AudioSource source, string clipName, float time)
    {
        if (!string.IsNullOrEmpty(clipName))
        {
            UnityEngine.AudioClip clip = (UnityEngine.AudioClip)ObjectCache.instance.SharedObject(clipName);
            setFx(source, clip, time);
        }
    }

    /// <summary>
    /// PlayOneShot leaves the source's current clip playing, so these sounds can overlap.
    /// </summary>
    private static void setFx(UnityEngine.AudioSource source, string clipName)
    {
        if (!string.IsNullOrEmpty(clipName))
        {
            UnityEngine.AudioClip clip = (UnityEngine.AudioClip)ObjectCache.instance.SharedObject(clipName);
            if (clip != null)
            {
                source.PlayOneShot(clip);
            }
        }
    }
    private float GetSoundTime(string jobName)
    {
        if (jobName == "job19" || jobName == "job26")
            return 1.0f;
        else
            return 0f;
    }
    /// <summary>
    /// Fills every per-unit field from WarriorData and the resource tables. AtkStateAnimeStandard
    /// must run after fightData is computed and before combatAbility is built, because it reads
    /// fightData and sets attackInterval.
    /// </summary>
    private void Construct(WarriorData data, CampType camp)
    {
        LevelBehaviour.Mode mode = LevelBehaviour.instance.mode;
        IResTable table;
        int fxCount;
        string str;
        bool isEmpty;
        // Comparing the mode test with false negates it: PVP gives false for any camp, while any
        // other mode gives true for a non-player camp.
        isNeedTP = 
            (mode == LevelBehaviour.Mode.PVE_LIEZHUAN
            || mode == LevelBehaviour.Mode.PVP_TONGTIAN
            || mode == LevelBehaviour.Mode.PVP)
            == false
            && camp != CampType.Player;
        RUN_MULTIPLIER = 1f;
        myVisionRange = data.visionRange;
        myAttackRange = data.atkRange;
        bodyRadius = data.bodyRadius;
        mass = data.mass;
        // speed keeps the raw value, while later reads of WALK_SPEED clamp it to [0, 8].
        WALK_SPEED = speed = data.speed;
        name = data.warriorName;
        fightData = FightData.Compute(data.data);
        initialFightData = FightData.Compute(data.data);
        myIsMainBossRole = data.isMainBoss;

        table = ResTableContainer.Get("actor");
        // The job name keys the job, state and sound lookups that follow.
        myWarriorName = table.Get(this.name, "job");
        soundTime = GetSoundTime(myWarriorName);

        isRange = data.rangeSpeed1 > 0 || data.rangeSpeed3 > 0;
        AtkStateAnimeStandard(myWarriorName);

        if (isRange)
        {
            rangeStartF = ResTableFullNameWrapper.GetIntItem("job", myWarriorName, "range1StartF") / 30f;
            rangeRadius = data.rangeSpeed1;
        }
        else
        {
            // Counts down from 4 until meleeNStartF is filled: if only melee1–melee3 exist, melee4
            // is empty and the length becomes 3. fxCount stops the probing after 50 tries and logs
            // the bad key.
            meleeStartFArrayLength = DefaultMeleeAttackCount;
            fxCount = 0;
            while (true)
            {
                str = ResTableFullNameWrapper.GetItem("job", myWarriorName, string.Format("melee{0}StartF", meleeStartFArrayLength));
                isEmpty = string.IsNullOrEmpty(str);
                if (isEmpty)
                {
                    meleeStartFArrayLength -= 1;
                }
                else
                {
                    break;
                }
                fxCount++;
                if (fxCount >= 50)
                {
                    ShowDebugInfo(string.Format("table 'job' contains invalid rows with key {0}", myWarriorName));
                    break;
                }
            }

            meleeTestFrameArray = new FrameTest[meleeStartFArrayLength];

            // Columns are numbered from 1, so i = 0 reads melee1StartF and melee1EndF.
            for (int i = 0; i < meleeStartFArrayLength; ++i)
            {
                int startF = ResTableFullNameWrapper.GetIntItem("job", myWarriorName,
                    string.Format("melee{0}StartF", i + 1));
                int endF = ResTableFullNameWrapper.GetIntItem("job", myWarriorName,
                    string.Format("melee{0}EndF", i + 1));


                meleeTestFrameArray[i] = new FrameTest(startF, endF, 30);
            }
        }

        // Passes attacks per second: an interval of 0.8 gives 1.25.
        combatAbility = CombatAbility.Create(data.data, 1f / attackInterval);
        bossInfo = new BossInfo(this);

        myCamp = camp;
        gameObject.layer = LayerManager.GetBodyLayer(camp);
        warriorSerialNumber = ++Global_SerialNumber;
        // character
        height = data.height * 0.5f;
        character = gameObject.GetComponent<CharacterController>();
        if (character == null)
        {
            // These settings apply only when the controller is added here; an object that already
            // has one keeps its own.
            character = gameObject.AddComponent<CharacterController>();
            character.center = new Vector3(0, height, 0);
            character.height = data.height;
            character.radius = bodyRadius;
            character.slopeLimit = 0f;
            character.stepOffset = 0f;
        }

        // trigger
        hitListener = HitListener.Attach(this, mass, data.height, bodyRadius + 0.1f);
        rigidbody.isKinematic = true;

        // The first three transforms whose names contain Bip or Root, in traversal order, become
        // headBone, bodyBone and swordBone; the callback returns true once three are taken.
        int count = 0;
        bool found = Utils.Traverse(transform, (child) =>
        {
            if (count > 2) return true;
            if(child.name.IndexOf("Bip") > -1 || child.name.IndexOf("Root") > -1)
            {
                switch (count)
                {
                    case 0:
                        headBone = child;
                        break;
                    case 1:
                        bodyBone = child;
                        break;
                    case 2:
                        swordBone = child;
                        break;
                    default:
                        break;
                }
                count++;
            }

            return false;
        });

        // weapon
        if (data.hasLeftHandWeapon)
        {
            // The weapon's layer is derived from the body layer, which depends on the camp.
            leftWpnBinder = ModelWrapper.EquipWeapon(gameObject, data.leftHandWeapon, false, camp, isRange == false);
            leftWpnBinder.gameObject.layer = LayerManager.GetWeaponLayerBy(gameObject.layer);
        }

        if (data.hasRightHandWeapon)
        {
            rightWpnBinder = ModelWrapper.EquipWeapon(gameObject, data.rightHandWeapon, true, camp, isRange == false);
            rightWpnBinder.gameObject.layer = LayerManager.GetWeaponLayerBy(gameObject.layer);
        }
        // Runs after the traversal so that headBone and bodyBone are already set.
        CreateFX();

        // attach skills
        skillManager.Setup(data.skill, data.mainSkillId);
        SetVoiceFx(name);
    }

    /// <summary>
    /// Adds three new AudioSources on every call. In Unity a lower priority number wins, so sound
    /// (2) outranks speakM (4), which outranks speakS (6); the dub manager speaks through speakM.
    /// </summary>
    private void SetVoiceFx(string filename)
    {
        sound = gameObject.AddComponent<AudioSource>();
        speakS = gameObject.AddComponent<AudioSource>();
        speakM = gameObject.AddComponent<AudioSource>();
        sound.priority = 2;
        speakM.priority = 4;
        speakS.priority = 6;
        dub = new DubManager(filename, speakM);
    }
    /// <summary>
    /// The row key is the warrior name plus the initial star value. The seven columns map in order
    /// to head, body, the two shoulder bones, waist and the two forearm bones; empty columns and a
    /// missing row add nothing.
    /// </summary>
    private void CreateFX()
    {
        string keyFxData = this.name + "_" + initialFightData.star.ToString();
        IResTable table = ResTableContainer.Get("wujiangfx");
        string[] fxNames = table.GetRow(keyFxData, new string[] { "head", "chest", "shoulderL", "shoulderR", "waist", "forearmL", "forearmR" });

        if (fxNames != null)
        {
            if (!string.IsNullOrEmpty(fxNames[0]))
            {
                FXManager.instance.Add(fxNames[0], headBone);
            }
            if (!string.IsNullOrEmpty(fxNames[1]))
            {
                FXManager.instance.Add(fxNames[1], bodyBone);
            }
            if (!string.IsNullOrEmpty(fxNames[2]))
            {
                FXManager.instance.Add(fxNames[2], shBone);
            }
            if (!string.IsNullOrEmpty(fxNames[3]))
            {
                FXManager.instance.Add(fxNames[3], shZBone);
            }
            if (!string.IsNullOrEmpty(fxNames[4]))
            {
                FXManager.instance.Add(fxNames[4], wsBone);
            }
            if (!string.IsNullOrEmpty(fxNames[5]))
            {
                FXManager.instance.Add(fxNames[5], faLBone);
            }
            if (!string.IsNullOrEmpty(fxNames[6]))
            {
                FXManager.instance.Add(fxNames[6], faRBone);
            }
        }
    }
    /// <summary>
    /// Adds the state's length to the running sum and counts it; a missing state changes neither,
    /// so the average covers existing states only.
    /// </summary>
    private void ModeAnimationStandardCalc(UnityEngine.AnimationState aState, ref float animaTime, ref int calcToltal)
    {
        if (aState != null)
        {
            animaTime += aState.length;
            calcToltal++;
        }
    }

    /// <summary>
    /// The sound_state row holds clip and delay pairs: columns 0/1, 2/3 and 4/5 fill slots 0–2, 6/7
    /// fill slot 16, and 8–15 fill audioClips and audioTimes 0–3. A delay that fails to parse
    /// becomes 0.
    /// </summary>
    private void AtkStateAnimeStandard(string wName)
    {
        string[] soundResName = ResTableFullNameWrapper.GetResFullNamesFromStateTbl(wName, ResType.Sound);
        sound_clip = new UnityEngine.AudioClip[soundResName.Length];
        sTime = new float[soundResName.Length];

        audioClips = new UnityEngine.AudioClip[4];
        audioTimes = new float[4];
        IResTable table = ResTableContainer.Get("sound_state");
        string[] tmp = table.GetRowAll(name);
        if(tmp != null)
        {
            if(!string.IsNullOrEmpty(tmp[0]))
            {
                sound_clip[0] = (UnityEngine.AudioClip)ObjectCache.instance.SharedObject(tmp[0]);
                sTime[0] = Utils.TryParse(tmp[1], 0f);
            }
            if (!string.IsNullOrEmpty(tmp[2]))
            {
                sound_clip[1] = (UnityEngine.AudioClip)ObjectCache.instance.SharedObject(tmp[2]);
                sTime[1] = Utils.TryParse(tmp[3], 0f);
            }
            if (!string.IsNullOrEmpty(tmp[4]))
            {
                sound_clip[2] = (UnityEngine.AudioClip)ObjectCache.instance.SharedObject(tmp[4]);
                sTime[2] = Utils.TryParse(tmp[5], 0f);
            }
            if (!string.IsNullOrEmpty(tmp[6]))
            {
                sound_clip[16] = (UnityEngine.AudioClip)ObjectCache.instance.SharedObject(tmp[6]);
                sTime[16] = Utils.TryParse(tmp[7], 0f);
            }
            if (!string.IsNullOrEmpty(tmp[8]))
            {
                audioClips[0] = (UnityEngine.AudioClip)ObjectCache.instance.SharedObject(tmp[8]);
                audioTimes[0] = Utils.TryParse(tmp[9], 0f);
            }
            if (!string.IsNullOrEmpty(tmp[10]))
            {
                audioClips[1] = (UnityEngine.AudioClip)ObjectCache.instance.SharedObject(tmp[10]);
                audioTimes[1] = Utils.TryParse(tmp[11], 0f);
            }
            if (!string.IsNullOrEmpty(tmp[12]))
            {
                audioClips[2] = (UnityEngine.AudioClip)ObjectCache.instance.SharedObject(tmp[12]);
                audioTimes[2] = Utils.TryParse(tmp[13], 0f);
            }
            if (!string.IsNullOrEmpty(tmp[14]))
            {
                audioClips[3] = (UnityEngine.AudioClip)ObjectCache.instance.SharedObject(tmp[14]);
                audioTimes[3] = Utils.TryParse(tmp[15], 0f);
            }
        }

        string[] anim = ResTableFullNameWrapper.GetResFullNamesFromStateTbl(wName, ResType.Action);
        string[] fxAnim = ResTableFullNameWrapper.GetResFullNamesFromStateTbl(wName, ResType.Fx);

        // Exactly 17 action names are required; otherwise it logs and returns before any animation
        // is added or attackInterval is computed.
        if (anim.Length != 17)
        {
            ShowDebugInfo("Default Animation unmatched. " + anim.Length);
            return;
        }
        // Non-empty actor_res columns 0–3 override effect slots 0, 1, 2 and 16.
        table = ResTableContainer.Get("actor_res");
        if (table != null)
        {
            tmp = table.GetRowAll(this.name);
            if (tmp != null)
            {
                if (!string.IsNullOrEmpty(tmp[0]))
                    fxAnim[0] = tmp[0];
                if (!string.IsNullOrEmpty(tmp[1]))
                    fxAnim[1] = tmp[1];
                if (!string.IsNullOrEmpty(tmp[2]))
                    fxAnim[2] = tmp[2];
                if (!string.IsNullOrEmpty(tmp[3]))
                    fxAnim[16] = tmp[3];
                
            }
        }
        // Ranged units skip index 1 and register every other action with its effect and a 0.1
        // value.
        for (int i = 0; i < anim.Length; i++)
        {
            if (i == 1 && isRange)
                continue;
            AddAnimation(i, anim[i], 0.1f, fxAnim[i]);
        }

        // Melee example: lengths 0.6, 0.4, 0.5 and 0.5 sum to 2.0 over 4 states, giving 2.0 × 2 /
        // 4 = 1.0; a fightData interval of 1.2 would win. A ranged unit with a single 0.7 clip
        // gets 1.4.
        attackInterval = 0f;
        int count = 0;
        if (isRange)
            ModeAnimationStandardCalc(GetAnimationState(Ani_Soldier.G), ref attackInterval, ref count);
        else
        {
            ModeAnimationStandardCalc(GetAnimationState(Ani_Soldier.G), ref attackInterval, ref count);
            ModeAnimationStandardCalc(GetAnimationState(Ani_Soldier.A), ref attackInterval, ref count);
            ModeAnimationStandardCalc(GetAnimationState(Ani_Soldier.B), ref attackInterval, ref count);
            ModeAnimationStandardCalc(GetAnimationState(Ani_Soldier.C), ref attackInterval, ref count);
        }
        attackInterval = Mathf.Max(attackInterval * 2 / count, fightData.attackInterval);
    }

    /// <summary>
    /// Ranged units return at once, so their weapons are never toggled.
    /// </summary>
    private void OnOffWeapon(bool sw)
    {
        if (isRange)
            return;

        if (leftWpnBinder != null)
            leftWpnBinder.OnOff(sw);

        if (rightWpnBinder != null)
            rightWpnBinder.OnOff(sw);
    }
    //伤害计算
    private float DamageInfo(float atkValue, DamType type)
    {
        // The magic shield absorbs first, and the HP shield sees only what is left. For 100
        // damage, a magic shield taking 30 leaves 70; if the HP shield then takes all 70, the
        // absorbed total is 100 and the Enbuff text is shown with the fixed value 8.
        float realAtkValue = atkValue;
        var magShield = (MagShield)buffs.GetBuff((int)Buffs.State.MagShield);
        realAtkValue = magShield.Hitted(realAtkValue, type);

        if (realAtkValue != 0)
        {
            var hpShield = (HpShield)buffs.GetBuff((int)Buffs.State.HpShield);
            realAtkValue = hpShield.Hitted(realAtkValue);
        }
        
        float showEnbuff = atkValue - realAtkValue;
        if (showEnbuff > 0)
        {
            GlobalDelegate.showFightHUDText(gameObject, myCamp, LevelBehaviour.instance.GetCampColor(myCamp), FightHUDInfoType.Enbuff, 8);
        }
        
        return realAtkValue;
    }

    /// <summary>
    /// Does nothing while hits are disabled. Life drops only for positive damage, which also
    /// broadcasts ChangeHP with this soldier, the hit type and the amount.
    /// </summary>
    void ShowFightHUDInfoInBloodHPEngin(int atkValue, HitDamType damType)
    {
        if (!LevelBehaviour.instance.isHitEnable)
            return;
        if( atkValue > 0)
        {
            fightData.life -= atkValue;
            MsgCenterT<int>.instance.Broadcast((int)MsgType.ChangeHP, new object[] { this, damType, atkValue });
        }
            
        // those code are for FIGHT HUd display engine.
        FightHUDInfoType type = FightHUDInfoType.Hit;

        switch (damType)
        {
            case HitDamType.Miss:
                type = FightHUDInfoType.Miss;
                break;
            case HitDamType.Hit:
                type = FightHUDInfoType.Hit;
                break;
            case HitDamType.Crit:
                type = FightHUDInfoType.CritHit;
                break;
            default:
                ShowDebugInfo("Unreachable state");
                type = FightHUDInfoType.Miss;
                break;
        }

        // Text appears for a miss or for positive damage, so a Hit or Crit of 0 shows nothing.
        if (damType == HitDamType.Miss || atkValue > 0)
            GlobalDelegate.showFightHUDText(gameObject, myCamp, LevelBehaviour.instance.GetCampColor(myCamp), type, atkValue);
    }

    private Collider[] OverlapSphere(Vector2 pos, float radius, CampType camp)
    {
        // The sphere is centered at half the body height and hits only bodies in the given camp's
        // mask.
        Vector3 pos3D = new Vector3(pos.x, this.height, pos.y);
        return Physics.OverlapSphere(pos3D, radius, LayerManager.GetBodyMask(camp));
    }

    /// <summary>
    /// Casts a capsule from the feet to the controller's height, with radius bodyRadius + 0.1,
    /// against this object's own layer only. It returns the Soldier that was hit, or null when
    /// nothing is hit or the hit object has no Soldier.
    /// </summary>
    private Soldier RaycastHit(Vector2 toward, float distance)
    {
        RaycastHit hit;
        Vector3 forward = new Vector3(toward.x, 0, toward.y);
        Vector3 start = transform.position;
        Vector3 end = start + Vector3.up * character.height;
        if (Physics.CapsuleCast(start, end, bodyRadius + 0.1f, forward, out hit, distance, 1 << gameObject.layer))
        {
            return hit.transform.GetComponent<Soldier>();
        }
        return null;
    }

    private Soldier RaycastHit(Soldier target)
    {
        // The distance is normalised into a direction and shortened by the target's radius plus
        // 0.2, so a target 5 away with radius 0.5 gives a 4.3 cast that stops short of its body.
        var diff = target.myPosition - myPosition;
        var distance = diff.magnitude;
        diff /= distance;
        distance -= (target.bodyRadius + 0.2f);
        return RaycastHit(diff, distance);
    }

    /// <summary>
    /// Returns true with toward unchanged when the front is clear; otherwise it flips toward and
    /// sets isAvoidDir when the back is clear. It returns false when both ways are blocked.
    /// </summary>
    private bool WallDetect(Vector2 from, ref Vector2 toward, ref bool isAvoidDir, float detectDistance, params int[] layers)
    {
        int layerMask = LayerManager.GetAllLayerMask(layers);
        Vector3 start = new Vector3(from.x, height, from.y);
        Vector3 direction = new Vector3(toward.x, 0, toward.y);

        RaycastHit hit;
        // detect the front of obstacles.
        bool detected = Physics.Raycast(start, direction, out hit, detectDistance, layerMask);
        // The path counts as clear when nothing is hit or the ray hits this unit's own transform.
        if (!detected || hit.transform == transform) return true;

        // detect the back of obstacles.
        detected = Physics.Raycast(start, -direction, out hit, detectDistance, layerMask);
        if (!detected || hit.transform == transform)
        {
            toward = -toward;
            isAvoidDir = true;
            return true;
        }

        // there are obstacles both behind and in front of my pos, so I can't move any more.
        return false;
    }

    private Soldier NearestEnemy(Vector2 pos, float distance)
    {
        // A Player unit searches the Enemy camp, and any other camp searches the Player camp.
        var hitColliders = OverlapSphere(pos, distance, myCamp == CampType.Player ? CampType.Enemy : CampType.Player);
        if (hitColliders.Length == 0)
            return null;

        // attack the nearest enemy.
        var sqrDistance = Single.MaxValue;
        Soldier target = null;
        for (int i = hitColliders.Length - 1; i >= 0; --i)
        {
            Soldier one = hitColliders[i].transform.GetComponent<Soldier>();
            if (ValidEnemy(one))
            {
                var sqrDis = (one.myPosition - myPosition).sqrMagnitude;
                if (sqrDis < sqrDistance)
                {
                    sqrDistance = sqrDis;
                    target = one;
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Scores candidates by squared distance times the sign of their offset along the road, so one
    /// 3 units behind scores −9 and beats one 2 ahead at 4. On about half the calls, units behind
    /// are skipped altogether. soundTime shifts every score equally.
    /// </summary>
    private Soldier NearestEnemyWithDependence()
    {
        var array = LevelBehaviour.instance.GetUnitsByCamp(myCamp);
        Soldier target = null;
        var nearest = Single.MaxValue;
        var direction = LevelBehaviour.instance.GetRoadDirection(myCamp);
        var depStepForward = UnityEngine.Random.value < 0.5f;
        for (int i = array.Count - 1; i >= 0; --i)
        {
            if (ValidBody(array[i]))
            {
                var dot = Vector2.Dot(array[i].myPosition - myPosition, direction);
                if (dot < 0 && !depStepForward)
                    continue;
                if (dot < myVisionRange)
                {
                    var nth = (array[i].myPosition - myPosition).sqrMagnitude * Mathf.Sign(dot) - soundTime;
                    if (nth < nearest)
                    {
                        nearest = nth;
                        target = array[i];
                    }
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Uses the level's random source. Returns true when no valid unit lies within vision along the
    /// road; nearMe gets the best alive candidate, scored with the distance sign on one branch and
    /// plain squared distance on the other. Neither branch skips units behind.
    /// </summary>
    private bool NearestEnemy2(out Soldier nearMe)
    {
        var array = LevelBehaviour.instance.GetUnitsByCamp(myCamp);
        var dir = LevelBehaviour.instance.GetRoadDirection(myCamp);
        bool isGone = true;
        nearMe = null;
        var nearest = Single.MaxValue;
        var depStepForward = LevelBehaviour.instance.random.Randf() < 0.5f;
        if (depStepForward)
        {
            for (int i = array.Count - 1; i >= 0; --i)
            {
                if (ValidEnemy(array[i]))
                {
                    var dot = Vector2.Dot(array[i].myPosition - myPosition, dir);

                    if (dot <= myVisionRange)
                    {
                        isGone = false;
                        if (array[i].isEnemyAlive)
                        {
                            var nth = (array[i].myPosition - myPosition).sqrMagnitude * Mathf.Sign(dot) - soundTime;
                            if (nth < nearest)
                            {
                                nearest = nth;
                                nearMe = array[i];
                            }
                        }
                    }
                }
            }
        }
        else
        {
            for (int i = array.Count - 1; i >= 0; --i)
            {
                if (ValidEnemy(array[i]))
                {
                    var dot = Vector2.Dot(array[i].myPosition - myPosition, dir);

                    if (dot <= myVisionRange)
                    {
                        isGone = false;
                        if (array[i].isEnemyAlive)
                        {
                            var nth = (array[i].myPosition - myPosition).sqrMagnitude - soundTime;
                            if (nth < nearest)
                            {
                                nearest = nth;
                                nearMe = array[i];
                            }
                        }
                    }
                }
            }
        }


        return isGone;
    }

    /// <summary>
    /// Returns the first unit in reverse list order that is in range, which is not necessarily the
    /// nearest.
    /// </summary>
    private Soldier AttackingEnemy()
    {
        var array = LevelBehaviour.instance.GetUnitsByCamp(myCamp);
        for (int i = array.Count - 1; i >= 0; --i)
        {
            if (ValidBody(array[i]))
            {
                if(IsInAttackingRange(array[i]))
                    return array[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Reach is the target's body radius plus this unit's attack range, compared squared: radius
    /// 0.5 and range 1.5 accept a squared distance up to 4.
    /// </summary>
    private bool IsInAttackingRange(Soldier target)
    {
        var distance = (target.myPosition - myPosition).sqrMagnitude;
        var finalRange = target.bodyRadius + myAttackRange;
        return distance <= finalRange * finalRange;
    }

    private bool ValidBody(Soldier target)
    {
        return ValidEnemy(target) && target.isEnemyAlive;
    }

    // Fight engine update, metering the update frequency
    private void Update()
    {
        // Runs at most once per 0.05 seconds and only while rendering; after the skill update, y
        // is pinned back to 0.
        if (thinkingTimer.IsReady)
        {
            if (isRendering)
            {
                skillManager.Update();
                var pos = transform.position;
                transform.position = new Vector3(pos.x, 0, pos.z);
            }
        }
    }

    private void StartAttack(Soldier target)
    {
        // Starts routine C with the target as its argument.
        EasyCoroutine(RoutineId_Soldier.C, target);
    }

    /// <summary>
    /// Faces steer.forward only when the transform has moved more than 0.1 from myPosition, then
    /// always copies the transform's position into myPosition.
    /// </summary>
    private void CalcNextUnitForward()
    {
        var pos = transform.position;
        var nForward = new Vector2(pos.x, pos.z);
        var diffPos = myPosition - nForward;
        if (diffPos.sqrMagnitude > 0.01f)                  // new forward, not the old one
        {
            transform.rotation = Quaternion.LookRotation(new Vector3(steer.forward.x, 0, steer.forward.y));
        }   
        myPosition = nForward;
    }

    /// <summary>
    /// Arrival means the move since the last sync is under a quarter of one frame's expected step.
    /// With nextForward length 4 and a delta time of 0.02, the step is 0.08, so nIsArrive is set
    /// when the move is under 0.02.
    /// </summary>
    private void CalcStepUnitForward()
    {
        var shrinkScale = 1f / 16;
        var pos = transform.position;
        var original = new Vector2(pos.x, pos.z);
        var dist0 = (myPosition - original).sqrMagnitude;
        var dist1 = Time.deltaTime;
        var dist2 = nextForward.sqrMagnitude;
        var dist3 = dist2 * dist1 * dist1 * shrinkScale;
        nIsArrive = dist0 < dist3;
        myPosition = original;
        transform.rotation = Quaternion.LookRotation(new Vector3(steer.forward.x, 0, steer.forward.y));
    }

    /// <summary>
    /// The side is set by the road direction's y sign and the unit's x position. (nf.y, −nf.x)
    /// turns nf 90° clockwise and (−nf.y, nf.x) turns it counter-clockwise, so (0, 1) becomes (1,
    /// 0) or (−1, 0).
    /// </summary>
    private Vector2 FlushDirectionSafe(Vector2 nf, out bool isAvoidDir)
    {
        var isLeft = LevelBehaviour.instance.GetRoadDirection(myCamp).y > 0.0f;
        if (isLeft)
            isAvoidDir = myPosition.x <= 0f;
        else
            isAvoidDir = myPosition.x >= 0f;

        return !isAvoidDir ? new Vector2(nf.y, -nf.x) : new Vector2(-nf.y, nf.x);
    }

    /// <summary>
    /// Applies the same perpendicular turn as FlushDirectionSafe, with the side supplied by the
    /// caller.
    /// </summary>
    private Vector2 FlushDirectionUnsafe(Vector2 nf, bool isAvoidDir)
    {
        return !isAvoidDir ? new Vector2(nf.y, -nf.x) : new Vector2(-nf.y, nf.x);
    }

    private void CalcMovementElocity(MoveType type)
    {
        // Only PVP mode or a Player unit updates speed; otherwise the previous value stays.
        if (LevelBehaviour.instance.mode == LevelBehaviour.Mode.PVP || myCamp == CampType.Player)
        {
            if(!isRange && type == MoveType.Running)
            {
                // Exact equality means only a side-only contact triggers the boost: a melee runner
                // with walk speed 4 moves at 6.
                if(character.collisionFlags == CollisionFlags.Sides)
                {
                    speed = WALK_SPEED * 1.5f;
                } else
                {
                    speed = WALK_SPEED;
                }
            } else
            {
                speed = WALK_SPEED;
            }
        }
    }
}
