using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LocalUtils;

public sealed partial class Soldier : AnimationBehaviour {
    private partial class Buffs {
        private Soldier m_Soldier;
        private Buff[] m_Buffs;
        private BuffFxPlayer m_BuffFx;

        public Buffs(Soldier soldier) {
            this.m_Soldier = soldier;
            m_BuffFx = new BuffFxPlayer(soldier);
            this.m_Buffs = new Buff[41];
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
            this.m_Buffs[11] = new ReplaceBuff(soldier, null, null, On_Perform_Healing);
            this.m_Buffs[12] = new PhyBite(soldier);
            this.m_Buffs[13] = new MagBite(soldier, 13);
            this.m_Buffs[14] = new Invincible(soldier);
            this.m_Buffs[15] = new ScaleBuff(soldier);
            this.m_Buffs[16] = new HideBuff(soldier);
            this.m_Buffs[17] = new ReflectBuff(soldier);
            this.m_Buffs[18] = new PurifyBuff(soldier);
            this.m_Buffs[26] = new FrostBuff(soldier);
            this.m_Buffs[27] = new AdditiveBuff(soldier, null, null, On_Perform_DefSect);
            this.m_Buffs[28] = new AdditiveBuff(soldier, null, null, On_Perform_DefSect);
            this.m_Buffs[29] = new AdditiveBuff(soldier, null, null, On_Perform_DefSect);
            this.m_Buffs[30] = new Taunted(soldier);
            this.m_Buffs[31] = new PullBuff(soldier);
            this.m_Buffs[32] = new FleeBuff(soldier);
            this.m_Buffs[33] = new Freeze(soldier);
            this.m_Buffs[34] = new BreakBuff(soldier, null, null);
            this.m_Buffs[35] = new BreakBuff(soldier, null, null);
            this.m_Buffs[36] = new Teleport(soldier);
            this.m_Buffs[38] = new AdditiveBuff(soldier, null, null, On_Perform_Exorcism);
            this.m_Buffs[37] = new AdditiveBuff(soldier, null, null, On_Perform_AttSect);
            this.m_Buffs[39] = new Enchant(soldier);
            this.m_Buffs[40] = new ImmuneDebuff(soldier);
            for (int i = this.m_Buffs.Length - 1; i >= 0; --i) {
                this.m_Buffs[i].Id = i;
            }
            // Every id in the debuff list must be within this table's range and filled; these are
            // the buffs that purify and debuff immunity act on.
            for (int i = SkillData.BuffIds.debuffId.Count - 1; i >= 0; --i) {
                this.m_Buffs[SkillData.BuffIds.debuffId[i]].IsDebuff = true;
            }
        }

        void On_Perform_Healing(BuffRec record) {
            var heal = Mathf.RoundToInt(record.m_Value);
            var oldScore = m_Soldier.m_NowDisplayAttr.life;
            m_Soldier.m_NowDisplayAttr.life = Mathf.Min(m_Soldier.m_Attr.life, m_Soldier.m_NowDisplayAttr.life + heal);
            var val = m_Soldier.m_NowDisplayAttr.life - oldScore;
            if (val > 0) {
                GlobalDelegate.showFightHUDText(
                    m_Soldier.gameObject,
                    m_Soldier.m_Owner,
                    SingletonBehaviour<LevelBehaviour>.instance.GetTeamSpawn(m_Soldier.m_Owner),
                    FightHUDInfoType.HealHp,
                    val);
                MsgCenterT<int>.instance.Broadcast(115, new object[] {
                    m_Soldier,
                    Soldier.HitDamType.Buff, -val });
            }
        }

        void On_Perform_DefSect(BuffRec record) {
            var val = m_Soldier.GetDam(m_Soldier.m_Attr.IsPhyAtk ? Soldier.DamType.Phy : Soldier.DamType.Mag, record.m_Value);
            m_Soldier.OnHitDamage(val, Soldier.HitDamType.Buff);
        }

