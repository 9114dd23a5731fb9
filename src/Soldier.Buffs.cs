/*
 * Each soldier gets a table of 41 buff slots, one per buff id, and each slot holds a Buff subclass
 * bound to that soldier. The Buffs constructor fills every slot, sets each buff's Id to its slot
 * index, and flags debuffs from SkillData. A subclass's Apply decides how a new BuffRec joins its
 * records. ReplaceBuff keeps one record, AdditiveBuff stacks them, and SelectBuff runs only the
 * highest value. The base-class coroutines time each record and repeat periodic effects while the
 * owner stays valid. Control effects ask the CtrlShield in slot 10 to block them before they
 * apply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LocalUtils;

public sealed partial class Soldier : AnimationBehaviour {
    private partial class Buffs {
        /// <summary>
        /// Owner soldier that every buff in this table is built for and acts on.
        /// </summary>
        private Soldier m_Soldier;
        private Buff[] m_Buffs;
        private BuffFxPlayer m_BuffFx;

        public Buffs(Soldier soldier) {
            this.m_Soldier = soldier;
            m_BuffFx = new BuffFxPlayer(soldier);
            // The loops below read every entry, so every index 0 to 40 must hold a buff; growing
            // the table means raising this size and filling each new slot.
            this.m_Buffs = new Buff[41];
            // Stat slots come in increase/decrease pairs at unrelated indices (0 with 19, 1 with
            // 20, 7 with 25, and so on). The two delegates are passed as onAdd and onRemove, so
            // each stacked record runs the first when applied.
            m_Buffs[0] = new AdditiveBuff(soldier, inc_atk, un_inc_atk, null);
            m_Buffs[19] = new AdditiveBuff(soldier, dec_atk, un_dec_atk, null);
            m_Buffs[1] = new AdditiveBuff(soldier, inc_phydef, un_inc_phydef, null);
            m_Buffs[20] = new AdditiveBuff(soldier, dec_phydef, un_dec_phydef, null);
            m_Buffs[2] = new AdditiveBuff(soldier, inc_magdef, un_inc_magdef, null);
            m_Buffs[21] = new AdditiveBuff(soldier, dec_magdef, un_dec_magdef, null);
            m_Buffs[3] = new AdditiveBuff(soldier, inc_hit, un_inc_hit, null);
            m_Buffs[22] = new AdditiveBuff(soldier, dec_hit, un_dec_hit, null);
            m_Buffs[7] = new AdditiveBuff(soldier, inc_crit, un_inc_crit, null);
            m_Buffs[25] = new AdditiveBuff(soldier, dec_crit, un_dec_crit, null);
            m_Buffs[4] = new AdditiveBuff(soldier, inc_dodge, un_inc_dodge, null);
            m_Buffs[6] = new AdditiveBuff(soldier, inc_ap_reply, un_inc_ap_reply, null);
            m_Buffs[24] = new AdditiveBuff(soldier, dec_ap_reply, un_dec_ap_reply, null);
            m_Buffs[5] = new AdditiveBuff(soldier, inc_move_velocity, un_inc_move_velocity, null);
            m_Buffs[23] = new AdditiveBuff(soldier, dec_move_velocity, un_dec_move_velocity, null);
            this.m_Buffs[8] = new HpShield(soldier);
            this.m_Buffs[9] = new MagShield(soldier);
            this.m_Buffs[10] = new CtrlShield(soldier);
            // Slot 11 holds a single healing record at a time, and On_Perform_Healing runs for it
            // on each tick.
            this.m_Buffs[11] = new ReplaceBuff(soldier, null, null, On_Perform_Healing);
            this.m_Buffs[12] = new PhyBite(soldier);
            this.m_Buffs[13] = new MagBite(soldier, 13);
            this.m_Buffs[14] = new Invincible(soldier);
            this.m_Buffs[15] = new ScaleBuff(soldier);
            this.m_Buffs[16] = new HideBuff(soldier);
            this.m_Buffs[17] = new ReflectBuff(soldier);
            this.m_Buffs[18] = new PurifyBuff(soldier);
            this.m_Buffs[26] = new FrostBuff(soldier);
            // Slots 27 to 29 share On_Perform_DefSect but stack separately, so each can hold its
            // own records.
            this.m_Buffs[27] = new AdditiveBuff(soldier, null, null, On_Perform_DefSect);
            this.m_Buffs[28] = new AdditiveBuff(soldier, null, null, On_Perform_DefSect);
            this.m_Buffs[29] = new AdditiveBuff(soldier, null, null, On_Perform_DefSect);
            this.m_Buffs[30] = new Taunted(soldier);
            this.m_Buffs[31] = new PullBuff(soldier);
            this.m_Buffs[32] = new FleeBuff(soldier);
            this.m_Buffs[33] = new Freeze(soldier);
            // These two slots have no callbacks but still make BreakBuff's chance roll and
            // control-shield check.
            this.m_Buffs[34] = new BreakBuff(soldier, null, null);
            this.m_Buffs[35] = new BreakBuff(soldier, null, null);
            this.m_Buffs[36] = new Teleport(soldier);
            this.m_Buffs[38] = new AdditiveBuff(soldier, null, null, On_Perform_Exorcism);
            this.m_Buffs[37] = new AdditiveBuff(soldier, null, null, On_Perform_AttSect);
            this.m_Buffs[39] = new Enchant(soldier);
            this.m_Buffs[40] = new ImmuneDebuff(soldier);
            // Id equals slot index, which is what lets code such as GetBuff(10) find the
            // CtrlShield by number.
            for (int i = this.m_Buffs.Length - 1; i >= 0; --i) {
                this.m_Buffs[i].Id = i;
            }
            // Each id in debuffId must be a valid slot index from 0 to 40, or this indexing
            // throws.
            for (int i = SkillData.BuffIds.debuffId.Count - 1; i >= 0; --i) {
                this.m_Buffs[SkillData.BuffIds.debuffId[i]].IsDebuff = true;
            }
        }

        /// <summary>
        /// Rounds the record value to whole HP and caps life at the starting maximum, then reports
        /// only the HP actually gained. Example: life 90, max 100, value 25.4 gives heal 25, life
        /// becomes 100 and val is 10.
        /// </summary>
        void On_Perform_Healing(BuffRec record) {
            var heal = Mathf.RoundToInt(record.value);
            var oldScore = m_Soldier.fightData.life;
            m_Soldier.fightData.life = Mathf.Min(m_Soldier.initialFightData.life, m_Soldier.fightData.life + heal);
            var val = m_Soldier.fightData.life - oldScore;
            if (val > 0) {
                GlobalDelegate.showFightHUDText(
                    m_Soldier.gameObject,
                    m_Soldier.myCamp,
                    SingletonBehaviour<LevelBehaviour>.instance.GetTeamSpawn(m_Soldier.myCamp),
                    FightHUDInfoType.HealHp,
                    val);
                // Message 115 carries the soldier, the Buff hit type and the HP change, negated so
                // that healing is sent as a negative amount.
                MsgCenterT<int>.instance.Broadcast(115, new object[] {
                    m_Soldier,
                    Soldier.HitDamType.Buff, -val });
            }
        }

        void On_Perform_DefSect(BuffRec record) {
            // The damage type comes from the owner's own attack kind, not the caster's.
            // record.value goes through ApplyDefense before it is shown.
            var val = m_Soldier.ApplyDefense(m_Soldier.initialFightData.IsPhyAtk ? Soldier.DamType.Phy : Soldier.DamType.Mag, record.value);
            m_Soldier.ShowFightHUDInfoInBloodHPEngin(val, Soldier.HitDamType.Buff);
        }

        void On_Perform_Exorcism(BuffRec record) {
            // Each tick raises the highlight intensity by record.value; On_Perform_AttSect below
            // lowers it by the same kind of amount.
            m_Soldier.skillManager.ChangeHighlightIntensity(record.value);
        }

        void On_Perform_AttSect(BuffRec record) {
            m_Soldier.skillManager.ChangeHighlightIntensity(-record.value);
        }
    }

    private abstract partial class Buff {
        /// <summary>
        /// Adds the record and then waits by duration. A negative duration lasts while both owner
        /// and caster are valid, zero lasts one frame, and a positive duration lasts that many
        /// seconds. It then removes the same record by reference, searching from the end. If the
        /// record is no longer in the list, nothing is removed.
        /// </summary>
        private IEnumerator CountCo(BuffRec record) {
            records.Add(record);
            if (record.duration < 0) {
                while (Soldier.ValueValid(owner) && Soldier.ValueValid(record.caster)) {
                    yield return null;
                }
            }
            else {
                // A duration of exactly 0 yields null, so the record is dropped on the next frame.
                object co = record.duration <= 0 ? null : new WaitForSeconds(record.duration);
                yield return co;
            }

            // 如果過程中殺掉後直接跳出
            if (!Soldier.ValueValid(owner)) yield break;

            for (int i = records.Count -1; i >= 0; --i) {
                if (records[i] == record) {
                    RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Runs the action at once and then after each wait, until the owner becomes invalid. An
        /// interval of 0 or less yields null, so the action runs every frame. One WaitForSeconds
        /// instance is reused for every pass.
        /// </summary>
        private IEnumerator RepeatCo(Action action, float interval) {
            var wait = interval > 0 ? new WaitForSeconds(interval) : null;
            while (Soldier.ValueValid(owner)) {
                action();
                yield return wait;
            }
        }
    }

    private class ReplaceBuff : Buff {
        /// <summary>
        /// Reads the first record's value, or 0 when no record is held. Setting a value of 0 or
        /// less cancels the buff instead of storing it, which is how shields run out.
        /// </summary>
        public float Value {
            get {
                if (records.Count == 0)
                    return 0;
                return records[0].value;
            }
            set {
                if (records.Count == 0) {
                    c_.ShowDebugInfo("running is null, can't set it's val.");
                    return;
                }

                if (value <= 0)
                    Cancel();
                else
                    records[0].value = value;
            }
        }

        public ReplaceBuff(Soldier soldier, Action<BuffRec> onAdd, Action<BuffRec> onRemove, Action<BuffRec> onPerform) : base(soldier, onAdd, onRemove) {
            m_OnPerform = onPerform;
        }

        private void OnPerform() {
            // The perform callback fires only while exactly one record is held.
            if (records.Count == 1)
                m_OnPerform(records[0]);
        }

        internal override void Apply(BuffRec record) {
            // The newest record always replaces the old one: the old record is removed before the
            // base Apply adds the new one.
            if (records.Count == 1) {
                Remove(records[0]);
            }
            base.Apply(record);
            // The tick is requested only when a perform callback was given, with an interval of 1.
            if (m_OnPerform != null) StartTick(OnPerform, 1);
        }

        private Action<BuffRec> m_OnPerform;
    }

    private class BreakBuff : ReplaceBuff {
        public BreakBuff(Soldier soldier, Action<BuffRec> onAdd, Action<BuffRec> onRemove) : base(soldier, onAdd, onRemove, null) { }

        /// <summary>
        /// Checks run in a fixed order: dead owner, chance roll, then control shield. A shield
        /// charge is spent only after the roll has passed.
        /// </summary>
        internal override void Apply(BuffRec record) {
            if (!c_.IsAlive) return;
            // record.value works as a pass threshold. With a roll of 0.5, value 0.3 rejects the
            // buff and value 0.6 lets it through.
            if (SingletonBehaviour<LevelBehaviour>.instance.RandomCombat.Randf() > record.value) return;
            // The cast depends on slot 10 holding the CtrlShield built in the Buffs constructor.
            var shield = (CtrlShield)c_.buffs.GetBuff(10);
            if (shield.TryBlock()) {
                return;
            }
            base.Apply(record);
        }
    }

    private sealed class AdditiveBuff : Buff {
        public AdditiveBuff(Soldier soldier, Action<BuffRec> onAdd, Action<BuffRec> onRemove, Action<BuffRec> onPerform) : base(soldier, onAdd, onRemove) {
            m_OnPerform = onPerform;
        }

        private void OnPerform() {
            // Every stacked record runs the perform callback on each tick, so three records give
            // three effects per tick.
            for (int i = 0; i < records.Count; ++i) {
                m_OnPerform(records[i]);
            }
        }

        internal override void Apply(BuffRec record) {
            // wasRunning is taken before the record is added, so Begin fires only when the buff
            // goes from inactive to active. A record with negative duration never triggers Begin.
            var wasRunning = IsActive;
            if (onAdd != null) onAdd(record);
            StartRecord(record);
            if (record.duration >= 0 && !wasRunning) {
                if (IsActive)
                    Begin();
            }

            if (m_OnPerform != null) StartTick(OnPerform, 1);
        }

        private Action<BuffRec> m_OnPerform;
    }

    private sealed class SelectBuff : Buff {
        /// <summary>
        /// The record whose value is currently applied; other records wait as fallbacks.
        /// </summary>
        private BuffRec m_Running;

        public SelectBuff(Soldier soldier, Action<BuffRec> onAdd, Action<BuffRec> onRemove) : base(soldier, onAdd, onRemove) {}

        /// <summary>
        /// When the running record ends, its effect is undone and the remaining record with the
        /// largest value takes over. If several tie, the first one in the list wins because the
        /// test uses a strict &gt;. With no remaining record the buff ends.
        /// </summary>
        protected override void EndToRecord(BuffRec record) {
            if (record == m_Running) {
                onRemove(m_Running);

                var best = float.MinValue;
                BuffRec select = null;
                for(int i = 0; i < records.Count; i++) {
                    if (records[i].value > best) {
                        best = records[i].value;
                        select = records[i];
                    }
                }

                if (select != null) {
                    m_Running = select;
                    if (onAdd != null) onAdd(m_Running);
                }
                else
                    End();
            }
        }

        internal override void Apply(BuffRec record) {
            // Every record is kept, even a weaker one, so it can take over later.
            StartRecord(record);
            if (m_Running == null) {
                m_Running = record;
                onAdd(m_Running);
                Begin();
            }
            else if (record.value > m_Running.value) {
                Remove(m_Running);
                m_Running = record;
                onAdd(m_Running);
            }
        }

        protected override void Clear() {
            // m_Running is cleared before Cancel so later end handling does not treat a stale
            // record as running.
            m_Running = null;
            Cancel();
        }

        public override void EndAll() {
            m_Running = null;
            base.EndAll();
        }
    }

    private sealed class Invincible : ReplaceBuff {
        public Invincible(Soldier soldier) : base(soldier, null, null, null) {
            onStart = On_Invincible_Begin;
            onEnd = HideBuffTip;
        }

        /// <summary>
        /// The tip is suppressed only in the PVE_PROLOGUE mode for the soldier with that exact
        /// name; everywhere else it shows.
        /// </summary>
        private void On_Invincible_Begin(int index) {
            if (SingletonBehaviour<LevelBehaviour>.instance.m_Mode != LevelBehaviour.Mode.PVE_PROLOGUE
                || c_.name != "wujiang_bosszhangjiao") {
                    base.ShowBuffTip(index);
            }
        }
    }

    private sealed class ImmuneDebuff : ReplaceBuff {
        public ImmuneDebuff(Soldier soldier) : base(soldier, null, null, null) { }

        public bool IsImmune(HitReactionType type) {
            // Maps a hit reaction to a debuff code; Bee_3 and Stun share code 60, and unlisted
            // reactions are never blocked.
            switch(type) {
                case HitReactionType.Bee_3: case HitReactionType.Stun:
                    return IsImmune(60);
                case HitReactionType.Key_3:
                    return IsImmune(62);
                case HitReactionType.Burn:
                    return IsImmune(63);
                default: 
                    return false;
            }
        }

        /// <summary>
        /// The single record's value, truncated to int, is a bitmask. Each listed debuff code maps
        /// to a bit from 0 to 16 in order. Example: value 5 sets bits 0 and 2, so codes 23 and 26
        /// are blocked. Unlisted codes and an empty buff return false.
        /// </summary>
        public bool IsImmune(int debuff) {
            if (records.Count == 0) return false;
            var value = (int)records[0].value;
            int debuffIndex;
            switch (debuff) {
                case 23:
                    debuffIndex = 0;
                    break;
                case 24:
                    debuffIndex = 1;
                    break;
                case 26:
                    debuffIndex = 2;
                    break;
                case 27:
                    debuffIndex = 3;
                    break;
                case 28:
                    debuffIndex = 4;
                    break;
                case 29:
                    debuffIndex = 5;
                    break;
                case 30:
                    debuffIndex = 6;
                    break;
                case 31:
                    debuffIndex = 7;
                    break;
                case 32:
                    debuffIndex = 8;
                    break;
                case 33:
                    debuffIndex = 9;
                    break;
                case 34:
                    debuffIndex = 10;
                    break;
                case 35:
                    debuffIndex = 11;
                    break;
                case 37:
                    debuffIndex = 12;
                    break;
                case 39:
                    debuffIndex = 13;
                    break;
                case 60:
                    debuffIndex = 14;
                    break;
                case 62:
                    debuffIndex = 15;
                    break;
                case 63:
                    debuffIndex = 16;
                    break;
                default:
                    return false;
            }
            return (value & (1 << debuffIndex)) > 0;
        }
    }

    private sealed class PhyBite : ReplaceBuff {
        public PhyBite(Soldier soldier) : base(soldier, null, null, null) {
            onStart = ShowBuffTip;
            onEnd = HideBuffTip;
        }

        /// <summary>
        /// Heals the owner by fraction Value of damage, capped at max life, and reports only the
        /// real gain. Example: Value 0.2, damage 47 gives 9.4, which rounds to 9.
        /// </summary>
        public void Bite(int damage) {
            if (IsActive) {
                var hp = Mathf.RoundToInt(Value * damage);
                var oldScore = c_.fightData.life;
                c_.fightData.life = Mathf.Min(c_.fightData.life + hp, c_.initialFightData.life);
                hp = c_.fightData.life - oldScore;
                if (hp > 0) {
                    GlobalDelegate.showFightHUDText(
                        c_.gameObject,
                        c_.myCamp,
                        SingletonBehaviour<LevelBehaviour>.instance.GetTeamSpawn(c_.myCamp),
                        FightHUDInfoType.BiteHp, hp);
                    MsgCenterT<int>.instance.Broadcast(115, new object[] {
                        c_,
                        Soldier.HitDamType.Buff, -hp });
                }
            }
        }
    }

    /// <summary>
    /// Drains a share of the owner's current life to each caster on every tick; records stack, one
    /// per caster.
    /// </summary>
    private sealed class MagBite : Buff {
        public MagBite(Soldier soldier, int id) : base(soldier, null, null) {
        }

        private void Perform() {
            // Drain pauses outside battle or once the owner is invalid.
            if (!Soldier.ValueValid(c_) || !SingletonBehaviour<LevelBehaviour>.instance.m_OnBattle) {
                return;
            }

            // The loop walks backward so RemoveAt for a record whose caster became invalid does
            // not skip the next record.
            for (int i = records.Count -1; i >= 0; --i) {
                if (Soldier.ValueValid(records[i].caster)) {
                    // The drain is based on current life, so it shrinks as life falls. Example:
                    // value 0.05 at 1000 life drains 50. The caster's gain is capped at its max,
                    // but the owner still loses the full 50.
                    var hp = Mathf.RoundToInt(records[i].value*c_.fightData.life);
                    if (hp > 0) {
                        records[i].caster.fightData.life = Mathf.Min(records[i].caster.fightData.life + hp, records[i].caster.initialFightData.life);
                        c_.fightData.life -= hp;
                        GlobalDelegate.showFightHUDText(
                            records[i].caster.gameObject,
                            records[i].caster.myCamp,
                            SingletonBehaviour<LevelBehaviour>.instance.GetTeamSpawn(records[i].caster.myCamp),
                            FightHUDInfoType.BiteHp, hp);
                        // Two message-115 events: the caster's gain is sent as negative and the
                        // owner's loss as positive.
                        MsgCenterT<int>.instance.Broadcast(115, new object[] {
                        records[i].caster,
                        Soldier.HitDamType.Buff, -hp });
                        MsgCenterT<int>.instance.Broadcast(115, new object[] {
                            c_,
                            Soldier.HitDamType.Buff, hp });
                    }
                }
                else RemoveAt(i);
            }
        }

        internal override void Apply(BuffRec record) {
            // Records whose caster is already invalid are ignored before anything is stored.
            if (!Soldier.ValueValid(record.caster)) return;

            base.Apply(record);

            // m_Active is the flag the FX stop check reads; EndToRecord sets it back to 0 so the
            // beam stops when its record ends.
            record.m_Active = 1;
            GameObject ob;
            if (!string.IsNullOrEmpty(SpecialFX.sf_name[2])) {
                ob = SingletonBehaviour<FXManager>.instance.PlayFX(SpecialFX.sf_name[2], c_.transform,
                    () => record.m_Active <= 0 || !Soldier.ValueValid(c_) || !Soldier.ValueValid(record.caster), null);
                // The connector stretches the effect from the owner toward the caster, using the
                // owner's height.
                var fxConnector = FXConnector.Connect(ob.transform, record.caster.transform, c_.height);
            }

            StartTick(Perform, 1);
        }

        protected override void EndToRecord(BuffRec record) {
            record.m_Active = 0;
            base.EndToRecord(record);
        }
    }

    private sealed class Taunted : ReplaceBuff {
        public Taunted(Soldier soldier) : base(soldier, null, null, null) {
            onStart = ShowBuffTip;
            onEnd = On_Taunted_End;
        }

        private void On_Taunted_End(int index) {
            if (c_.myFightMode == Soldier.FightMode.Warnning)
                c_.RestoreFightState();
            else
                c_.RestoreFightState();
        }

        /// <summary>
        /// The control shield can block the taunt; otherwise the owner starts moving toward the
        /// caster.
        /// </summary>
        internal override void Apply(BuffRec record) {
            var shield = (CtrlShield)c_.buffs.GetBuff(10);
            if (shield.TryBlock()) {
                return;
            }

            base.Apply(record);
            c_.MoveToTarget(record.caster);
        }
    }

    private sealed class PullBuff : Buff {
        /// <summary>
        /// The pull state covers one pull at a time, because a new pull replaces the held record
        /// and overwrites these fields.
        /// </summary>
        private float m_Duration;
        private float m_StartTime;
        private Vector2 m_Begin;
        private Vector2 m_Push;
        public PullBuff(Soldier soldier) : base(soldier, null, null) { }

        private void Perform() {
            // Moves along a straight line from m_Begin to m_Begin + m_Push over m_Duration.
            // Example: push (4,0), duration 2, one second in gives t 0.5, so the target is m_Begin
            // + (2,0). The move goes through the character controller, and myPosition is then read
            // back from the transform, so a collision can leave the soldier short of the line.
            float t = Mathf.Clamp01((Time.time - m_StartTime) / m_Duration);
            var newVal = m_Begin + m_Push * t;
            var v2 = newVal - c_.myPosition;
            c_.character.Move(new Vector3(v2.x, 0, v2.y));
            var pos = c_.transform.position;
            c_.myPosition = new Vector2(pos.x, pos.z);
        }

        internal override void Apply(BuffRec record) {
            if (!c_.IsAlive) return;
            var shield = (CtrlShield)c_.buffs.GetBuff(10);
            if (shield.TryBlock()) {
                return;
            }

            if (records.Count == 1) {
                Remove(records[0]);
            }

            base.Apply(record);

            m_Duration = record.duration;
            m_StartTime = Time.time;

            // begin
            m_Begin = c_.myPosition;
            
            // An x of float.MaxValue in m_TargetPos marks no skill target position, so the pull
            // aims at the caster instead.
            var target = record.skill.m_TargetPos.x != float.MaxValue ? record.skill.m_TargetPos : record.caster.myPosition;

            m_Push = target - m_Begin;
            var mag = m_Push.magnitude;
            // Caps the pull length at record.value. Example: distance 10 and value 3 scale the
            // push by 0.3, giving length 3; a distance of 2 stays unchanged.
            m_Push *= Mathf.Min(mag, record.value) / mag;

            // Interval 0 asks for the pull step on every tick.
            StartTick(Perform, 0);
        }
    }

    private sealed class FleeBuff : Buff {
        public FleeBuff(Soldier soldier) : base(soldier, null, null) { }

        private void Perform() {
            // A flee cannot run while bounced or pushed. Any other hit state just skips this step.
            if (c_.hitSkillState == Soldier.HitBySkillState.Bounce || c_.hitSkillState == Soldier.HitBySkillState.Push) {
                Debug.LogError("can't be bounced or pushed, with Flee");
                return;
            }

            if (c_.hitSkillState != Soldier.HitBySkillState.None) {
                return;
            }
            c_.PlayAni(Ani_Soldier.N, false, true);
            c_.steer.MoveToOppPos();
            c_.steer.Update();

            // The steering result is read back from the transform. CorrectPos may adjust it, and
            // the transform is written only when it does.
            var resultPos = c_.transform.position;
            c_.myPosition = new Vector2(resultPos.x, resultPos.z);
            if (SingletonBehaviour<LevelBehaviour>.instance.CorrectPos(ref c_.myPosition)) {
                c_.transform.position = c_.myPosition.ToVec3();
            }

            // The soldier faces the steering direction after moving.
            c_.transform.rotation = Quaternion.LookRotation(new Vector3(c_.steer.m_Dir.x, 0, c_.steer.m_Dir.y));
        }

        internal override void Apply(BuffRec record) {
            if (!c_.IsAlive) return;

            var shield = (CtrlShield)c_.buffs.GetBuff(10);
            if (shield.TryBlock()) {
                return;
            }

            if (records.Count == 1) {
                Remove(records[0]);
            }

            base.Apply(record);

            StartTick(Perform, 0);
        }
    }

    private sealed class DamBuff : Buff {
        public DamBuff(Soldier soldier) : base(soldier, null, null) {}

        internal override void Apply(BuffRec record) {
            // record.duration carries a DamType code, not a time. The damage is dealt once and no
            // record is kept.
            var type = (DamType)(int)record.duration;
            var val = c_.ApplyDefense(type, record.value);
            if (val > 0) {
                c_.ShowFightHUDInfoInBloodHPEngin(val, Soldier.HitDamType.Buff);
            }
        }
    }

    private sealed class Ifdebuff : Buff {
        public Ifdebuff(Soldier soldier) : base(soldier, null, null) { }

        internal override void Apply(BuffRec record) {
            // record.value packs a buff id and an amount. Example: 260150 gives id 26 and
            // remainder 150, which passes 0.15. A remainder that is not positive is negated
            // instead, so a remainder of 0 passes 0.
            const int percent = 10000;
            var val = (int)record.value;
            
            c_.buffs.AddBuff(val/percent, record.caster, record.skill, (val%percent > 0) ? 0.001f * (val%percent) : -(val%percent), record.duration);
        }
    }

    private sealed class ReflectBuff : ReplaceBuff {
        public ReflectBuff(Soldier soldier) : base(soldier, null, null, null) {
            onStart = ShowBuffTip;
            onEnd = HideBuffTip;
        }

        public void Reflect(Soldier src, DamType type, float damage) {
            // Inactive buffs and Real damage reflect nothing. Otherwise fraction Value of the
            // damage goes back through the attacker's own defense.
            if (!IsActive) return;
            if (type == DamType.Real) return;
            SingletonBehaviour<FXManager>.instance.PlayFX(SpecialFX.sf_name[9], c_.transform, null, null);
            var val = src.ApplyDefense(type, damage*Value);
            src.ShowFightHUDInfoInBloodHPEngin(val, Soldier.HitDamType.Buff);
        }
    }

    private sealed class PurifyBuff : Buff {
        public PurifyBuff(Soldier soldier) : base(soldier, null, null) { }

        internal override void Apply(BuffRec record) {
            // No record is stored; the purify plays its effect and releases the owner's buff table
            // straight away.
            if (!string.IsNullOrEmpty(SpecialFX.sf_name[3]))
                SingletonBehaviour<FXManager>.instance.PlayFX(SpecialFX.sf_name[3], c_.pos, null, null);
            c_.buffs.Release();
        }
    }

    private sealed class ScaleBuff : Buff {
        public ScaleBuff(Soldier soldier) : base(soldier, null, null) {
            onStart = ShowBuffTip;
            onEnd = HideBuffTip;
        }

        private void SetSize(float F, float collider_r, float attackDist) {
            // The soldier's height field is set to half of F, while the controller and hit
            // listener get the full F.
            c_.height = F * 0.5f;
            c_.character.height = F;
            c_.character.radius = collider_r;
            c_.bodyRadius = collider_r;
            c_.hitListener.SetRadiusHeight(F, collider_r);
            c_.myAttackRange = attackDist;
        }

        private float m_OrgF, m_OrgColR, m_OrgAttackDist;
        private const float maxImpact = 1.3f;

        internal override void Apply(BuffRec record) {
            // A new scale is ignored while one is active, so the saved originals stay the true
            // unscaled values.
            if (IsActive) return;
            base.Apply(record);
            // A value of 0 or less falls back to maxImpact. Example: height 2 at scale 1.3 gives
            // controller height 2.6 and soldier height 1.3.
            var scale = record.value <= 0 ? maxImpact : record.value;
            m_OrgF = c_.m_Height;
            m_OrgColR = c_.bodyRadius;
            m_OrgAttackDist = c_.myAttackRange;

            c_.transform.localScale = c_.initialScale * scale;
            SetSize(
                m_OrgF * scale, 
                m_OrgColR * scale, 
                m_OrgAttackDist * scale);

            c_.SetShader(ShaderType.Highlight);
        }

        protected override void EndToRecord(BuffRec record) {
            // Restores the scale and the sizes saved in Apply, then resets the shader.
            c_.transform.localScale = c_.initialScale;
            SetSize(
                m_OrgF, 
                m_OrgColR, 
                m_OrgAttackDist);
            
            c_.SetShader(ShaderType.Default);
            base.EndToRecord(record);
        }
    }

    private sealed class HideBuff : Buff {
        public HideBuff(Soldier soldier) : base(soldier, null, null) {
            onStart = OnBegin;
            onEnd = OnEnd;
        }

        private void OnBegin(int index) {
            c_.SetShader(ShaderType.Invisible);
            c_.PlayAni(Ani_Soldier.M, false, true);
            // The character controller is turned off for the whole hide and turned back on in
            // OnEnd.
            c_.character.enabled = false;
        }

        private void OnEnd(int index) {
            c_.SetShader(ShaderType.Default);
            c_.character.enabled = true;
        }
    }

    private sealed class Teleport : Buff {
        /// <summary>
        /// Set through SetData before Apply; a null target means a jump to m_TargetPos alone.
        /// </summary>
        private Soldier m_Target;
        private Vector2 m_TargetPos;

        public Teleport(Soldier soldier) : base(soldier, null, null) { }

        internal override void Apply(BuffRec record) {
            if (m_TargetPos.x == float.MaxValue) {
                Debug.LogError("No target to teleport");
                return;
            }

            if (!string.IsNullOrEmpty(SpecialFX.sf_name[0]))
                SingletonBehaviour<FXManager>.instance.PlayFX(SpecialFX.sf_name[0], c_.transform.position, null, null);

            Vector2 pos;
            if (m_Target == null) {
                pos = m_TargetPos;
            }
            else {
                // Beside a target, the soldier lands along that team's direction, at the sum of
                // both body radii plus 0.1. Example: radii 0.5 and 0.4 put it 1.0 from the
                // target's centre. No record is kept, and y is forced to 0.
                var dir = SingletonBehaviour<LevelBehaviour>.instance.GetTeamDir(m_Target.myCamp);
                pos = m_Target.myPosition + dir * (m_Target.bodyRadius + c_.bodyRadius + 0.1f);
            }

            c_.transform.position = new Vector3(pos.x, 0, pos.y);
            c_.myPosition = pos;
            // The soldier turns to face the target only when there is one.
            if (m_Target != null) {
                var look = m_Target.myPosition - pos;
                c_.transform.rotation = Quaternion.LookRotation(new Vector3(look.x, 0, look.y));
            }
        }

        public void SetData(Soldier target, Vector2 targetPos) {
            m_Target = target;
            m_TargetPos = targetPos;
        }
    }

    private sealed class FrostBuff : Buff {
        Dictionary<BuffRec, float> m_Frosts;
        public FrostBuff(Soldier soldier) : base(soldier, null, null) {
            m_Frosts = new Dictionary<BuffRec, float>();
            onStart = OnBegin;
            onEnd = OnEnd;
            onAdd = On_Frost;
            onRemove = On_Defrost;
        }

        private void On_Frost(BuffRec record) {
            // Speed and attack are scaled by (1 - value) per record and divided back on removal,
            // so stacks multiply and can be undone in any order. Example: value 0.25 turns speed 8
            // into 6, and 6 / 0.75 gives 8 again. record.value must stay below 1.
            c_.m_Speed *= (1 - record.value);
            c_.ack *= (1 - record.value);
        }

        private void On_Defrost(BuffRec record) {
            c_.m_Speed /= (1 - record.value);
            c_.ack /= (1 - record.value);
        }

        private void OnBegin(int index) {
            c_.StopAiControl();
        }

        private void OnEnd(int index) {
            c_.ResumeAll();
        }

        public override void EndAll() {
            m_Frosts.Clear();

            base.EndAll();
        }
    }

    private sealed class CtrlShield : ReplaceBuff
    {
        public CtrlShield(Soldier soldier) : base(soldier, null, null, null)
        {
            onStart = null;
            onEnd = null;
        }

        /// <summary>
        /// Each block uses one charge by lowering Value by 1. When Value reaches 0 the setter
        /// cancels the shield, so value 2 blocks twice and the last block still returns true.
        /// </summary>
        public bool TryBlock()
        {
            if (!IsActive)    return false;
            Value--;
			SingletonBehaviour<FXManager>.instance.PlayFX(SpecialFX.sf_name[8], c_.transform, null, null);
            return true;
        }
    }

    private sealed class MagShield : ReplaceBuff
    {
        public MagShield(Soldier soldier) : base(soldier, null, null, null)
        {
            onStart = null;
            onEnd = null;
        }

        /// <summary>
        /// Absorbs magic damage up to Value and returns the rest. Example: Value 30 and hit 50
        /// leave Value at -20, which cancels the shield, and return 20. A hit of 10 leaves 20 and
        /// returns 0. Other damage types pass through unchanged.
        /// </summary>
        public float Hitted(float val, Soldier.DamType type)
        {
            if(IsActive)
            {	if(type == Soldier.DamType.Mag)
            	{    
                    val = Value-val;
                    Value = val;
                    if(val >= 0)
                    val = 0;
                    else
                    val = -val;
                    SingletonBehaviour<FXManager>.instance.PlayFX(SpecialFX.sf_name[7], c_.transform, null, null);
            	}
			}
			return val;
        }
    }

    private sealed class HpShield : ReplaceBuff
    {
        public HpShield(Soldier soldier) : base(soldier, null, null, null)
        {
            onStart = null;
            onEnd = null;
        }

        /// <summary>
        /// Works like MagShield.Hitted, but for any damage type: Value 30 against a hit of 50
        /// returns 20 and cancels the shield.
        /// </summary>
        public float Hitted(float val)
        {
            if(IsActive)
            {
                val = Value-val;
                Value = val;
                if(val >= 0)
                val = 0;
                else
                val = -val;
                SingletonBehaviour<FXManager>.instance.PlayFX(SpecialFX.sf_name[6], c_.transform, null, null);
            }
            return val;
        }
    }

    /// <summary>
    /// Uses BreakBuff's chance roll and shield check. While frozen, AI and attack effects stop and
    /// ResumeAll restores them at the end.
    /// </summary>
    private sealed class Freeze : BreakBuff {
        public Freeze(Soldier soldier) : base(soldier, null, null) {
            onStart = On_Freeze_Begin;
            onEnd = On_Freeze_End;
        }

        private void On_Freeze_Begin(int index) {
            c_.StopAiControl();
            c_.StopAttackEffect();
        }

        private void On_Freeze_End(int index) {
            c_.ResumeAll();
            c_.RecoverAttackEffect();
        }

        public override void EndAll() {
            // Attack effects are restored before the base EndAll, so clearing every record also
            // undoes the stop.
            c_.RecoverAttackEffect();
            base.EndAll();
        }
    }

    /// <summary>
    /// Uses the same chance and shield gate as Freeze but only stops attack effects, and it shows a
    /// tip.
    /// </summary>
    private sealed class Enchant : BreakBuff {
        public Enchant(Soldier soldier) : base(soldier, null, null) {
            onStart = On_Enchant_Begin;
            onEnd = On_Enchant_End;
        }

        private void On_Enchant_Begin(int index) {
            c_.StopAttackEffect();
            base.ShowBuffTip(index);
        }

        private void On_Enchant_End(int index) {
            c_.RecoverAttackEffect();
            base.HideBuffTip(index);
        }

        public override void EndAll() {
            c_.RecoverAttackEffect();
            base.EndAll();
        }
    }
}