        void On_Perform_Exorcism(BuffRec record) {
            m_Soldier.m_CdDriver.ModifyCd(record.m_Value);
        }

        void On_Perform_AttSect(BuffRec record) {
            m_Soldier.m_CdDriver.ModifyCd(-record.m_Value);
        }
    }

    private abstract partial class Buff {
        /// <summary>
        /// A negative duration means the buff lasts while both owner and source are alive. Zero
        /// waits a single frame. The record is dropped at the end only if it is still listed, since
        /// Remove may already have taken it.
        /// </summary>
        private IEnumerator CountCo(BuffRec record) {
            m_Records.Add(record);
            if (record.m_Duration < 0) {
                while (Soldier.IsAlive(m_Owner) && Soldier.IsAlive(record.m_Src)) {
                    yield return null;
                }
            }
            else {
                object co = record.m_Duration <= 0 ? null : new WaitForSeconds(record.m_Duration);
                yield return co;
            }

            // 如果過程中殺掉後直接跳出
            if (!Soldier.IsAlive(m_Owner)) yield break;

            // Searched from the end, and only this exact record is removed; other records stay
            // even if they have equal values.
            for (int i = m_Records.Count -1; i >= 0; --i) {
                if (m_Records[i] == record) {
                    Remove(i);
                    break;
                }
            }
        }

        /// <summary>
        /// An interval of zero or less yields null, so the action runs every frame. The loop stops
        /// only when the owner dies.
        /// </summary>
        private IEnumerator RepeatCo(Action action, float interval) {
            var wait = interval > 0 ? new WaitForSeconds(interval) : null;
            while (Soldier.IsAlive(m_Owner)) {
                action();
                yield return wait;
            }
        }
    }

    private class ReplaceBuff : Buff {
        /// <summary>
        /// Holds at most one record, so the value is that record's value, or 0 while the buff is
        /// not running.
        /// </summary>
        public float Value {
            get {
                if (m_Records.Count == 0)
                    return 0;
                return m_Records[0].m_Value;
            }
            set {
                if (m_Records.Count == 0) {
                    m_Soldier.LogError("running is null, can't set it's val.");
                    return;
                }

                // Setting zero or below ends the whole buff. This is how shields and charges run
                // out.
                if (value <= 0)
                    Remove();
                else
                    m_Records[0].m_Value = value;
            }
        }

        public ReplaceBuff(Soldier soldier, Action<BuffRec> onAdd, Action<BuffRec> onRemove, Action<BuffRec> onPerform) : base(soldier, onAdd, onRemove) {
            m_OnPerform = onPerform;
        }

        private void OnPerform() {
            if (m_Records.Count == 1)
                m_OnPerform(m_Records[0]);
        }

        /// <summary>
        /// Replace semantics: a new application ends the running record first, so a fresh record
        /// overrides the old one rather than stacking.
        /// </summary>
        internal override void Apply(BuffRec record) {
            if (m_Records.Count == 1) {
                End(m_Records[0]);
            }
            base.Apply(record);
            if (m_OnPerform != null) Repeat(OnPerform, 1);
        }

        private Action<BuffRec> m_OnPerform;
    }

    private class BreakBuff : ReplaceBuff {
        public BreakBuff(Soldier soldier, Action<BuffRec> onAdd, Action<BuffRec> onRemove) : base(soldier, onAdd, onRemove, null) { }

        internal override void Apply(BuffRec record) {
            if (!m_Soldier.IsLive) return;
            // The record value is the chance to apply, compared with a combat random value. For
            // example, 0.3 lands when the random value is 0.3 or less.
            if (SingletonBehaviour<LevelBehaviour>.instance.RandomCombat.Randf() > record.m_Value) return;
            // Checked after the chance roll, so a shield charge is spent only on applications that
            // would have landed.
            var shield = (CtrlShield)m_Soldier.m_Buffs.GetBuff(10);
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
            for (int i = 0; i < m_Records.Count; ++i) {
                m_OnPerform(m_Records[i]);
            }
        }

        /// <summary>
        /// The running state is read before the add, so the add callback sees the buff's state
        /// before the record is counted.
        /// </summary>
        internal override void Apply(BuffRec record) {
            var wasRunning = IsRunning;
            if (m_OnAdd != null) m_OnAdd(record);
            StartRecord(record);
            // Only finite durations take this path, and only when this record starts the buff.
            // Later stacks go through Add alone.
            if (record.m_Duration >= 0 && !wasRunning) {
                if (IsRunning)
                    Update();
            }

            if (m_OnPerform != null) Repeat(OnPerform, 1);
        }

        private Action<BuffRec> m_OnPerform;
    }

    /// <summary>
    /// Of all the records, only the one with the highest value is applied at a time. The others
    /// wait and take over when it ends.
    /// </summary>
    private sealed class SelectBuff : Buff {
        private BuffRec m_Running;

        public SelectBuff(Soldier soldier, Action<BuffRec> onAdd, Action<BuffRec> onRemove) : base(soldier, onAdd, onRemove) {}

        protected override void EndToRecord(BuffRec record) {
            if (record == m_Running) {
                m_OnRemove(m_Running);

                // Picks the strongest remaining record. If none is left, the buff finishes.
                var best = float.MinValue;
                BuffRec select = null;
                for(int i = 0; i < m_Records.Count; i++) {
                    if (m_Records[i].m_Value > best) {
                        best = m_Records[i].m_Value;
                        select = m_Records[i];
                    }
                }

                if (select != null) {
                    m_Running = select;
                    if (m_OnAdd != null) m_OnAdd(m_Running);
                }
                else
                    Finish();
            }
        }

        internal override void Apply(BuffRec record) {
            StartRecord(record);
            if (m_Running == null) {
                m_Running = record;
                m_OnAdd(m_Running);
                Update();
            }
            else if (record.m_Value > m_Running.m_Value) {
                End(m_Running);
                m_Running = record;
                m_OnAdd(m_Running);
            }
        }

        protected override void Clear() {
            m_Running = null;
            Remove();
        }

        public override void EndAll() {
            m_Running = null;
            base.EndAll();
        }
    }

    private sealed class Invincible : ReplaceBuff {
        public Invincible(Soldier soldier) : base(soldier, null, null, null) {
            m_OnBegin = On_Invincible_Begin;
            m_OnEnd = OnEnd;
        }

        /// <summary>
        /// In prologue PvE mode this one boss never gets the invincible begin effect. Every other
        /// unit, and every other mode, does.
        /// </summary>
        private void On_Invincible_Begin(int index) {
            if (SingletonBehaviour<LevelBehaviour>.instance.m_Mode != LevelBehaviour.Mode.PVE_PROLOGUE
                || m_Soldier.name != "wujiang_bosszhangjiao") {
                    base.OnBegin(index);
            }
        }
    }

    private sealed class ImmuneDebuff : ReplaceBuff {
        public ImmuneDebuff(Soldier soldier) : base(soldier, null, null, null) { }

        public bool IsImmune(HitReactionType type) {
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
        /// The record value is a bit mask over the debuff ids below. For example, 5 sets bits 0 and
        /// 2, which covers ids 23 and 26.
        /// </summary>
        public bool IsImmune(int debuff) {
            if (m_Records.Count == 0) return false;
            var value = (int)m_Records[0].m_Value;
            int debuffIndex;
            // The bit positions follow this table, not the ids. Ids that are not listed are never
            // immune.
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
            m_OnBegin = OnBegin;
            m_OnEnd = OnEnd;
        }

        /// <summary>
        /// Heals a share of the damage dealt, capped at max life. For example, a value of 0.2 and
        /// 150 damage gives 30 hp.
        /// </summary>
        public void Bite(int damage) {
            if (IsRunning) {
                var hp = Mathf.RoundToInt(Value * damage);
                var oldScore = m_Soldier.m_NowDisplayAttr.life;
                m_Soldier.m_NowDisplayAttr.life = Mathf.Min(m_Soldier.m_NowDisplayAttr.life + hp, m_Soldier.m_Attr.life);
                // The shown and broadcast amount is the hp actually gained after the cap, so a
                // unit already at full life shows nothing.
                hp = m_Soldier.m_NowDisplayAttr.life - oldScore;
                if (hp > 0) {
                    GlobalDelegate.showFightHUDText(
                        m_Soldier.gameObject,
                        m_Soldier.m_Owner,
                        SingletonBehaviour<LevelBehaviour>.instance.GetTeamSpawn(m_Soldier.m_Owner),
                        FightHUDInfoType.BiteHp, hp);
                    // The healing is broadcast as negative damage on the same message as hits.
                    MsgCenterT<int>.instance.Broadcast(115, new object[] {
                        m_Soldier,
                        Soldier.HitDamType.Buff, -hp });
                }
            }
        }
    }

    private sealed class MagBite : Buff {
        public MagBite(Soldier soldier, int id) : base(soldier, null, null) {
        }

        /// <summary>
        /// Each second, every living source drains its value times this unit's current life. For
        /// example, 0.05 of 800 hp moves 40 hp to the source, capped at the source's max.
        /// </summary>
        private void Perform() {
            if (!Soldier.IsAlive(m_Soldier) || !SingletonBehaviour<LevelBehaviour>.instance.m_OnBattle) {
                return;
            }

            // Runs backwards so that Remove(i) for a dead source does not skip the next record.
            for (int i = m_Records.Count -1; i >= 0; --i) {
                if (Soldier.IsAlive(m_Records[i].m_Src)) {
                    var hp = Mathf.RoundToInt(m_Records[i].m_Value*m_Soldier.m_NowDisplayAttr.life);
                    if (hp > 0) {
                        m_Records[i].m_Src.m_NowDisplayAttr.life = Mathf.Min(m_Records[i].m_Src.m_NowDisplayAttr.life + hp, m_Records[i].m_Src.m_Attr.life);
                        m_Soldier.m_NowDisplayAttr.life -= hp;
                        GlobalDelegate.showFightHUDText(
                            m_Records[i].m_Src.gameObject,
                            m_Records[i].m_Src.m_Owner,
                            SingletonBehaviour<LevelBehaviour>.instance.GetTeamSpawn(m_Records[i].m_Src.m_Owner),
                            FightHUDInfoType.BiteHp, hp);
                        MsgCenterT<int>.instance.Broadcast(115, new object[] {
                        m_Records[i].m_Src,
                        Soldier.HitDamType.Buff, -hp });
                        MsgCenterT<int>.instance.Broadcast(115, new object[] {
                            m_Soldier,
                            Soldier.HitDamType.Buff, hp });
                    }
                }
                else Remove(i);
            }
        }

        internal override void Apply(BuffRec record) {
            if (!Soldier.IsAlive(record.m_Src)) return;

            base.Apply(record);

            // Keeps the link effect alive. EndToRecord sets this back to 0, and the effect's end
            // check reads it.
            record.m_Active = 1;
            GameObject ob;
            if (!string.IsNullOrEmpty(SpecialFX.sf_name[2])) {
                ob = SingletonBehaviour<FXManager>.instance.PlayCustomFX(SpecialFX.sf_name[2], m_Soldier.transform,
                    () => record.m_Active <= 0 || !Soldier.IsAlive(m_Soldier) || !Soldier.IsAlive(record.m_Src), null);
                var fxConnector = FXConnector.Connect(ob.transform, record.m_Src.transform, m_Soldier.m_CenterRadius);
            }

            Repeat(Perform, 1);
        }

        protected override void EndToRecord(BuffRec record) {
            record.m_Active = 0;
            base.EndToRecord(record);
        }
    }

    private sealed class Taunted : ReplaceBuff {
        public Taunted(Soldier soldier) : base(soldier, null, null, null) {
            m_OnBegin = OnBegin;
            m_OnEnd = On_Taunted_End;
        }

        /// <summary>
        /// When the taunt ends, the unit moves on from its current fight mode: a warning unit
        /// starts attacking, and anything else goes back to warning.
        /// </summary>
        private void On_Taunted_End(int index) {
            if (m_Soldier.m_FightMode == Soldier.FightMode.Warnning)
                m_Soldier.StartAttack();
            else
                m_Soldier.StartWarn();
        }

        /// <summary>
        /// A control shield charge cancels the taunt completely, so the hate target is left
        /// unchanged.
        /// </summary>
        internal override void Apply(BuffRec record) {
            var shield = (CtrlShield)m_Soldier.m_Buffs.GetBuff(10);
            if (shield.TryBlock()) {
                return;
            }

            base.Apply(record);
            m_Soldier.UpdateHateTarget(record.m_Src);
        }
    }

    private sealed class PullBuff : Buff {
        private float m_Duration;
        private float m_StartTime;
        private Vector2 m_Begin;
        private Vector2 m_Push;
        public PullBuff(Soldier soldier) : base(soldier, null, null) { }

        private void Perform() {
            // t runs from 0 to 1 over the record's duration, giving a linear move from the start
            // point to the start point plus the push.
            float t = Mathf.Clamp01((Time.time - m_StartTime) / m_Duration);
            var newVal = m_Begin + m_Push * t;
            // Moves by the difference from the current RVO position, so the controller's collision
            // still applies each frame.
            var v2 = newVal - m_Soldier.m_RvoPos;
            var collisionFlags = m_Soldier.m_Controller.Move(new Vector3(v2.x, 0, v2.y));
            var pos = m_Soldier.transform.position;
            m_Soldier.m_TargetMovePos = new Vector2(pos.x, pos.z);
        }

        internal override void Apply(BuffRec record) {
            if (!m_Soldier.IsLive) return;
            var shield = (CtrlShield)m_Soldier.m_Buffs.GetBuff(10);
            if (shield.TryBlock()) {
                return;
            }

            if (m_Records.Count == 1) {
                End(m_Records[0]);
            }

            base.Apply(record);

            m_Duration = record.m_Duration;
            m_StartTime = Time.time;

            // begin
            m_Begin = m_Soldier.m_TargetMovePos;
            
            // A skill target x of float.MaxValue means no target point, so the pull goes toward
            // the source's position instead.
            var target = record.m_Skill.m_TargetPos.x != float.MaxValue ? record.m_Skill.m_TargetPos : record.m_Src.m_TargetMovePos;

            m_Push = target - m_Begin;
            var mag = m_Push.magnitude;
            // The push length is capped at the record value. For example, a target 10 away with a
            // value of 4 gives a push of length 4 in the same direction.
            m_Push *= Mathf.Min(mag, record.m_Value) / mag;

            // Zero interval, so the position is updated every frame.
            Repeat(Perform, 0);
        }
    }

    private sealed class FleeBuff : Buff {
        public FleeBuff(Soldier soldier) : base(soldier, null, null) { }

        private void Perform() {
            // A flee step is skipped in any hit state. Bounce and push are also logged as errors.
            if (m_Soldier.HitState == Soldier.HitBySkillState.Bounce || m_Soldier.HitState == Soldier.HitBySkillState.Push) {
                Debug.LogError("can't be bounced or pushed, with Flee");
                return;
            }

            if (m_Soldier.HitState != Soldier.HitBySkillState.None) {
                return;
            }
            m_Soldier.PlayAnimate(Ani_Soldier.N, false, true);
            m_Soldier.m_NavPath.MoveToOppPos();
            m_Soldier.m_NavPath.Update();

            var resultPos = m_Soldier.transform.position;
            m_Soldier.m_TargetMovePos = new Vector2(resultPos.x, resultPos.z);
            // The nav step may leave the playable area. The corrected position is written back to
            // the transform.
            if (SingletonBehaviour<LevelBehaviour>.instance.CorrectPos(ref m_Soldier.m_TargetMovePos)) {
                m_Soldier.transform.position = m_Soldier.m_TargetMovePos.ToVec3();
            }

            m_Soldier.transform.rotation = Quaternion.LookRotation(new Vector3(m_Soldier.m_NavPath.m_Dir.x, 0, m_Soldier.m_NavPath.m_Dir.y));
        }

        internal override void Apply(BuffRec record) {
            if (!m_Soldier.IsLive) return;

            var shield = (CtrlShield)m_Soldier.m_Buffs.GetBuff(10);
            if (shield.TryBlock()) {
                return;
            }

            if (m_Records.Count == 1) {
                End(m_Records[0]);
            }

            base.Apply(record);

            Repeat(Perform, 0);
        }
    }

    private sealed class DamBuff : Buff {
        public DamBuff(Soldier soldier) : base(soldier, null, null) {}

        internal override void Apply(BuffRec record) {
            // Applied at once and never kept. The duration field carries the damage type.
            var type = (DamType)(int)record.m_Duration;
            var val = m_Soldier.GetDam(type, record.m_Value);
            if (val > 0) {
                m_Soldier.OnHitDamage(val, Soldier.HitDamType.Buff);
            }
        }
    }

    private sealed class Ifdebuff : Buff {
        public Ifdebuff(Soldier soldier) : base(soldier, null, null) { }

        internal override void Apply(BuffRec record) {
            // The value packs an id and an amount as id*10000 + rest. A positive rest gives
            // rest*0.001. For example, 230500 forwards id 23 with a value of 0.5.
            const int percent = 10000;
            var val = (int)record.m_Value;
            
            m_Soldier.m_Buffs.On_BuffStatus(val/percent, record.m_Src, record.m_Skill, (val%percent > 0) ? 0.001f * (val%percent) : -(val%percent), record.m_Duration);
        }
    }

    private sealed class ReflectBuff : ReplaceBuff {
        public ReflectBuff(Soldier soldier) : base(soldier, null, null, null) {
            m_OnBegin = OnBegin;
            m_OnEnd = OnEnd;
        }

        /// <summary>
        /// Real damage is never reflected. Other types return damage times the value, and go
        /// through the source's own damage reduction.
        /// </summary>
        public void Reflect(Soldier src, DamType type, float damage) {
            if (!IsRunning) return;
            if (type == DamType.Real) return;
            var fx = SingletonBehaviour<FXManager>.instance.PlayCustomFX(SpecialFX.sf_name[9], m_Soldier.transform, null, null);
            var val = src.GetDam(type, damage*Value);
            src.OnHitDamage(val, Soldier.HitDamType.Buff);
        }
    }

    private sealed class PurifyBuff : Buff {
        public PurifyBuff(Soldier soldier) : base(soldier, null, null) { }

        /// <summary>
        /// Never stored as a record. It clears the other buffs at once.
        /// </summary>
        internal override void Apply(BuffRec record) {
            if (!string.IsNullOrEmpty(SpecialFX.sf_name[3]))
                SingletonBehaviour<FXManager>.instance.PlayCustomFX(SpecialFX.sf_name[3], m_Soldier.pos, null, null);
            m_Soldier.m_Buffs.Purify();
        }
    }

    private sealed class ScaleBuff : Buff {
        public ScaleBuff(Soldier soldier) : base(soldier, null, null) {
            m_OnBegin = OnBegin;
            m_OnEnd = OnEnd;
        }

        private void SetSize(float F, float collider_r, float attackDist) {
            m_Soldier.m_CenterRadius = F * 0.5f;
            m_Soldier.m_Controller.height = F;
            m_Soldier.m_Controller.radius = collider_r;
            m_Soldier.m_ColliderRadius = collider_r;
            m_Soldier.m_RvoAgent.SetRadiusHeight(F, collider_r);
            m_Soldier.m_AttackDist = attackDist;
        }

        private float m_OrgF, m_OrgColR, m_OrgAttackDist;
        private const float maxImpact = 1.3f;

        internal override void Apply(BuffRec record) {
            // Does not stack or refresh while already running, so the saved sizes stay the
            // unscaled ones.
            if (IsRunning) return;
            base.Apply(record);
            // A value of zero or below uses the default scale of 1.3.
            var scale = record.m_Value <= 0 ? maxImpact : record.m_Value;
            // The original sizes are saved here so that EndToRecord can restore them exactly.
            m_OrgF = m_Soldier.m_Height;
            m_OrgColR = m_Soldier.m_ColliderRadius;
            m_OrgAttackDist = m_Soldier.m_AttackDist;

            m_Soldier.transform.localScale = m_Soldier.m_Scale * scale;
            SetSize(
                m_OrgF * scale, 
                m_OrgColR * scale, 
                m_OrgAttackDist * scale);

            m_Soldier.ChangeRenderShaderTo(ShaderType.Highlight);
        }

        protected override void EndToRecord(BuffRec record) {
            m_Soldier.transform.localScale = m_Soldier.m_Scale;
            SetSize(
                m_OrgF, 
                m_OrgColR, 
                m_OrgAttackDist);
            
            m_Soldier.ChangeRenderShaderTo(ShaderType.Default);
            base.EndToRecord(record);
        }
    }

    private sealed class HideBuff : Buff {
        public HideBuff(Soldier soldier) : base(soldier, null, null) {
            m_OnBegin = OnBegin;
            m_OnEnd = OnEnd;
        }

        private void OnBegin(int index) {
            m_Soldier.ChangeRenderShaderTo(ShaderType.Invisible);
            m_Soldier.PlayAnimate(Ani_Soldier.M, false, true);
            // The controller is disabled while hidden and re-enabled at the end.
            m_Soldier.m_Controller.enabled = false;
        }

        private void OnEnd(int index) {
            m_Soldier.ChangeRenderShaderTo(ShaderType.Default);
            m_Soldier.m_Controller.enabled = true;
        }
    }

    private sealed class Teleport : Buff {
        private Soldier m_Target;
        private Vector2 m_TargetPos;

        public Teleport(Soldier soldier) : base(soldier, null, null) { }

        internal override void Apply(BuffRec record) {
            // An x of float.MaxValue marks that SetData gave no position. SetData must be called
            // before applying.
            if (m_TargetPos.x == float.MaxValue) {
                Debug.LogError("No target to teleport");
                return;
            }

            if (!string.IsNullOrEmpty(SpecialFX.sf_name[0]))
                SingletonBehaviour<FXManager>.instance.PlayCustomFX(SpecialFX.sf_name[0], m_Soldier.transform.position, null, null);

            Vector2 pos;
            if (m_Target == null) {
                pos = m_TargetPos;
            }
            else {
                var dir = SingletonBehaviour<LevelBehaviour>.instance.GetTeamDir(m_Target.m_Owner);
                // Lands just in front of the target along its team direction, clear of both
                // colliders with a 0.1 gap.
                pos = m_Target.m_TargetMovePos + dir * (m_Target.m_ColliderRadius + m_Soldier.m_ColliderRadius + 0.1f);
            }

            m_Soldier.transform.position = new Vector3(pos.x, 0, pos.y);
            m_Soldier.m_TargetMovePos = pos;
            if (m_Target != null) {
                var look = m_Target.m_TargetMovePos - pos;
                m_Soldier.transform.rotation = Quaternion.LookRotation(new Vector3(look.x, 0, look.y));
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
            m_OnBegin = OnBegin;
            m_OnEnd = OnEnd;
            m_OnAdd = On_Frost;
            m_OnRemove = On_Defrost;
        }

        /// <summary>
        /// The slow multiplies and the removal divides, so each record undoes exactly its own
        /// share. For example, 0.3 takes speed 10 to 7, and 7/0.7 gives 10 back. Values must stay
        /// below 1.
        /// </summary>
        private void On_Frost(BuffRec record) {
            m_Soldier.m_Speed *= (1 - record.m_Value);
            m_Soldier.m_RunSpeed *= (1 - record.m_Value);
        }

        private void On_Defrost(BuffRec record) {
            m_Soldier.m_Speed /= (1 - record.m_Value);
            m_Soldier.m_RunSpeed /= (1 - record.m_Value);
        }

        private void OnBegin(int index) {
            m_Soldier.StopAiControl();
        }

        private void OnEnd(int index) {
            m_Soldier.RecoverAi();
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
            m_OnBegin = null;
            m_OnEnd = null;
        }

        /// <summary>
        /// Each blocked control effect spends one charge. When the last charge is used, the setter
        /// ends the shield.
        /// </summary>
        public bool TryBlock()
        {
            if (!IsRunning)    return false;
            Value--;
			GameObject ob = SingletonBehaviour<FXManager>.instance.PlayCustomFX(SpecialFX.sf_name[8], m_Soldier.transform, null, null);
            return true;
        }
    }

    private sealed class MagShield : ReplaceBuff
    {
        public MagShield(Soldier soldier) : base(soldier, null, null, null)
        {
            m_OnBegin = null;
            m_OnEnd = null;
        }

        /// <summary>
        /// Only magic damage is absorbed. Returns the part left over, for example a 50 shield hit
        /// for 80 ends and passes on 30.
        /// </summary>
        public float Hitted(float val, Soldier.DamType type)
        {
            if(IsRunning)
            {	if(type == Soldier.DamType.Mag)
            	{    
                    val = Value-val;
                    Value = val;
                    if(val >= 0)
                    val = 0;
                    else
                    val = -val;
                    GameObject ob = SingletonBehaviour<FXManager>.instance.PlayCustomFX(SpecialFX.sf_name[7], m_Soldier.transform, null, null);
            	}
			}
			return val;
        }
    }

    private sealed class HpShield : ReplaceBuff
    {
        public HpShield(Soldier soldier) : base(soldier, null, null, null)
        {
            m_OnBegin = null;
            m_OnEnd = null;
        }

        /// <summary>
        /// Absorbs any damage type. Returns the overflow. A hit equal to the shield ends it and
        /// passes on 0.
        /// </summary>
        public float Hitted(float val)
        {
            if(IsRunning)
            {
                val = Value-val;
                Value = val;
                if(val >= 0)
                val = 0;
                else
                val = -val;
                GameObject ob = SingletonBehaviour<FXManager>.instance.PlayCustomFX(SpecialFX.sf_name[6], m_Soldier.transform, null, null);
            }
            return val;
        }
    }

    private sealed class Freeze : BreakBuff {
        public Freeze(Soldier soldier) : base(soldier, null, null) {
            m_OnBegin = On_Freeze_Begin;
            m_OnEnd = On_Freeze_End;
        }

        private void On_Freeze_Begin(int index) {
            m_Soldier.StopAiControl();
            m_Soldier.StopAttackEffect();
        }

        private void On_Freeze_End(int index) {
            m_Soldier.RecoverAi();
            m_Soldier.RecoverAttackEffect();
        }

        /// <summary>
        /// Attack effects are restored even when everything is cleared without the normal end
        /// callback.
        /// </summary>
        public override void EndAll() {
            m_Soldier.RecoverAttackEffect();
            base.EndAll();
        }
    }

    private sealed class Enchant : BreakBuff {
        public Enchant(Soldier soldier) : base(soldier, null, null) {
            m_OnBegin = On_Enchant_Begin;
            m_OnEnd = On_Enchant_End;
        }

        private void On_Enchant_Begin(int index) {
            m_Soldier.StopAttackEffect();
            base.OnBegin(index);
        }

        private void On_Enchant_End(int index) {
            m_Soldier.RecoverAttackEffect();
            base.OnEnd(index);
        }

        /// <summary>
        /// Same as Freeze: clearing all buffs must still restore attack effects.
        /// </summary>
        public override void EndAll() {
            m_Soldier.RecoverAttackEffect();
            base.EndAll();
        }
    }
}
