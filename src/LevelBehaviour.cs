using Pathfinding.Serialization.JsonFx;
using ObjectTable;
using ProtoBuf;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;
using LocalUtils.Animations;
using LocalUtils.AdditionalMath;

/// <summary>
/// Flocks and other code reach this object only through
/// SingletonBehaviour&lt;LevelBehaviour&gt;.instance, so the soldier and warrior lists below act as
/// one shared battle state. The lists are created in Awake, so nothing may touch them before Awake
/// has run.
/// </summary>
public sealed class LevelBehaviour : SingletonBehaviour<LevelBehaviour>, MsgCenterT<int>.IObservable {

    /// <summary>
    /// Request body for the "showSkill" call in Enum_ShowSkill; field 1 is required, so a request
    /// without a name does not serialize as valid.
    /// </summary>
    [ProtoContract]
    private class WDRequest {
        [ProtoMember(1, IsRequired = true)]
        public string name;
    }

    /// <summary>
    /// Reply to the "showSkill" call; Enum_ShowSkill caches its data in oneSkillBuffer under the
    /// requested name.
    /// </summary>
    [ProtoContract]
    private class WDResponse {
        [ProtoMember(1, IsRequired = true)]
        public WarriorData data;
    }

    /// <summary>
    /// Chooses what Enum_GameOver does before the shared report: Win plays the slow-motion effect
    /// and celebrations, Lose makes camp B celebrate, Dead kills camp A first, and UserExited goes
    /// straight to the report.
    /// </summary>
    private enum GameOverType {
        Win,
        Lose,
        Dead,
        UserExited
    }

    /// <summary>
    /// Set from info.mode at the start of Enum_DoBattle; it then drives the map type, flock
    /// placement, vision ranges, the spawn column spacing, the start-up path and which results the
    /// end report carries.
    /// </summary>
    public enum Mode {
        None,
        PVE,
        PVP,
        PVE_ART,
        PVE_SHOWSKILL,
        PVE_ALLWAYSATTACK,
        PVE_PROLOGUE,
        PVE_LIEZHUAN,
        PVE_WORLDBOSS,
        PVP_TONGTIAN,
    }

    /// <summary>
    /// 副本类型
    /// </summary>
    private enum MapType {
        /// <summary>
        /// 我们的城
        /// </summary>
        Castle,

        /// <summary>
        /// 敌人的城
        /// </summary>
        OpponentCastle,

        /// <summary>
        /// 野外
        /// </summary>
        SinCity
    }
    
    /// <summary>
    /// Maps FlockData.typeId to a flock class: 0 gives PlayerFlock, 1 to 3 give ContiFlock, and any
    /// other value returns null to the caller.
    /// </summary>
    private sealed class FlockFactory {
        public static FlockBase Create(FlockData fd, float roadWidth, Soldier.CampType CampType) {
            switch (fd.typeId) {
                case 0:
                    return new PlayerFlock(fd, roadWidth, CampType);
                case 1:
                case 2:
                case 3:
                    return new ContiFlock(fd, roadWidth, CampType);
                default:
                    return null;
            }
        }
    }

    private abstract class FlockBase {
        /// <summary>
        /// One spawn slot. warriorId indexes the camp's warrior list (warriorA or warriorB); a
        /// negative warriorId is never spawned. posId keeps the slot's original order, and isBoss
        /// marks the soldier for SetCampType_BOSS.
        /// </summary>
        protected struct Rec {
            public int warriorId, posId;
            public bool isBoss;

            public Rec(int warriorId, int posId, bool isBoss) {
                this.warriorId = warriorId;
                this.posId     = posId;
                this.isBoss    = isBoss;
            }

            public override string ToString() {
                return string.Format("warriorId {0}, posId {1}, isBoss {2}", this.warriorId, this.posId, this.isBoss);
            }
        }

        /// <summary>
        /// ContiFlock also uses this value as its column spacing outside PVE_SHOWSKILL.
        /// </summary>
        public const float BattleEndLag = 2.5f;
        /// <summary>
        /// ContiFlock falls back to this when its refill threshold works out to zero.
        /// </summary>
        public const int _MaxSoldierOnScreenCount = 4;
        public const int _MaxSoldierCount = 16;

        protected float roadWidth;
        protected Soldier.CampType CampType;
        protected Vector2 position;
        protected Vector2 dir;
        protected Vector2 tangent;
        protected List<Rec> recs;
        protected Soldier.FightMode fightMode;
        protected int typeId;
        protected bool perfect;

        protected FlockBase() { }

        /// <summary>
        /// Spawns whatever this flock is due to spawn this frame. It returns true while recs still
        /// holds entries, and LevelBehaviour.Update removes an enemy wave once it returns false.
        /// </summary>
        public abstract bool Update(bool forward);

        /// <summary>
        /// Builds recs so that the next soldier to spawn sits at the end of the list, because both
        /// subclasses take from the end. For example, warriorId [5, 7, 9] gives posIds 0, 1 and 2;
        /// sorting by descending posId yields 2, 1, 0, and the first spawn takes posId 0.
        /// </summary>
        public FlockBase(FlockData fd, float roadWidth, Soldier.CampType CampType) {
            this.typeId = fd.typeId;
            position    = new Vector2(fd.posX, fd.posY);
            dir         = new Vector2(fd.dirX, fd.dirY).normalized;
            tangent     = new Vector2(dir.y, -dir.x);
            // isOffensive takes precedence over isPassive; with neither flag set the soldiers
            // fight in Active mode.
            fightMode   = fd.isOffensive ? Soldier.FightMode.ActiveAndMove : (fd.isPassive ? Soldier.FightMode.Passive : Soldier.FightMode.Active);

            this.recs = new List<Rec>();

            for(int i = 0; i < fd.warriorId.Count; ++i) {
                // Boss marks only apply to non-player flocks (typeId other than 0).
                var isBoss = (fd.typeId != 0) && fd.bossId.Contains(fd.warriorId[i]);
                recs.Add(new Rec(fd.warriorId[i], i, isBoss));
            }

            // A negative first id on a non-player flock selects Reverse instead of Sort. Because
            // posId equals the list index, both give the same descending order. This branch reads
            // warriorId[0], so a non-player flock needs at least one id.
            this.perfect = fd.typeId != 0 && fd.warriorId[0] < 0;
            if (perfect) {
                recs.Reverse();
            }
            else {
                recs.Sort((x, y) => { return y.posId - x.posId; });
            }

            this.CampType  = CampType;
            // Keeps 90% of the width it is given; Enum_DoBattle passes the full map road width
            // here.
            this.roadWidth = roadWidth * 0.9f;
        }

        /// <summary>
        /// Counts only slots with a non-negative warriorId, so empty slots are excluded.
        /// </summary>
        public int SoldierCount {
            get {
                int c = 0;
                recs.ForEach(x => { if (x.warriorId >= 0) ++c; });
                return c;
            }
        }

        /// <summary>
        /// Takes the camp's warrior list and live list from the singleton, and gets a pooled or new
        /// soldier from GenSoldier. It then places, configures and activates the soldier and
        /// appends it to the live list. StartSoldier and the callback run only when start is true;
        /// otherwise the soldier waits for DoStartBattle. RawPlantStatus is true for every camp B
        /// soldier, and for camp A only in PVP.
        /// </summary>
        protected Soldier CreateSoldier(Rec rec, Vector2 pos, Vector2 lookDir, bool start, Action<Soldier> call=null) {
            List<WarriorData> warriorList;
            List<Soldier> soldierList;
            if(CampType == Soldier.CampType.A) {
                warriorList = SingletonBehaviour<LevelBehaviour>.instance.warriorA;
                soldierList = SingletonBehaviour<LevelBehaviour>.instance.soldierA;
            }
            else {
                warriorList = SingletonBehaviour<LevelBehaviour>.instance.warriorB;
                soldierList = SingletonBehaviour<LevelBehaviour>.instance.soldierB;
            }
            // rec.warriorId must be a valid non-negative index; every caller checks for a negative
            // id before calling.
            Soldier soldier = SingletonBehaviour<LevelBehaviour>.instance.GenSoldier(CampType, warriorList[rec.warriorId]);
            soldier.SetPosition(pos.x, pos.y, lookDir);
            soldier.MyFightMode = fightMode;
            if (rec.isBoss) {
                soldier.SetCampType_BOSS();
            }
            LocalUtils.Utils.SetActive(soldier.gameObject, true);
            soldierList.Add(soldier);
            if (start) {
                SingletonBehaviour<LevelBehaviour>.instance.StartSoldier(soldier);
                if (call != null) {
                    call(soldier);
                }
            }
            soldier.RawPlantStatus = soldier.Camp == Soldier.CampType.B || (soldier.Camp == Soldier.CampType.A && SingletonBehaviour<LevelBehaviour>.instance.mode == Mode.PVP);
            return soldier;
        }

        /// <summary>
        /// Converts flock-local coordinates (x across the road, y along dir) to world coordinates.
        /// For example, position (0,-2) with dir (0,1) gives tangent (1,0), so p (-1.5,-3.5) maps
        /// to (-1.5,-5.5).
        /// </summary>
        protected Vector2 WorldPos(Vector2 p) {
            return position + tangent * p.x + dir * p.y;
        }

        /// <summary>
        /// Row spacing along the flock direction: rowType 0 gives 2.5 and every other rowType gives
        /// 3.
        /// </summary>
        protected static float GetRowDistance(int type) {
            if (type == 0) {
                return 2.5f;
            }
            else {
                return 3f;
            }
        }

        public Vector2 Position {
            get { return position; }
        }
    }

    /// <summary>
    /// Player camp flock. The first Update places up to four soldiers in a two-column grid; later
    /// calls bring in more from the camera edge so that up to four stay alive.
    /// </summary>
    private sealed class PlayerFlock : FlockBase {
        private const int _dieBanMaxCount = 4;
        private const int _dieBanRow = 2;
        private const float _dieBanForwardDistance = 3f;
        public const float DiebanDistance = 3.5f;

        private bool firstRun;

        public PlayerFlock(FlockData fd, float roadWidth, Soldier.CampType CampType)
            : base(fd, roadWidth, CampType) {
        }

        /// <summary>
        /// Maps a slot index to a grid cell with row = index / column and col = index % column. x =
        /// halfRoadWidth + offWidth * col and y = battleDistance - offHeight * row. With the
        /// arguments used here, index 3 and column 2 give row 1 and col 1, so x = -1.5 + 3 = 1.5
        /// and y = 0 - 3.5 = -3.5.
        /// </summary>
        private static Vector2 GetDiebanSoldierPosition(int index, float battleDistance, float halfRoadWidth, int column, float offWidth, float offHeight) {
            Vector2 pos;
            int row = index / column;
            int col = index - row * column;
            pos.x = halfRoadWidth + offWidth * col;
            pos.y = battleDistance - offHeight * row;
            return pos;
        }

        public override bool Update(bool forward) {
            // The first call places the last min(recs.Count, 4) entries at grid cells taken from
            // their posId. Entries with a negative warriorId still use up a slot and are removed.
            if (!firstRun) {
                var c = Mathf.Min(recs.Count, _dieBanMaxCount);
                for (int i = recs.Count - 1; i >= (recs.Count - c); --i) {
                    var rec = recs[i];
                    var pos = GetDiebanSoldierPosition(rec.posId, 0f, -1.5f, _dieBanRow, _dieBanForwardDistance, DiebanDistance);
                    if (recs[i].warriorId >= 0) {
                        CreateSoldier(recs[i], WorldPos(pos), dir, forward);
                    }
                }

                // Removal waits until after the loop so the indices used inside it stay valid.
                recs.RemoveRange(recs.Count - c, c);

                firstRun = true;
            }
            else if (recs.Count > 0) {
                // Reinforcements enter at the camera's edge: the camera's halfLeft z, moved back
                // by halfWidth for camp A and forward by halfWidth for camp B.
                var cameraZ = SingletonBehaviour<BattleCamera>.instance.halfLeft.z + (CampType == Soldier.CampType.A ? -SingletonBehaviour<BattleCamera>.instance.halfWidth : SingletonBehaviour<BattleCamera>.instance.halfWidth);

                var soldierList = CampType == Soldier.CampType.A ? SingletonBehaviour<LevelBehaviour>.instance.soldierA : SingletonBehaviour<LevelBehaviour>.instance.soldierB;

                // Refills only while fewer than four soldiers of this camp are alive, and only up
                // to the gap. With 1 alive and 5 entries left, c = min(5, 3) = 3.
                if (soldierList.Count < _dieBanMaxCount) {
                    var c = Mathf.Min(recs.Count, (_dieBanMaxCount - soldierList.Count));
                    for (int i = recs.Count - 1; i >= (recs.Count - c); --i) {
                        var rec = recs[i];
                        var pos = GetDiebanSoldierPosition(rec.posId, 0f, -1.5f, _dieBanRow, _dieBanForwardDistance, DiebanDistance);
                        // The base point is (pos.x, cameraZ), and tangent * pos.x + dir * pos.y is
                        // added to it. For pos (1.5,-3.5), dir (0,1), tangent (1,0) and cameraZ
                        // 10, the result is (3, 6.5).
                        pos = new Vector2(pos.x, cameraZ) + tangent * pos.x + dir * pos.y;
                        if (recs[i].warriorId >= 0) {
                            CreateSoldier(recs[i], pos, dir, forward);
                        }
                    }
                    recs.RemoveRange(recs.Count - c, c);
                }
            }
            // True while entries remain; entries are consumed only on frames when the alive count
            // is below four.
            return recs.Count > 0;
        }
    }

    /// <summary>
    /// Enemy-style flock fed by FlockData.UnfoldWarriorId. Each row in recs starts with a header
    /// entry, which FlockData.Decode turns into rowType and column count; the row's soldier slots
    /// follow it. Rows can be split across calls, so the position within the current row is kept in
    /// fields.
    /// </summary>
    private sealed class ContiFlock : FlockBase {
        /// <summary>
        /// Whether the initial body has been placed; once set, Update only refills.
        /// </summary>
        private bool piled;
        /// <summary>
        /// Caps how many soldiers of this camp may be alive when refilling; at most the number of
        /// entries, headers included.
        /// </summary>
        private int createLimited;
        /// <summary>
        /// Slots left to fill in the current row. Zero means the next entry at the end of recs is
        /// read as a row header.
        /// </summary>
        private int remaining;
        private int rowType;
        private int column;
        private int maxCol;
        private int maxRow;
        private float rowDistance;
        /// <summary>
        /// Refills start when fewer than this many soldiers of the camp are alive.
        /// </summary>
        private int supply;
        /// <summary>
        /// Column spacing used by RowPos.
        /// </summary>
        private float interval;

        /// <summary>
        /// Does not call the base constructor that takes FlockData, so it repeats that setup
        /// itself. Here every entry may be a boss, whatever the typeId. The final Reverse puts the
        /// first unfolded entry, a row header, at the end where SetBody starts reading.
        /// </summary>
        public ContiFlock(FlockData fd, float roadWidth, Soldier.CampType CampType) {
            this.typeId   = fd.typeId;
            this.position = new Vector2(fd.posX, fd.posY);
            this.dir      = new Vector2(fd.dirX, fd.dirY).normalized;
            this.tangent  = new Vector2(this.dir.y, -this.dir.x);

            this.fightMode = fd.isOffensive ? Soldier.FightMode.ActiveAndMove : (fd.isPassive ? Soldier.FightMode.Passive : Soldier.FightMode.Active);

            this.recs = new List<Rec>();
            var units = fd.UnfoldWarriorId();
            for (int i = 0; i < units.Count; ++i) {
                var isBoss = fd.bossId.Contains(units[i]);
                recs.Add(new Rec(units[i], i, isBoss));
            }
            recs.Reverse();

            this.CampType  = CampType;
            this.roadWidth = roadWidth * 0.9f;

            this.createLimited = Mathf.Min(fd.createCnt, recs.Count);
            piled = false;

            // For example, createCnt 6 with supplementCnt 0 gives min 0, which falls back to 4, so
            // refills begin when fewer than 4 are alive.
            supply      = Mathf.Min(fd.createCnt, fd.supplementCnt);
            if (supply == 0) {
                supply = FlockBase._MaxSoldierOnScreenCount;
            }
            // Starts at -1 so the first header raises it to row 0.
            maxRow = -1;

            // Spawn columns are 2.5 apart normally and 1.5 apart in PVE_SHOWSKILL.
            interval = SingletonBehaviour<LevelBehaviour>.instance.mode != LevelBehaviour.Mode.PVE_SHOWSKILL ? FlockBase.BattleEndLag : 1.5f;
        }

        /// <summary>
        /// Until the body is placed, typeId picks when and where. After that, each call tops the
        /// camp up toward createLimited once the alive count falls below supply.
        /// </summary>
        public override bool Update(bool forward) {
            if (!piled) {
                switch (typeId) {
                    case 2: {
                        // typeId 2 places the whole initial body just beyond the camera's far edge
                        // (plus 1.2), offset by the flock's own y.
                        float z = SingletonBehaviour<BattleCamera>.instance.halfLeft.z + SingletonBehaviour<BattleCamera>.instance.halfWidth + 1.2f + position.y;
                        SetBody(forward, createLimited, z);
                        piled = true;
                        break;
                    }
                    // typeId 3 places the body at once at the flock's own y. Enum_DoBattle forces
                    // this type on enemy flocks in PVE_WORLDBOSS and PVE_SHOWSKILL, and
                    // PrepareShowSkillLevel forces it on the player flock.
                    case 3:
                        SetBody(forward, createLimited, position.y);
                        piled = true;
                        break;
                    default: {
                        // Any other typeId waits for the camera to come close and returns true
                        // each frame until then. For example, halfLeft.z 10, halfWidth 6 and
                        // position.y 17 give 7 < 8.4, so the body is placed.
                        if (position.y - SingletonBehaviour<BattleCamera>.instance.halfLeft.z < (SingletonBehaviour<BattleCamera>.instance.halfWidth + 2.4f)) {
                            SetBody(forward, createLimited, position.y);
                            piled = true;
                        }
                        break;
                    }
                }

                // LevelStart is broadcast only on the frame the body is placed.
                if (piled) {
                    MsgCenterT<int>.instance.Broadcast((int)MsgTypeInGlobal.LevelStart, null);
                }
            }
            else {
                var soldierList = CampType == Soldier.CampType.A ? SingletonBehaviour<LevelBehaviour>.instance.soldierA : SingletonBehaviour<LevelBehaviour>.instance.soldierB;
                // For example, createLimited 6, 3 alive and 10 entries left give count = min(10,
                // 3) = 3. These spawn past the camera edge and walk forward once started.
                if ((soldierList.Count < supply)) {
                    float z = SingletonBehaviour<BattleCamera>.instance.halfLeft.z + SingletonBehaviour<BattleCamera>.instance.halfWidth + 1.2f;
                    int count = Mathf.Min(recs.Count, createLimited - soldierList.Count);
                    SetBody(forward, count, z, ForwardAfterStart, true);
                }
            }
            return recs.Count > 0;
        }

        /// <summary>
        /// Runs only for soldiers that were started in CreateSoldier, switching them to moving
        /// attack and sending them forward.
        /// </summary>
        private void ForwardAfterStart(Soldier s) {
            s.MyFightMode = Soldier.FightMode.ActiveAndMove;
            s.MoveForward();
        }

        /// <summary>
        /// The base is (position.x, y). A refill passes newRow true, which drops the along-dir
        /// offset so each refilled row sits at the given y. For example, with tangent (1,0), dir
        /// (0,1), y 20 and posInFlock (-2.5,-3): newRow gives (-2.5, 20), otherwise (-2.5, 17).
        /// </summary>
        private Vector2 WorldPos(Vector2 posInFlock, float y, bool newRow) {
            if (newRow) {
                return new Vector2(position.x, y) + tangent * posInFlock.x;
            }
            else {
                return new Vector2(position.x, y) + tangent * posInFlock.x + dir * posInFlock.y;
            }
        }

        /// <summary>
        /// Row widths 1 to 5 pass through; any other width is logged and becomes 0. A row of width
        /// 0 consumes only its header, and the entry after it is read as the next header.
        /// </summary>
        private int GetRowType(int maxRank) {
            switch (maxRank) {
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 3;
                case 4:
                    return 4;
                case 5:
                    return 5;
                default:
                    Debug.Log(string.Format("rowType {0} is invalid.",maxRank));
                    return 0;
            }
        }

        /// <summary>
        /// Centers the columns of a row around 0, spaced by interval. For a width of 3 with
        /// interval 2.5, columns 0, 1 and 2 go to -2.5, 0 and 2.5. Callers pass the decoded column
        /// count as rowType.
        /// </summary>
        private float RowPos(int rowType, int colPos) {
            switch (rowType) {
                case 1:
                    return 0f;
                case 2:
                    return interval * (-0.5f + colPos);
                case 3:
                    return interval * (-1f + colPos);
                case 4:
                    return interval * (-1.5f + colPos);
                case 5:
                    return interval * (-2f + colPos);
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Spawns up to count slots from the end of recs, empty slots included. A partly filled row
        /// is finished first. Otherwise the last entry is a header: it is decoded and removed
        /// together with the slots that follow it. rowDistance then moves back one row spacing, so
        /// rows in the initial body are staggered along dir.
        /// </summary>
        private void SetBody(bool forward, int count, float z, Action<Soldier> call=null, bool soldierForward=false) {
            while ((count > 0) && (recs.Count > 0)) {
                int willCreate;
                if (remaining > 0) {
                    willCreate = Mathf.Min(count, remaining);
                    for (int i = recs.Count - 1; i >= (recs.Count - willCreate); --i) {
                        // The column index is maxCol - remaining, read before the post-decrement.
                        // ColId below reads the decremented value minus one, which gives the same
                        // index: maxCol 3 and remaining 3 give column 0 for both.
                        float x = RowPos(column, maxCol - remaining--);
                        Soldier s = null;
                        if (recs[i].warriorId >= 0) {
                            s = CreateSoldier(recs[i], WorldPos(new Vector2(x, rowDistance), z, soldierForward), dir, forward, call);
                            // FlockId counts the waves already removed from waveList. With
                            // totalWave 3 and all three still listed, the current wave gets 0.
                            s.FlockId = SingletonBehaviour<LevelBehaviour>.instance.totalWave - SingletonBehaviour<LevelBehaviour>.instance.waveList.Count;
                            s.RowId = maxRow;
                            s.ColId = maxCol - remaining - 1;
                        }
                    }

                    recs.RemoveRange(recs.Count - willCreate, willCreate);
                }
                else {
                    // This spacing is read before Decode, so it uses the previous header's
                    // rowType. On the first row the field still holds its default 0, which gives
                    // 2.5.
                    var offSet = FlockBase.GetRowDistance(rowType);
                    if (soldierForward) {
                        // For refills, z moves back by one row spacing along dir.y before each new
                        // row.
                        z -= dir.y * offSet;
                    }

                    ++maxRow;
                    var info = recs[recs.Count - 1];
                    // The header entry carries the row's type and width instead of a warrior
                    // index.
                    FlockData.Decode(info.warriorId, out rowType, out column);
                    maxCol = this.GetRowType(this.column);
                    remaining = maxCol;

                    willCreate = Mathf.Min(count, remaining);
                    // Starts at Count - 2 to skip the header at Count - 1.
                    for (int i = recs.Count - 2; i >= (recs.Count - willCreate - 1); --i) {
                        float x = RowPos(column, maxCol - remaining--);
                        if (recs[i].warriorId >= 0) {
                            Soldier s = CreateSoldier(recs[i], WorldPos(new Vector2(x, rowDistance), z, soldierForward), dir, forward, call);
                            s.FlockId = SingletonBehaviour<LevelBehaviour>.instance.totalWave - SingletonBehaviour<LevelBehaviour>.instance.waveList.Count;
                            s.RowId = maxRow;
                            s.ColId = maxCol - remaining - 1;
                        }
                    }

                    // Removes the header and the slots handled in this pass in one call.
                    recs.RemoveRange(recs.Count - willCreate - 1, willCreate + 1);
                    rowDistance -= offSet;
                }
                count -= willCreate;
            }
        }

        /// <summary>
        /// Walks the remaining entries in the same order as SetBody but spawns nothing. Each
        /// unspawned camp B soldier becomes an EnemyInfoOnBattleEnd with the same wave, row and
        /// column ids a spawned soldier would have had. The entries are consumed. Enum_GameOver
        /// uses this for the unfinished part of the current wave.
        /// </summary>
        public void UpdateInfo(List<EnemyInfoOnBattleEnd> redundant) {
            if (CampType != Soldier.CampType.B) {
                return;
            }

            var count = recs.Count;
            while ((count > 0) && (recs.Count > 0)) {
                int willCreate;
                if (remaining > 0) {
                    willCreate = Mathf.Min(count, remaining);
                    for (int i = recs.Count - 1; i >= (recs.Count - willCreate); --i) {
                        remaining--;
                        if (recs[i].warriorId >= 0){
                            EnemyInfoOnBattleEnd pieOfInfo = new EnemyInfoOnBattleEnd();
                            redundant.Add(pieOfInfo);
                            WarriorData enemy = SingletonBehaviour<LevelBehaviour>.instance.warriorB[recs[i].warriorId];
                            pieOfInfo.name = enemy.warriorName;
                            // Life lost is read from the warrior data, since these soldiers were
                            // never created.
                            pieOfInfo.bloodLoss = enemy.data.totalLife - enemy.data.life;
                            pieOfInfo.flockId = SingletonBehaviour<LevelBehaviour>.instance.totalWave - SingletonBehaviour<LevelBehaviour>.instance.waveList.Count;
                            pieOfInfo.rowId = maxRow;
                            pieOfInfo.colId = maxCol - remaining - 1;
                        } 
                    }

                    recs.RemoveRange(recs.Count - willCreate, willCreate);
                }
                else {
                    ++maxRow;
                    var info = recs[recs.Count - 1];
                    FlockData.Decode(info.warriorId, out rowType, out column);
                    maxCol = this.GetRowType(this.column);
                    remaining = maxCol;

                    willCreate = Mathf.Min(count, remaining);
                    for (int i = recs.Count - 2; i >= (recs.Count - willCreate - 1); --i) {
                        remaining--;
                        if (recs[i].warriorId >= 0) {
                            EnemyInfoOnBattleEnd pieOfInfo = new EnemyInfoOnBattleEnd();
                            redundant.Add(pieOfInfo);
                            WarriorData enemy = SingletonBehaviour<LevelBehaviour>.instance.warriorB[recs[i].warriorId];
                            pieOfInfo.name = enemy.warriorName;
                            pieOfInfo.bloodLoss = enemy.data.totalLife - enemy.data.life;
                            pieOfInfo.flockId = SingletonBehaviour<LevelBehaviour>.instance.totalWave - SingletonBehaviour<LevelBehaviour>.instance.waveList.Count;
                            pieOfInfo.rowId = maxRow;
                            pieOfInfo.colId = (maxCol - remaining - 1);
                        }
                    }

                    recs.RemoveRange(recs.Count - willCreate - 1, willCreate + 1);
                    // Here the spacing is read after Decode, so it uses the new row's rowType;
                    // rowDistance is not otherwise used in this method.
                    rowDistance -= FlockBase.GetRowDistance(rowType);
                }

                count -= willCreate;
            }
        }
    }

    /// <summary>
    /// Win effect that slows time, overexposes the picture and pulls the camera back.
    /// </summary>
    private sealed class GameOverFX {
        private const float _finalSlowRate = 0.3f;
        private const float _beginSlowT    = 0.8f;
        private const float _defBeginSlowF = 0.6f;
        private const float _defExposeF    = 2.5f;
        private const float _defZoomInDist = 2.5f;
        private const MyTween.TweenType _defTweenType = MyTween.TweenType.EaseInOutBounce;

        private float slowRate;
        private float slowTime;
        private float beginSlowF;
        private float exposeF;
        private float zoomInDist;
        private MyTween.TweenType sectionTweenType;

        /// <summary>
        /// Each setting comes from the "win" row of the "gameover" table, with the matching
        /// constant passed to Utils.TryParse as the default value.
        /// </summary>
        public GameOverFX() {
            var gameOver = ResTableContainer.Get("gameover");
            string fVal;
            fVal           = gameOver.Get("win", "beginSlowF");
            beginSlowF     = Utils.TryParse(fVal, _defBeginSlowF);
            fVal           = gameOver.Get("win", "exposeFactor");
            exposeF        = Utils.TryParse(fVal, _defExposeF);
            fVal           = gameOver.Get("win", "slowFactor");
            slowRate       = Utils.TryParse(fVal, _finalSlowRate);
            fVal           = gameOver.Get("win", "slowSec");
            slowTime       = Utils.TryParse(fVal, _beginSlowT);
            fVal           = gameOver.Get("win", "zoomInDist");
            zoomInDist     = Utils.TryParse(fVal, _defZoomInDist);
            fVal           = gameOver.Get("win", "zoomTweenType");
            // The tween type is kept in the table as an integer and cast back to the enum.
            sectionTweenType = (MyTween.TweenType)Utils.TryParse(fVal, (int)_defTweenType);
        }

        /// <summary>
        /// Overexposure starts, then SectionSlow reports a progress value. Below beginSlowF the
        /// exposure goes from 1 toward exposeF with t = total / beginSlowF; after that it goes from
        /// exposeF back to 1 with t = (total - beginSlowF) / (1 - beginSlowF). With beginSlowF 0.6,
        /// total 0.3 gives t = 0.5 and total 0.8 gives t = 0.5.
        /// </summary>
        public IEnumerator Enum() {
            SingletonBehaviour<InitBehaviour>.instance.Overexpose = true;
            var show = true;
            SingletonBehaviour<BattleCamera>.instance.SectionSlow(slowRate, slowTime, (total) => {
                // Only a progress value of exactly 1 ends overexposure and releases the wait loop
                // below.
                if (total == 1f) {
                    show = false;
                    SingletonBehaviour<InitBehaviour>.instance.Overexpose = false;
                }
                if (total < beginSlowF) {
                    var temp = total / beginSlowF;
                    SingletonBehaviour<InitBehaviour>.instance.ExposeFactor = MyTween.Linear(1f, exposeF, temp);
                } 
                else {
                    SingletonBehaviour<InitBehaviour>.instance.ExposeFactor = MyTween.Linear(exposeF, 1f, (total - beginSlowF) / (1f - beginSlowF));
                }
            });

            // The speed is distance over slowTime, so the pull-back takes slowTime seconds: 2.5 /
            // 0.8 = 3.125 with the defaults.
            SingletonBehaviour<BattleCamera>.instance.MoveAway(zoomInDist, zoomInDist / slowTime, sectionTweenType);

            while(show) {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Lowers the global scene intensity and boosts chosen soldiers. Only Bold pushes are counted,
    /// so the effect lasts until every Bold push has been popped; Light soldiers ride along.
    /// </summary>
    public sealed class Highlight {
        public enum Type {
            Bold,
            Light,
            A = Bold,
            B = Light,
        }

        /// <summary>
        /// Same as Push.
        /// </summary>
        public void A(Soldier s, Type ty) {
            Push(s, ty);
        }

        /// <summary>
        /// Same as Pop.
        /// </summary>
        public void A() {
            Pop();
        }

        private const float BoldFactor       = 1.5f;
        private const float LightFactor      = 1.2f;
        private const float Intensity        = 0.3f;

        private int count;
        private List<Soldier> list = new List<Soldier>(32);        

        /// <summary>
        /// The global highlight is switched on only while no Bold push is active. Each soldier gets
        /// factor / intensity: Bold gives 1.5 / 0.3 = 5 and Light gives 1.2 / 0.3 = 4.
        /// </summary>
        private void Work(Soldier s, float factor, float intensity) {
            if (count == 0) {
                SingletonBehaviour<InitBehaviour>.instance.Highlight = true;
                SingletonBehaviour<InitBehaviour>.instance.Intensity = intensity;
            }
            s.SetLocalIntensity(factor / intensity);
            list.Add(s);    
        }

        /// <summary>
        /// Only Bold raises the count; Light adds a soldier without changing it.
        /// </summary>
        public void Push(Soldier s, Type ty) {
            switch (ty) {
                case Type.Bold:
                    Work(s, BoldFactor, Intensity);
                    ++count;
                    break;
                case Type.Light:
                    Work(s, LightFactor, Intensity);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// When the last Bold is popped, every highlighted soldier is reset, Light ones included.
        /// With the count at 0 this does nothing, so Light-only highlights last until Clear.
        /// </summary>
        public void Pop() {
            if (count > 0) {
                --count;
                if (count == 0) {
                    Clear();
                }
            }
        }

        /// <summary>
        /// Resets soldiers that are still valid, going backwards through the list, then turns the
        /// global effect off and zeroes the count. The quit handler also calls this.
        /// </summary>
        public void Clear() {
            for (int i = list.Count - 1; i >= 0; --i) {
                if (Soldier.ValueValid(list[i])) {
                    list[i].SetLocalIntensity(1f);
                }
            }
            list.Clear();
            SingletonBehaviour<InitBehaviour>.instance.Highlight = false;
            SingletonBehaviour<InitBehaviour>.instance.Intensity = 1f;
            count = 0;
        }
    }

    /// <summary>
    /// Live soldiers per camp. Flocks append to them, and _SO_SoldierDead moves entries to
    /// extraSoldier.
    /// </summary>
    private List<Soldier>        soldierA;
    private List<Soldier>        soldierB;
    /// <summary>
    /// Dead soldiers kept so quit can pool them and GetLoseToShowSoldiers can list them.
    /// </summary>
    private List<Soldier>        extraSoldier;
    /// <summary>
    /// Per-camp lists filled by RecondingSoldier without duplicates.
    /// </summary>
    private List<Soldier>        team_A;
    private List<Soldier>        team_B;
    /// <summary>
    /// Warrior data per camp, indexed by Rec.warriorId. Replaced in Enum_DoBattle before any flock
    /// spawns.
    /// </summary>
    private List<WarriorData>    warriorA;
    private List<WarriorData>    warriorB;
    /// <summary>
    /// Enemy waves; Update advances only the last element and drops it once it has no entries left.
    /// </summary>
    private List<FlockBase>      waveList;
    /// <summary>
    /// Wave count at load; totalWave minus the waves still listed gives the current wave id.
    /// </summary>
    private int                  totalWave;
    /// <summary>
    /// Player flock; Update calls it every frame and never removes it.
    /// </summary>
    private FlockBase            firstWave;
    private GameObject           sceneRoot;
    private bool                 isStarted;
    private bool                 keepScene;
    /// <summary>
    /// Inactive soldier GameObjects keyed by camp plus name; filled by FreeSoldier and
    /// FreeZombieSoldier and read by GenSoldier.
    /// </summary>
    private Dictionary<string, List<GameObject>> allSkillMultiCache;
    /// <summary>
    /// Warrior data fetched for show-skill levels, keyed by warrior name.
    /// </summary>
    private Dictionary<string, WarriorData>      oneSkillBuffer;
    /// <summary>
    /// Request object kept for the PVEBattleStarted broadcast and the end report.
    /// </summary>
    private object               extraReq;
    private string               extraReqWithUrl;
    /// <summary>
    /// Road bounds used by RegularPosForCamera and RegularPosAngain; roadWidth holds half the map
    /// width.
    /// </summary>
    private float                roadLength;
    private float                roadWidth;
    private float                roadOriginOffset;
    /// <summary>
    /// Name of the asset group loaded for this battle; the quit handler clears it.
    /// </summary>
    private string               battleAssetGroup;
    public Mode                  mode;
    /// <summary>
    /// z position for the next recycled ground tile in PVE_ALLWAYSATTACK.
    /// </summary>
    private float                mapOffset;
    private LocalUtils.SlowTime  slowTimer;
    private Highlight            hl;
    /// <summary>
    /// Seeded from the level in Enum_DoBattle.
    /// </summary>
    private XSRandom             rnd;
    private GameOverFX           goFX;

    public readonly float roadOriginOffset_Castle = 6f;
    public readonly float roadOriginOffset_OpponentCastle    = 2f;

    private bool tutorialInterrupt;
    public bool TutorialInterrupt {
        get {
            return tutorialInterrupt;
        }

        set {
            tutorialInterrupt = value;
        }
    }

    private bool interruptTutored;
    public bool InterruptTutored {
        get {
            return interruptTutored;
        }

        set {
            interruptTutored = value;
        }
    }

    /// <summary>
    /// Update acts on stages 0, 2 to 3, and 4; the only change it makes itself is from 0 to 1.
    /// </summary>
    private int prologueStage;
    public int PrologueStage {
        get {
            return prologueStage;
        }

        set {
            prologueStage = value;
        }
    }

    /// <summary>
    /// Returns a new array, so callers cannot change the stored list through it.
    /// </summary>
    public WarriorData[] TryGetWD(Soldier.CampType ty) {
        if (ty == Soldier.CampType.A) {
            return warriorA.ToArray();
        }
        else {
            return warriorB.ToArray();
        }
    }

    /// <summary>
    /// Creates every shared list; the five subscriptions here must match the five removed in
    /// UnRegisterMsgCenter.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        MsgCenterT<int>.instance.Subscribe((int)MsgTypeInSoldier.Disappear, _SO_SoldierDisappear);
        MsgCenterT<int>.instance.Subscribe((int)MsgTypeInSoldier.Dead, _SO_SoldierDead);
        MsgCenterT<int>.instance.Subscribe((int)MsgTypeInGlobal.QuitBattle, _OO_HandleQuitBattle);
        MsgCenterT<int>.instance.Subscribe((int)MsgTypeInGlobal.ExitBattle, _OO_HandleExitBattle);
        MsgCenterT<int>.instance.Subscribe((int)MsgTypeInSoldier.ToPos, _SO_ToPos);

        allSkillMultiCache = new Dictionary<string, List<GameObject>>();
        oneSkillBuffer     = new Dictionary<string, WarriorData>();
        soldierA   = new List<Soldier>();
        soldierB = new List<Soldier>();
        extraSoldier = new List<Soldier>();
        warriorA = new List<WarriorData>();
        warriorB = new List<WarriorData>();
        waveList    = new List<FlockBase>();
        slowTimer   = new LocalUtils.SlowTime(0.025f);
        hl = new Highlight();
        team_A = new List<Soldier>(4);
        team_B = new List<Soldier>(4);
    }

    private void OnDestroy() {
        UnRegisterMsgCenter();
    }

    /// <summary>
    /// Also called from OnDestroy; the message and handler pairs mirror Awake exactly.
    /// </summary>
    public void UnRegisterMsgCenter() {
        MsgCenterT<int>.instance.Unsubscribe((int)MsgTypeInSoldier.Disappear, _SO_SoldierDisappear);
        MsgCenterT<int>.instance.Unsubscribe((int)MsgTypeInSoldier.Dead, _SO_SoldierDead);
        MsgCenterT<int>.instance.Unsubscribe((int)MsgTypeInGlobal.QuitBattle, _OO_HandleQuitBattle);
        MsgCenterT<int>.instance.Unsubscribe((int)MsgTypeInGlobal.ExitBattle, _OO_HandleExitBattle);
        MsgCenterT<int>.instance.Unsubscribe((int)MsgTypeInSoldier.ToPos, _SO_ToPos);
    }

    /// <summary>
    /// The message is an object[] holding the soldier and a bool flag that switches its tint light.
    /// </summary>
    private void _SO_ToPos(object wrappedMsg) {
        object[] objArray = wrappedMsg as object[];
        Soldier s = objArray[0] as Soldier;
        bool flag = (bool)objArray[1];
        if (Soldier.ValueValid(s)) {
            s.ChangeTintColorLightState(flag);
        }
    }

    /// <summary>
    /// Does nothing until DoStartBattle sets isStarted, and GameOver clears it again. Only the last
    /// wave is advanced, so enemy waves run one at a time, and the next one starts on the frame
    /// after the current one is dropped.
    /// </summary>
    private void Update() {
        if (isStarted) {
            if (firstWave != null) {
                firstWave.Update(true);
            }
            if (waveList.Count > 0) {
                var i = waveList.Count - 1;
                var working = waveList[i].Update(true);
                if (!working) {
                    waveList.RemoveAt(i);
                }
            }

            // While the mouse button is held, each frame's raycast on the Body layer broadcasts
            // the soldier under the cursor.
            if (Input.GetMouseButton(0)){
                Ray ray_0 = SingletonBehaviour<BattleCamera>.instance.camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit_0;
                if (Physics.Raycast(ray_0, out hit_0, Mathf.Infinity, (1 << LayerManager.Body))) {
                    Soldier so_take_colider = hit_0.collider.gameObject.GetComponent<Soldier>();
                    if (Soldier.ValueValid(so_take_colider)) {
                        MsgCenterT<int>.instance.Broadcast((int)MsgTypeOutLevelBehaviour.AddSoldierUIWithColider, so_take_colider);
                    }
                }
            }
            // In the prologue, the camera passing z 28 drives scripted steps. Stage 0 moves to 1
            // once: all camp A soldiers advance and named warriors get their main skill trigger
            // values set. Stages 2 and 3 push one named soldier forward every frame. Stage 4
            // raises the trigger value of all warriors but one.
            if (mode == Mode.PVE_PROLOGUE) {
                var p = SingletonBehaviour<BattleCamera>.instance.transform.position;
                if(p.z > 28f) {
                    if(PrologueStage == 0) {
                        PrologueStage = 1;
                        soldierA.ForEach(s => { s.MoveForward(); });
                        warriorA.ForEach(s => {
                            var rawSkill = s.skill[s.mainSkillId];
                            if(s.warriorName == "wujiang_zhangfei") {
                                rawSkill.triggerVal = 40f;
                            }
                            else if(s.warriorName == "wujiang_sunjian") {
                                    rawSkill.triggerVal = 1200f;
                            }
                            else if(s.warriorName == "wujiang_sunshangxiang") {
                                    rawSkill.triggerVal = 400f;
                            }
                            else if (s.warriorName == "wujiang_taishici")
                            {
                                rawSkill.triggerVal = 60f;
                            }
                        });
                    }
                    else if(PrologueStage == 2 || PrologueStage == 3) {
                        soldierA.ForEach(s => {
                            if(s.name == "wujiang_sunjian") {
                                s.MoveForward();
                            }
                        });
                    }
                    else if(PrologueStage == 4) {
                        warriorA.ForEach((s) => {
                            var rawSkill = s.skill[s.mainSkillId];
                            if(s.warriorName != "wujiang_sunshangxiang") {
                                rawSkill.triggerVal = 1200f;
                            }
                        });
                    }
                }
            }
            else if(mode == Mode.PVE_ALLWAYSATTACK) {
                // Endless ground: any scene child more than 40 behind the camera line moves to
                // mapOffset, which then grows by 40. With tiles at 0 and 40 and mapOffset 80, a
                // camera farLeft.z of 46 gives a line of 41; the tile at 0 is below 1, so it moves
                // to 80 and mapOffset becomes 120.
                if(sceneRoot != null) {
                    var cameraPosZ = SingletonBehaviour<BattleCamera>.instance.farLeft.z - 5;
                    for (int i = sceneRoot.transform.childCount - 1; i >= 0; --i) {
                        var go = sceneRoot.transform.GetChild(i).gameObject;                        
                        if (go.transform.localPosition.z < cameraPosZ - 40f) {
                            go.transform.localPosition = new Vector3(0, 0, mapOffset);
                            mapOffset += 40f;
                        }
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Pools the soldier, detaches its GameObject and files it under its camp plus s.name for later
    /// reuse by GenSoldier.
    /// </summary>
    private void FreeSoldier(Soldier s) {
        s.ReturnToPool();
        var key = s.Camp + s.name;
        var root = s.gameObject;
        List<GameObject> cache;
        if (!allSkillMultiCache.TryGetValue(key, out cache)) {
            cache = new List<GameObject>();
            allSkillMultiCache.Add(key, cache);
        }
        root.transform.parent = null;
        Utils.SetActive(root, false);
        cache.Add(root);
    }

    /// <summary>
    /// Pops the most recently cached object; returns null when the key is absent or its list is
    /// empty.
    /// </summary>
    private GameObject TryGetSoldier(string key) {
        List<GameObject> cache;
        if (!allSkillMultiCache.TryGetValue(key, out cache) || cache.Count == 0) {
            return null;
        }
        var ret = cache[cache.Count - 1];
        cache.RemoveAt(cache.Count - 1);
        return ret;
    }

    /// <summary>
    /// Prewarms the pool, adding at most one inactive soldier per call while the key is new or
    /// holds fewer than 8 objects. The key uses campType, but the soldier is always created as camp
    /// B.
    /// </summary>
    private void FreeZombieSoldier(WarriorData asset, Soldier.CampType campType) {
        var key = campType + asset.warriorName;
        List<GameObject> cache;
        bool needNew = false;
        if (!allSkillMultiCache.TryGetValue(key, out cache)) {
            needNew = true;
            cache   = new List<GameObject>();
            allSkillMultiCache.Add(key, cache);
        }
        else {
            needNew = cache.Count < 8;
        }

        if(needNew) {
            var s = Soldier.Create(asset, Soldier.CampType.B);
            Utils.SetActive(s.gameObject, false);
            cache.Add(s.gameObject);
        }    
    }

    /// <summary>
    /// Prewarms once for each occurrence of an id from 0 to 99 in any enemy flock, so a warrior
    /// listed three times can add up to three cached objects.
    /// </summary>
    private void FreeAllSoldier(LevelInfo info) {
        info.enemyFlockData.ForEach(f => {
            f.warriorId.ForEach(u => {
                if(u >= 0 && u < 100) {
                    var e = info.enemyWarrior[u];
                    FreeZombieSoldier(e, Soldier.CampType.B);
                }
            });
        });
    }

    /// <summary>
    /// Frees every cached object and empties the pool; the quit handler calls this.
    /// </summary>
    private void FreeAllCache() {
        AOTSafe.Foreach(allSkillMultiCache, kv => {
            for (int i = 0; i < kv.Value.Count; ++i) {
                Utils.Free(kv.Value[i]);
            }
        });
        allSkillMultiCache.Clear();
    }

    /// <summary>
    /// GameOverFX reads its table when constructed, so it is built once here.
    /// </summary>
    private void Start() {        
        goFX = new GameOverFX();
    }

    /// <summary>
    /// Reuses a pooled GameObject for this camp and name when one exists; otherwise creates a new
    /// soldier.
    /// </summary>
    private Soldier GenSoldier(Soldier.CampType ty, WarriorData asset) {
        var ret = TryGetSoldier(ty + asset.warriorName);
        if (ret != null) {
            return Soldier.Create(ret, asset);
        }
        else {
            return Soldier.Create(asset, ty);
        }
    }

    /// <summary>
    /// Appends the resource names for a warrior's model, star-level effects, skills and any weapons
    /// to res; Enum_DoBattle loads the whole list in one call.
    /// </summary>
    public static void _PrepareUnits(WarriorData warriorAsset, List<string> res) {
        //units
        ModelWrapper.PrepareResOfModel(warriorAsset.warriorName, res, true);
        ModelWrapper.PrepareResOfFxOfModel(warriorAsset.warriorName, warriorAsset.data.star, res);
        ModelWrapper.PrepareResOfSkill(warriorAsset.warriorName, warriorAsset.skill, res);
        if(warriorAsset.hasLeftHandWeapon) {
            ModelWrapper.PrepareResOfEquip(warriorAsset.leftHandWeapon.weaponName, res);
        }
        if(warriorAsset.hasRightHandWeapon) {
            ModelWrapper.PrepareResOfEquip(warriorAsset.rightHandWeapon.weaponName, res);
        }
    }

    private void StartSoldier(Soldier soldier) {
        soldier.RestoreFightState();
        MsgCenterT<int>.instance.Broadcast((int)MsgTypeOutLevelBehaviour.SoldierCreated, soldier);
    }

    /// <summary>
    /// Sets the flag that lets Update and GameOver work, then starts every soldier already placed,
    /// such as those the player flock created with start false.
    /// </summary>
    public void DoStartBattle() {
        isStarted = true;
        for (int i = 0; i < soldierA.Count; ++i) {
            StartSoldier(soldierA[i]);
        }

        for (int i = 0; i < soldierB.Count; ++i) {
            StartSoldier(soldierB[i]);
        }
    }

    /// <summary>
    /// PVE only broadcasts PVEBattleStarted with extraReq and does not call DoStartBattle here. The
    /// prologue starts after its dialogue callback and needs at least one camp A soldier. All other
    /// modes start at once.
    /// </summary>
    private void StartBattle() {
        SingletonBehaviour<TalkingData>.instance.BeginMission();
        SingletonBehaviour<AudioManager>.instance.HaltAll();
        SingletonBehaviour<AudioManager>.instance.PlayBg("music_boss", true, 2f);
        switch (mode) {
            case Mode.PVE:
                MsgCenterT<int>.instance.Broadcast((int)MsgTypeInLevelBehaviour.PVEBattleStarted, extraReq);
                break;
            case Mode.PVE_PROLOGUE:
                GlobalDelegate.debate.Invoke("PVE_PROLOGUE_BEGIN", null, () => { DoStartBattle(); }, soldierA[0].name, true);                
                break;
            default:
                DoStartBattle();
                break;
        }        
    }

    /// <summary>
    /// PVE_ALLWAYSATTACK uses two repeating tiles, the listed modes use a single scene object, and
    /// all other modes use two different halves.
    /// </summary>
    private MapType GetMapType() {
        if (mode == Mode.PVE_ALLWAYSATTACK) {
            return MapType.SinCity;
        }
        else if (mode == Mode.PVP || mode == Mode.PVE_LIEZHUAN || mode == Mode.PVE_WORLDBOSS || mode == Mode.PVP_TONGTIAN) {
            return MapType.Castle;
        }
        else {
            return MapType.OpponentCastle;
        }
    }
    /// <summary>
    /// Builds the scene under a new root. SinCity places two copies of the first model 40 apart;
    /// the second copy takes fx[1], or fx[0] when fx[1] is empty. Each copy is combined on its own
    /// so Update can move it, and mapOffset starts at 80. Castle loads one object by goName. Other
    /// types place two models at 0 and 40. When fx is not null it must hold at least two names.
    /// </summary>
    private GameObject CreateScene(string goName, string bgObjName, string bgObjName2, string[] fx, LightmapTime time) {
        var root = new GameObject(goName);
        root.transform.position = Vector3.zero;
        root.transform.rotation = Quaternion.identity;

        var mapType = GetMapType();
        if (mapType == MapType.SinCity) {
            SingletonBehaviour<ObjectCache>.instance.WarmupGameObject(bgObjName, 3);
            var bg = SingletonBehaviour<ObjectCache>.instance.CreateObject(bgObjName, false) as GameObject;
            bg.transform.position = Vector3.zero;
            bg.transform.rotation = Quaternion.identity;

            if(fx != null) {
                if(!string.IsNullOrEmpty(fx[0])) {
                    var tmpFX = SingletonBehaviour<ObjectCache>.instance.CreateObject(fx[0], false) as GameObject;
                    tmpFX.transform.position = Vector3.zero;
                    tmpFX.transform.rotation = Quaternion.identity;
                    Utils.MakeRelation(tmpFX, bg);
                }
            }

            var bg2 = SingletonBehaviour<ObjectCache>.instance.CreateObject(bgObjName, false) as GameObject;
            bg2.transform.position = new Vector3(0, 0, 40f);
            bg2.transform.rotation = Quaternion.identity;

            if (fx != null) {
                if (!string.IsNullOrEmpty(fx[1])) {
                    var tmpFX = SingletonBehaviour<ObjectCache>.instance.CreateObject(fx[1], false) as GameObject;
                    tmpFX.transform.position = Vector3.zero;
                    tmpFX.transform.rotation = Quaternion.identity;
                    Utils.MakeRelation(tmpFX, bg2);
                }
                else if (!string.IsNullOrEmpty(fx[0])) {
                    var tmpFX = SingletonBehaviour<ObjectCache>.instance.CreateObject(fx[0], false) as GameObject;
                    tmpFX.transform.position = Vector3.zero;
                    tmpFX.transform.rotation = Quaternion.identity;
                    Utils.MakeRelation(tmpFX, bg2);
                }
            }

            Utils.MakeRelation(bg, root);
            Utils.MakeRelation(bg2, root);

            Utils.SetActive(root, true);
            LightmapWrapper.Bind(root, time);
            Utils.Combine(bg);
            Utils.Combine(bg2);
            mapOffset = 80f;
        }
        else if(mapType == MapType.Castle) {
            var bg = SingletonBehaviour<ObjectCache>.instance.CreateObject(goName, false) as GameObject;
            bg.transform.position = Vector3.zero;
            bg.transform.rotation = Quaternion.identity;

            if (fx != null) {
                if (!string.IsNullOrEmpty(fx[0])) {
                    var tmpFX = SingletonBehaviour<ObjectCache>.instance.CreateObject(fx[0], false) as GameObject;
                    tmpFX.transform.position = Vector3.zero;
                    tmpFX.transform.rotation = Quaternion.identity;
                    Utils.MakeRelation(tmpFX, bg);
                }
            }

            Utils.MakeRelation(bg, root);            
            Utils.SetActive(root, true);
            LightmapWrapper.Bind(root, time);
            Utils.Combine(root);
        }
        else {
            var bg = SingletonBehaviour<ObjectCache>.instance.CreateObject(bgObjName, false) as GameObject;
            bg.transform.position = Vector3.zero;
            bg.transform.rotation = Quaternion.identity;

            if (fx != null) {
                if (!string.IsNullOrEmpty(fx[0])) {
                    var tmpFX = SingletonBehaviour<ObjectCache>.instance.CreateObject(fx[0], false) as GameObject;
                    tmpFX.transform.position = Vector3.zero;
                    tmpFX.transform.rotation = Quaternion.identity;
                    Utils.MakeRelation(tmpFX, bg);
                }
            }

            var bg2 = SingletonBehaviour<ObjectCache>.instance.CreateObject(bgObjName2, false) as GameObject;
            bg2.transform.position = new Vector3(0, 0, 40f);
            bg2.transform.rotation = Quaternion.identity;

            if (fx != null) {
                if (!string.IsNullOrEmpty(fx[1])) {
                    var tmpFX = SingletonBehaviour<ObjectCache>.instance.CreateObject(fx[1], false) as GameObject;
                    tmpFX.transform.position = Vector3.zero;
                    tmpFX.transform.rotation = Quaternion.identity;
                    Utils.MakeRelation(tmpFX, bg2);
                }
            }

            Utils.MakeRelation(bg, root);
            Utils.MakeRelation(bg2, root);

            Utils.SetActive(root, true);
            LightmapWrapper.Bind(root, time);
            Utils.Combine(root);
        }        

        return root;
    }

    /// <summary>
    /// Prepares and starts a battle. It adjusts the level per mode, gathers and loads assets, waits
    /// for loading, builds the scene and flocks, and hands StartBattle on. The steps run in order
    /// because flocks index warriorA and warriorB and need the loaded assets.
    /// </summary>
    private IEnumerator Enum_DoBattle(LevelInfo info) {
        this.mode = (Mode)info.mode;
        // PreExcute runs on every flock before the positions below are set.
        info.playerFlockData.PreExcute();
        info.enemyFlockData.ForEach(f => {
            f.PreExcute();
        });

        info.playerWarrior.ForEach(w => { w.bodyRadius = 0.75f; });

        // PVP-like modes place the player flock at -10 and the first enemy flock at 10. World boss
        // sets the player at -10, makes every enemy flock typeId 3 and passive, and gives each
        // enemy warrior an extra skill. Show-skill makes enemy flocks typeId 3 and passive. All
        // other modes set the player at -2.
        if(this.mode == Mode.PVP || this.mode == Mode.PVE_LIEZHUAN || this.mode == Mode.PVP_TONGTIAN) {
            info.playerFlockData.posY = -10f;
            info.enemyFlockData[0].posY = 10f;

        } else if (this.mode == Mode.PVE_WORLDBOSS){
            info.playerFlockData.posY = -10f;
            info.enemyFlockData.ForEach(f => { f.typeId = 3; f.isPassive = true; });
            info.enemyWarrior.ForEach(f => {
                var addSpeShd = new SkillData();
                addSpeShd.triggerType = 5;
                addSpeShd.enbuffs.Add(1);
                addSpeShd.enbuffs.Add(40);
                addSpeShd.enbuffs.Add(-49408);
                addSpeShd.enbuffs.Add(-1000);
                addSpeShd.name = "4";
                f.skill.Add(addSpeShd);
            });
        }
        else if (this.mode == Mode.PVE_SHOWSKILL) {
                info.enemyFlockData.ForEach(f => {                 
                    f.typeId = 3;
                    f.isPassive = true;
                });
        }
        else {
            info.playerFlockData.posY = -2f;
        }

        info.playerWarrior.ForEach(f => {
            f.visionRange = 10f;
        });

        // Enemy vision is 12 in PVE and PVE_ALLWAYSATTACK, is left as loaded in the prologue, and
        // is 10 otherwise.
        if(this.mode == Mode.PVE || this.mode == Mode.PVE_ALLWAYSATTACK) {
            info.enemyWarrior.ForEach(f => {
                f.visionRange = 12f;
            });
        }
        else if(this.mode != Mode.PVE_PROLOGUE) {
            info.enemyWarrior.ForEach(f => {
                f.visionRange = 10f;
            });
        }

        SingletonBehaviour<FXManager>.instance.StopFXsImmediately();
        rnd = new XSRandom(info.randomSeed);
        // Time plus a random number makes the group name unique per battle, so ClearGroup in the
        // quit handler releases only this battle's assets.
        this.battleAssetGroup = "LB" + Time.realtimeSinceStartup.ToString() + UnityEngine.Random.Range(1, 10000);

        List<string> assets = new List<string>();

        string sceneModelName = null;
        string sceneModelName_1 = null;
        string sceneModelName_2 = null;
        string[] fxName = null;

        // Scene assets are added only when no scene was kept. Castle maps need the full scene
        // model; the others need that name with "1" and "2" appended. The lightmap and up to two
        // effects from the "scene_fx" table row are added too.
        if (sceneRoot == null) {
            sceneModelName   = ResTableFullNameWrapper.GetSceneFullName(info.map.name);
            var mapType = GetMapType();
            if(mapType == MapType.Castle) {
                assets.Add(sceneModelName);
            }
            else {
                sceneModelName_1 = sceneModelName + "1";
                sceneModelName_2 = sceneModelName + "2";
                assets.Add(sceneModelName_1);
                assets.Add(sceneModelName_2);
            }
            assets.Add(ResTableFullNameWrapper.GetLightmapFullName(sceneModelName, (LightmapTime)info.map.time));

            var sceneRt = ResTableContainer.Get("scene_fx");
            fxName = sceneRt.GetRowAll(info.map.fxName);

            if (fxName != null) {
                if (!string.IsNullOrEmpty(fxName[0])){
                    assets.Add(fxName[0]);
                }
            }
            if (fxName != null) {
                if (!string.IsNullOrEmpty(fxName[1])){
                    assets.Add(fxName[1]);
                }
            }
        }

        for (int i = 0; i < info.playerWarrior.Count; ++i) {
            _PrepareUnits(info.playerWarrior[i], assets);
        }

        for (int i = 0; i < info.enemyWarrior.Count; ++i) {
            _PrepareUnits(info.enemyWarrior[i], assets);
        }

        ModelWrapper.PrepareResOfBuff(assets);
        ModelWrapper.PrepareSpecialRes(assets);
        if(mode == Mode.PVE_PROLOGUE) {
            assets.Add("fx_scene_cq2_hj");
            assets.Add("fx_ui_person_zhangjiao_mobosscx1");
            assets.Add("fx_ui_person_zhangjiao_mobosscx2");
            assets.Add("fx_ui_leidian1");
        }

        // The warrior lists are replaced before any flock is built, because CreateSoldier indexes
        // them.
        warriorA.Clear();
        warriorA.AddRange(info.playerWarrior);

        warriorB.Clear();
        warriorB.AddRange(info.enemyWarrior);

        bool loadingDown = false;
        // The coroutine waits for the completion callback; PVE_SHOWSKILL passes no progress
        // callback.
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, battleAssetGroup, mode == Mode.PVE_SHOWSKILL ? null : SysDelegate.onBattleLoading, () => { loadingDown = true; }, assets.ToArray());
        while(!loadingDown) {
            yield return null;
        }

        if (sceneRoot == null) {
            sceneRoot = CreateScene(sceneModelName, sceneModelName_1, sceneModelName_2, fxName, (LightmapTime)info.map.time);
        }

        // A road length of 0 or less is treated as 10000000000, effectively no end; the width is
        // stored as a half-width.
        roadLength       = info.map.roadLength <= 0f ? 10000000000f : info.map.roadLength;
        roadWidth        = info.map.roadWidth * 0.5f;
        roadOriginOffset = info.map.originYOffset;

        FreeAllSoldier(info);

        soldierA.Clear();
        // The player flock's first Update places its soldiers with forward false, so they are not
        // started until DoStartBattle.
        firstWave = FlockFactory.Create(info.playerFlockData, info.map.roadWidth, Soldier.CampType.A);
        var r = firstWave.Update(false);

        // Camera setup happens after the player soldiers exist.
        SingletonBehaviour<BattleCamera>.instance.PreLevelStart(this.mode);
        SingletonBehaviour<BattleCamera>.instance.StartToWatch();

        waveList.Clear();
        // Waves are built in level order and then reversed, so the first enemy flock ends up last,
        // where Update advances it first.
        info.enemyFlockData.ForEach(f => {
            var wave = FlockFactory.Create(f, info.map.roadWidth, Soldier.CampType.B);
            waveList.Add(wave);
        });
        waveList.Reverse();
        totalWave = waveList.Count;

        soldierB.Clear();

        LocalUtils.Utils.RequireGC();

		// The test scene starts the battle at once. Elsewhere, SendWD carries the player soldiers
		// and StartBattle as a pending action for a subscriber to invoke.
		if (UnityEngine.Application.loadedLevelName == "testLoadScene") {
            StartBattle();
        }
        else {
            Action pending = StartBattle;
            MsgCenterT<int>.instance.Broadcast((int)MsgTypeInLevelBehaviour.SendWD, new object[] { soldierA.ToArray(), pending} );
        }
        

        SingletonBehaviour<InitBehaviour>.instance.ShowMode = false;
    }

    /// <summary>
    /// Common entry for all start paths. An error shows a warning whose button returns home;
    /// otherwise the battle coroutine starts.
    /// </summary>
    private void OnLevelResponse(string error, LevelInfo info) {
        if (!string.IsNullOrEmpty(error)) {
            SysDelegate.showWarning.Invoke("错误", "服务器错误 " + error, "确定", () => { GlobalDelegate.returnHome.Invoke(); }, false);
            return;
        }
        StartCoroutine(Enum_DoBattle(info));
    }

    /// <summary>
    /// Moves the soldier from its live list to extraSoldier, then checks the outcome. In the
    /// prologue, losing all of camp A halts a named camp B soldier and chains dialogue, an effect
    /// and an animation, ending in PrologueEnd. In other modes an empty camp A means Lose, checked
    /// before Win, so losing both sides at once counts as a loss.
    /// </summary>
    private void _SO_SoldierDead(object msg) {
        Soldier s = msg as Soldier;
        if (s.Camp == Soldier.CampType.A) {
            soldierA.Remove(s);
        }
        else {
            soldierB.Remove(s);
        }
        extraSoldier.Add(s);

        if (mode == Mode.PVE_PROLOGUE) {
            if (soldierA.Count == 0) {
                Soldier boss = null;
                foreach (var b in soldierB) {
                    if (b.name == "wujiang_bosszhangjiao") {
                        b.Halt();
                        boss = b;
                        break;
                    }
                }
                GlobalDelegate.debate.Invoke("PVE_PROLOGUE_DEAD", null, () => {
                    SingletonBehaviour<FXManager>.instance.PlayFX("fx_ui_leidian1", boss.transform, null, null);
                    boss.StopAiControl();
                    boss.StopAllCoroutines();
                    boss.AsyncPlayAni(9, null, null, () => {
                        GlobalDelegate.debate.Invoke("PVE_PROLOGUE_END", null, () => {
                            MsgCenterT<int>.instance.Broadcast((int)MsgTypeInGlobal.PrologueEnd, null);
                        }, string.Empty, true);
                    }, true, 1f);
                }, string.Empty, true);
            }
        }
        else if (soldierA.Count == 0) {
            GameOver(GameOverType.Lose);
        }
        else if (IsEnemyCleared) {
            GameOver(GameOverType.Win);
        }
    }

    /// <summary>
    /// Entries still waiting in any listed wave keep this false, even when no enemy is on screen.
    /// </summary>
    public bool IsEnemyCleared {
        get {
            return soldierB.Count == 0 && waveList.Count == 0;
        }
    }

    /// <summary>
    /// Normally returns the soldier to the pool. In the prologue, the named soldier's disappearance
    /// runs a dialogue. After a 0.8 s wait it is replaced by a clone using a named warrior's data,
    /// which joins soldierB, and the original is then pooled.
    /// </summary>
    private void _SO_SoldierDisappear(object msg) {
        Soldier s = msg as Soldier;
        if (mode == Mode.PVE_PROLOGUE && s.name == "wujiang_zhangjiao") {
            TutorialInterrupt = false;
            GlobalDelegate.debate.Invoke("PVE_PROLOGUE_KILL_BOSS", null, () => {
                SingletonBehaviour<FXManager>.instance.PlayFX("fx_ui_person_zhangjiao_mobosscx1", s.transform.position, null, null);
                WarriorData bossData = null;
                foreach (var w in warriorB) {
                    if (w.warriorName == "wujiang_bosszhangjiao") {
                        bossData = w;
                        break;
                    }
                }
                LocalUtils.Utils.WaitFor(this, 0.8f, () => {
                    Soldier boss = Soldier.Clone(s, bossData);
                    soldierB.Add(boss);
                    SingletonBehaviour<FXManager>.instance.PlayFX("fx_ui_person_zhangjiao_mobosscx2", s.transform.position, null, null);
                    SingletonBehaviour<FXManager>.instance.PlayFX("fx_scene_cq2_hj", LocalUtils.Utils.Find(sceneRoot.transform, "scene_cq2"), null, null);
                    FreeSoldier(s);
                });
            }, soldierA[0].name, true);
        }
        else {
            FreeSoldier(s);
        }
    }

    private void _OO_HandleExitBattle(object msg) {
        GameOver(GameOverType.UserExited);
    }

    /// <summary>
    /// Win plays the effect, waits for it, and marks one random camp A soldier as the main
    /// celebrant. After a 2 s wait, the report always carries the request and the win flag. Player
    /// life loss is added only on a win. Three modes also list enemies: those still alive plus the
    /// unspawned rest of the current wave, sorted, with the current wave id.
    /// </summary>
    private IEnumerator Enum_GameOver(GameOverType type) {
        switch (type) {
            case GameOverType.Win: {
                SingletonBehaviour<TalkingData>.instance.CompleteMission();
                yield return StartCoroutine(goFX.Enum());
                // The upper bound is exclusive; with no soldiers left this returns 0 and the loop
                // body never runs.
                var winner = UnityEngine.Random.Range(0, soldierA.Count);
                for (int i = soldierA.Count - 1; i >= 0; --i) {
                    soldierA[i].Celebrate(i == winner);
                }
                break;
            }
            case GameOverType.Lose:
                SingletonBehaviour<TalkingData>.instance.FailMission(soldierA.Count);
                soldierB.ForEach(s => { s.Celebrate(false); });
                break;
            case GameOverType.Dead:
                SingletonBehaviour<TalkingData>.instance.FailMission(soldierA.Count);
                soldierA.ForEach(s => { s.Die(); });
                soldierB.ForEach(s => { s.Celebrate(false); });
                break;
            default:
                break;
        }

        yield return new WaitForSeconds(2f);

        slowTimer.Clear();
        var endInfo = new BattleEndInfo();
        endInfo.info = extraReq;
        endInfo.isWin = type == GameOverType.Win;
        endInfo.url = extraReqWithUrl;

        var playerInfo = new List<PlayerInfoOnBattleEnd>();
        if (endInfo.isWin) {
            soldierA.ForEach(s => {
                var pieOfInfo = new PlayerInfoOnBattleEnd();
                pieOfInfo.name = s.name;
                pieOfInfo.bloodLoss = s.MaxLife - s.Life;
                playerInfo.Add(pieOfInfo);
            });
        }
        endInfo.playerInfo = playerInfo;

        if (mode == Mode.PVE_ALLWAYSATTACK || mode == Mode.PVE_WORLDBOSS || mode == Mode.PVP_TONGTIAN) {
            var enemyInfo = new List<EnemyInfoOnBattleEnd>();
            if (waveList.Count > 0) {
                (waveList[waveList.Count - 1] as ContiFlock).UpdateInfo(enemyInfo);
            }
            soldierB.ForEach(s => {
                var pieOfInfo = new EnemyInfoOnBattleEnd();
                pieOfInfo.name = s.name;
                pieOfInfo.bloodLoss = s.MaxLife - s.Life;
                pieOfInfo.flockId = s.FlockId;
                pieOfInfo.rowId = s.RowId;
                pieOfInfo.colId = s.ColId;
                enemyInfo.Add(pieOfInfo);
            });
            // The sort puts the still-alive and the unspawned entries into one wave, row and
            // column order.
            enemyInfo.Sort(CompareEnemyInfo);
            endInfo.enemyInfo = enemyInfo;
            endInfo.nowEnemyFlockId = totalWave - waveList.Count;
        }

        MsgCenterT<int>.instance.Broadcast((int)MsgTypeOutLevelBehaviour.BattleEnd, endInfo);
    }

    /// <summary>
    /// Orders by flockId, then rowId, then colId: (1,0,2) comes before (1,1,0), and (1,1,0) before
    /// (1,1,3).
    /// </summary>
    private static int CompareEnemyInfo(EnemyInfoOnBattleEnd x, EnemyInfoOnBattleEnd y) {
        if (x.flockId < y.flockId) {
            return -1;
        }
        if (x.flockId > y.flockId) {
            return 1;
        }
        if (x.rowId < y.rowId) {
            return -1;
        }
        if (x.rowId > y.rowId) {
            return 1;
        }
        return x.colId - y.colId;
    }

    /// <summary>
    /// Pools all live and dead soldiers, empties every list and cache, stops effects and audio, and
    /// resets the highlight. The scene is freed only when keepScene is false, and the battle's
    /// asset group is always cleared.
    /// </summary>
    private void _OO_HandleQuitBattle(object msg) {
        soldierB.ForEach(s => { s.ReturnToPool(); });
        soldierB.Clear();
        soldierA.ForEach(s => { s.ReturnToPool(); });
        soldierA.Clear();
        extraSoldier.ForEach(s => {
            if (s != null) {
                s.ReturnToPool();
            }
        });
        extraSoldier.Clear();
        team_A.Clear();
        team_B.Clear();
        warriorA.Clear();
        warriorB.Clear();
        waveList.Clear();
        FreeAllCache();
        SingletonBehaviour<FXManager>.instance.StopFXsImmediately();
        SingletonBehaviour<AudioManager>.instance.HaltAll();
        hl.Clear();
        SingletonBehaviour<InitBehaviour>.instance.ShowMode = true;
        if (!keepScene) {
            LightmapWrapper.Clear();
            LocalUtils.Utils.FreeAndNull(ref sceneRoot);
        }
        SingletonBehaviour<ObjectCache>.instance.ClearGroup(battleAssetGroup, false);
    }

    /// <summary>
    /// isStarted makes this run once per battle and also stops Update from advancing waves.
    /// </summary>
    private void GameOver(GameOverType type) {
        if (isStarted) {
            isStarted = false;
            StartCoroutine(Enum_GameOver(type));
        }
    }

    /// <summary>
    /// Ends the battle as Dead, so camp A soldiers die before the report.
    /// </summary>
    public void ForceGameOver() {
        GameOver(GameOverType.Dead);
    }

    /// <summary>
    /// Keeps the request and url for the end report, drops any kept scene, and requests the level
    /// from the server; the reply goes to OnLevelResponse.
    /// </summary>
    public void StartLevel<T>(string url, T request) {
        extraReq = request;
        extraReqWithUrl = url;
        keepScene = false;
        LocalUtils.Utils.FreeAndNull(ref sceneRoot);
        RequestLevel(url, request, OnLevelResponse);
    }

    public void ResetKeepScene() {
        keepScene = false;
    }

    /// <summary>
    /// Uses a local LevelInfo. With keepScene true the scene survives quit, and the next battle
    /// reuses it because sceneRoot is then not null.
    /// </summary>
    public void StartSeqLevel(LevelInfo level, bool keepScene) {
        this.keepScene = keepScene;
        OnLevelResponse(null, level);
    }

    /// <summary>
    /// An out-of-range skillId logs an error and leaves the level unchanged. Otherwise a deep copy
    /// keeps only the chosen skill, now at index 0. A trigger type of 1 gets a value of 2. The
    /// player side becomes this single warrior in a typeId 3 flock whose ids are -1 and 0.
    /// </summary>
    private void PrepareShowSkillLevel(LevelInfo info, WarriorData wd, int skillId) {
        if (skillId < 0 || skillId >= wd.skill.Count) {
            Debug.LogError(string.Format("Wrong skillId {0} of {1}", skillId, wd.warriorName));
            return;
        }
        var clone = WarriorData.DeepClone(wd);
        for (int i = clone.skill.Count - 1; i >= 0; --i) {
            if (i != skillId) {
                clone.skill.RemoveAt(i);
            }
        }
        if (clone.skill[0].triggerType == 1) {
            clone.skill[0].triggerVal = 2f;
        }
        info.playerWarrior.Clear();
        info.playerWarrior.Add(clone);
        info.playerFlockData.typeId = 3;
        info.playerFlockData.warriorId.Clear();
        info.playerFlockData.warriorId.Add(-1);
        info.playerFlockData.warriorId.Add(0);
    }

    /// <summary>
    /// Uses cached warrior data when present; otherwise it waits for the request. A failed request
    /// leaves wd null, so no level starts. A successful reply is cached before the show-skill level
    /// is loaded and started with keepScene false.
    /// </summary>
    private IEnumerator Enum_ShowSkill(string warriorName, int skillId) {
        WarriorData wd = null;
        if (!oneSkillBuffer.TryGetValue(warriorName, out wd)) {
            var req = new WDRequest();
            req.name = warriorName;
            bool waiting = true;
            SingletonBehaviour<HttpBehaviour>.instance.Request<WDRequest, WDResponse>("showSkill", req, (error, resp) => {
                waiting = false;
                if (error != null || resp == null) {
                    return;
                }
                wd = resp.data;
                oneSkillBuffer.Add(warriorName, wd);
            }, true, true, false, false, false, false);
            while (waiting) {
                yield return null;
            }
        }

        if (wd != null) {
            var level = GlobalDelegate.loadShowSkillLevel.Invoke("showSkill", true);
            PrepareShowSkillLevel(level, wd, skillId);
            keepScene = false;
            OnLevelResponse(null, level);
        }
    }

    /// <summary>
    /// Forces the next show-skill call for each warrior to request its data again.
    /// </summary>
    public void ClearSkillBuffer() {
        oneSkillBuffer.Clear();
    }

    public void StartShowSkillLevel(string warriorName, int skillId) {
        StartCoroutine(Enum_ShowSkill(warriorName, skillId));
    }

    public void QuitBattle() {
        _OO_HandleQuitBattle(null);
    }

    private void RequestLevel<T>(string url, T request, OnServerResponse<LevelInfo> onResponse) {
        SingletonBehaviour<HttpBehaviour>.instance.Request<T, LevelInfo>(url, request, onResponse, true, true, false, true, false, false);
    }

    /// <summary>
    /// Uses the bundled first-battle data, drops any kept scene and sets the mission id before
    /// starting.
    /// </summary>
    public void StartPrologueLevel() {
        FirstBattleInfo firstBattle = GlobalDelegate.loadFirstBattle.Invoke("firstBattle", true);
        keepScene = false;
        LocalUtils.Utils.FreeAndNull(ref sceneRoot);
        SingletonBehaviour<TalkingData>.instance.MissionId = "prologue";
        OnLevelResponse(null, firstBattle.firstLevelInfo);
    }

	/// <summary>
	/// Adds the soldier to its camp's list once; repeated calls do not duplicate it.
	/// </summary>
	public void RecondingSoldier(Soldier s) {
        var pickUpX = RecondingList(s.Camp);
        if(!pickUpX.Contains(s)) {
            pickUpX.Add(s);
        }
	}

	public void ClearRecondingSoldier(Soldier s) {
		List<Soldier> pickUpX = null;
        pickUpX = RecondingList(s.Camp);
		
		pickUpX.Remove(s);
		
	}

    /// <summary>
    /// Returns null for any camp other than A or B.
    /// </summary>
    public List<Soldier> RecondingList(Soldier.CampType ty) {
        if(ty == Soldier.CampType.A) {
            return team_A;
        }
        else if(ty == Soldier.CampType.B) {
            return team_B;
        }
        return null;
    }

    public List<Soldier> GetAliveSoldier(Soldier.CampType ty) {
        if(ty == Soldier.CampType.A) {
            return soldierA;
        }
        else {
            return soldierB;
        }
    }

	public List<Soldier> GetOppositeSoldier(Soldier.CampType ty) {
		if(ty == Soldier.CampType.A) {
			return soldierB;
		}
		else {
			return soldierA;
		}

	}

    public Soldier.CampType GetOppositeType(Soldier.CampType ty) {
		if (ty == Soldier.CampType.A) {
            return Soldier.CampType.B;
        }
        else {
            return (Soldier.CampType.A);
        }
    }

    /// <summary>
    /// compareFunc(best, candidate) returns true to replace the best. The best can start as null,
    /// so compareFunc must accept a null first argument. Soldiers that are not playing are skipped.
    /// </summary>
    private Soldier TryFindNearest(List<Soldier> listSoldier, Func<Soldier, Soldier, bool> compareFunc, Soldier nearest) {        
        if (listSoldier.Count == 0) {
            return nearest;
        }
        for (int i = 0; i < listSoldier.Count; ++i) {
            if (listSoldier[i].isPlaying) {
                if (compareFunc(nearest, listSoldier[i])) {
                    nearest = listSoldier[i];
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// optionalCamp1 searches the given camp and optionalCamp2 the opposite one; the best from the
    /// first search carries into the second.
    /// </summary>
    public Soldier TryFindNearestSoldier(Soldier.CampType ty, bool optionalCamp1, bool optionalCamp2, Func<Soldier, Soldier, bool> compareFunc) {
        Soldier nearest = null;
        if (optionalCamp1) {
            nearest = TryFindNearest(ty == Soldier.CampType.A ? soldierA : soldierB, compareFunc, nearest);
        }
        if (optionalCamp2) {
            nearest = TryFindNearest(ty == Soldier.CampType.A ? soldierB : soldierA, compareFunc, nearest);
        }
        return nearest;
    }

    /// <summary>
    /// Searches the given camp first, then the opposite one; returns null when neither has a match.
    /// </summary>
    public Soldier TryFindFirstSoldier(Soldier.CampType ty, bool optionalCamp1, bool optionalCamp2, Predicate<Soldier> predict) {
        Soldier ret;
        if (optionalCamp1) {
            if (ty == Soldier.CampType.A) {
                ret = soldierA.Find(predict);
                if (ret != null) {
                    return ret;
                }
            }
            else {
                ret = soldierB.Find(predict);
                if (ret != null) {
                    return ret;
                }
            }
        }

        if (optionalCamp2) {
            if (ty == Soldier.CampType.A) {
                ret = soldierB.Find(predict);
                if (ret != null) {
                    return ret;
                }
            }
            else {
                ret = soldierA.Find(predict);
                if (ret != null) {
                    return ret;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// optionalCamp1 covers the given camp and optionalCamp2 the opposite one, in that order.
    /// </summary>
    public void ForeachSoldier(Soldier.CampType ty, bool optionalCamp1, bool optionalCamp2, Action<Soldier> doAction) {
        if (optionalCamp1) {
            if (ty == Soldier.CampType.A) {
                soldierA.ForEach(doAction);
            }
            else {
                soldierB.ForEach(doAction);
            }
        }
        if (optionalCamp2) {
            if (ty == Soldier.CampType.A) {
                soldierB.ForEach(doAction);
            }
            else {
                soldierA.ForEach(doAction);
            }
        }
    }

    /// <summary>
    /// Adds the positions of playing soldiers only, and counts them, into the caller's running
    /// totals.
    /// </summary>
    private void CalcCenterPosSolider(List<Soldier> list, ref Vector2 sum, ref int count) {
        for (int i = 0; i < list.Count; ++i) {
            if (list[i].isPlaying) {
                ++count;
                sum = sum + list[i].pos;
            }
        }
    }

    /// <summary>
    /// Averages the selected camps; false when no soldier is playing. For example, soldiers at
    /// (0,2) and (2,4) give (1,3).
    /// </summary>
    public bool TryGetCenter(Soldier.CampType ty, bool optionalCamp1, bool optionalCamp2, out Vector2 center) {
        center      = Vector2.zero;
        var   count = 0;
        if (optionalCamp1) {
            CalcCenterPosSolider(ty == Soldier.CampType.A ? soldierA : soldierB, ref center, ref count);
        }
        if (optionalCamp2) {
            CalcCenterPosSolider(ty == Soldier.CampType.A ? soldierB : soldierA, ref center, ref count);
        }
        if (count == 0) {
            return false;
        }
        center /= count;
        return true;
    }

    /// <summary>
    /// Unlike TryGetCenter, this uses Soldier.ValueValid instead of isPlaying and always covers
    /// both camps.
    /// </summary>
    public bool GetWholeSceneCenter(out Vector2 center) {
        center = Vector2.zero;
        var count = 0;

        for (int i = soldierA.Count - 1; i >= 0; --i) {
            if (Soldier.ValueValid(soldierA[i])) {
                ++count;
                center = center + soldierA[i].pos;
            }
        }

        for (int i = soldierB.Count - 1; i >= 0; --i) {
            if (Soldier.ValueValid(soldierB[i])) {
                ++count;
                center = center + soldierB[i].pos;
            }
        }

        if (count > 0) {
            center /= count;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Averages the y (forward) position of playing camp A soldiers only.
    /// </summary>
    public bool GetWholeSceneZCenter(out float center) {
        center = 0;
        var count = 0;
        for (int i = 0; i < soldierA.Count; ++i) {
            if (soldierA[i].isPlaying) {
                ++count;
                center = center + soldierA[i].pos.y;
            }
        }

        if (count > 0) {
            center /= count;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clamps x to the range from -roadWidth to roadWidth, and y to the range from
    /// -roadOriginOffset to roadLength - roadOriginOffset; returns whether anything changed. With
    /// half-width 3, offset 5 and length 100, (4,-7) becomes (3,-5) and the result is true.
    /// </summary>
    public bool RegularPosForCamera(ref Vector2 point) {
        var halfField = this.roadWidth;
        var minX      = -halfField;
        var maxX      = halfField;
        var minZ      = roadLength - roadOriginOffset;
        var maxZ      = -roadOriginOffset;

        bool needRegular = false;

        if (point.x < minX) {
            point.x       = minX;
            needRegular = true;
        }
        else if (point.x > maxX) {
            point.x       = maxX;
            needRegular = true;
        }

        if (point.y < maxZ) {
            point.y       = maxZ;
            needRegular = true;
        }
        else if (point.y > minZ) {
            point.y       = minZ;
            needRegular = true;
        }

        return needRegular;
    }

    /// <summary>
    /// Shortens distance so that point + direction * distance stays on the road. Hitting an x bound
    /// sets the distance from x; a y bound then takes the smaller of the two and its absolute
    /// value. A zero component leaves distance unchanged but still returns true. For example, point
    /// (0,0), direction (1,0), distance 5 and half-width 3 give distance 3.
    /// </summary>
    public bool RegularPosAngain(Vector2 point, Vector2 direction, ref float distance) {
        var newPos = point + direction * distance;
        var maxX = this.roadWidth;
        var minX = -maxX;
        var minZ = roadLength - roadOriginOffset;
        var maxZ = -roadOriginOffset;
        bool needRegularPosByDir = false;

        if (newPos.x < minX) {
            if(direction.x != 0)
                distance = Mathf.Abs((minX - point.x)/direction.x);
            needRegularPosByDir = true;
        }
        else if (newPos.x > maxX) {
            if (direction.x != 0)
                distance = Mathf.Abs((maxX - point.x)/direction.x);
            needRegularPosByDir = true;
        }

        if (newPos.y < maxZ) {
            if (direction.y != 0)
                distance = Mathf.Abs(Mathf.Min((maxZ - point.y) / direction.y, distance));
            needRegularPosByDir = true;
        }
        else if (newPos.y > minZ) {
            if (direction.y != 0)
                distance = Mathf.Abs(Mathf.Min((minZ - point.y) / direction.y, distance));
            needRegularPosByDir = true;
        }

        return needRegularPosByDir;
    }

    public bool OnLeftSide(Soldier.CampType ty) {
        return ty == Soldier.CampType.A;
    }

    /// <summary>
    /// Camp A faces +y and camp B faces -y.
    /// </summary>
    public Vector2 Forward(Soldier.CampType ty) {
        return OnLeftSide(ty) ? Vector2.up : -Vector2.up;
    }

    /// <summary>
    /// Rotates forward a quarter turn: camp A gives (1,0) and camp B gives (-1,0).
    /// </summary>
    public Vector2 Left(Soldier.CampType ty) {
        var f = Forward(ty);
        return new Vector2(f.y, -f.x);
    }

    public float HalfRoadWidth {
        get {
            return roadWidth;
        }
    }

    public SlowTime SlowTimer {
        get {
            return slowTimer;
        }
    }

    public Highlight MyHighlight {
        get {
            return hl;
        }
    }

    public static float RowDistance {
        get {
            return 3.5f;
        }
    }

    public Mode CurrentMode {
        get {
            return mode;
        }
    }

    public bool IsStarted {
        get {
            return isStarted;
        }
    }

    /// <summary>
    /// True for camp A in every mode except PVP.
    /// </summary>
    public bool IsLocalBattle(Soldier.CampType ty) {
        return ty == Soldier.CampType.A && this.mode != Mode.PVP;
    }

    public XSRandom RandomGenerator {
        get {
            return rnd;
        }
    }
    // 其它写法里的名字
    public float zc = 1f;
    public float zd = 1f;

    /// <summary>
    /// These members expose the same state and methods under more names; each only forwards to the
    /// member it calls.
    /// </summary>
    public Mode __Mode { get { return CurrentMode; } }
    public Mode m_Mode { get { return CurrentMode; } }
    public bool m_OnBattle { get { return IsStarted; } }
    public bool isHitEnable { get { return IsStarted; } }
    public XSRandom random { get { return RandomGenerator; } }
    public XSRandom RandomCombat { get { return RandomGenerator; } }

    public Vector2 eaj(Soldier.CampType ty) { return Forward(ty); }
    public Vector2 GetRoadDirection(Soldier.CampType ty) { return Forward(ty); }
    public Vector2 GetTeamDir(Soldier.CampType ty) { return Forward(ty); }
    public Vector2 GetDownDir(Soldier.CampType ty) { return Forward(ty); }
    public bool eai(Soldier.CampType ty) { return OnLeftSide(ty); }
    public bool GetCampColor(Soldier.CampType ty) { return OnLeftSide(ty); }
    public bool GetTeamSpawn(Soldier.CampType ty) { return OnLeftSide(ty); }
    public Soldier.CampType eah(Soldier.CampType ty) { return GetOppositeType(ty); }
    public List<Soldier> eag(Soldier.CampType ty) { return GetAliveSoldier(ty); }
    public bool eap(Soldier.CampType ty) { return IsLocalBattle(ty); }
    /// <summary>
    /// B returns the opposite camp's live list and C returns the given camp's live list.
    /// </summary>
    public List<Soldier> B(Soldier.CampType ty) { return GetOppositeSoldier(ty); }
    public List<Soldier> C(Soldier.CampType ty) { return GetAliveSoldier(ty); }
    public List<Soldier> GetUnitsByCamp(Soldier.CampType ty) { return GetOppositeSoldier(ty); }
    public List<Soldier> GetEnemyFormat(Soldier.CampType ty) { return GetOppositeSoldier(ty); }
    public List<Soldier> GetSelfFormat(Soldier.CampType ty) { return GetAliveSoldier(ty); }
    public List<Soldier> GetToShowSoldiers(Soldier.CampType ty) { return GetAliveSoldier(ty); }
    /// <summary>
    /// Builds a new list of the given camp's dead soldiers from extraSoldier on each call.
    /// </summary>
    public List<Soldier> GetLoseToShowSoldiers(Soldier.CampType ty) { return extraSoldier.FindAll(s => s.Camp == ty); }
    public WarriorData[] GetWarriors(Soldier.CampType ty) { return TryGetWD(ty); }
    /// <summary>
    /// B records the soldier and C removes it from the recorded list; the ref overload of B clamps
    /// a camera point.
    /// </summary>
    public void B(Soldier s) { RecondingSoldier(s); }
    public void C(Soldier s) { ClearRecondingSoldier(s); }
    public bool B(ref Vector2 point) { return RegularPosForCamera(ref point); }
    public bool CorrectPos(ref Vector2 point) { return RegularPosForCamera(ref point); }
    public void ForeachSoldiers(Soldier.CampType ty, bool optionalCamp1, bool optionalCamp2, Action<Soldier> doAction) { ForeachSoldier(ty, optionalCamp1, optionalCamp2, doAction); }
    public bool GetWalkCenterXZTarget(out Vector2 center) { return GetWholeSceneCenter(out center); }
    public bool GetWalkCenterZTarget(out float center) { return GetWholeSceneZCenter(out center); }
    /// <summary>
    /// Ends the battle the same way as ForceGameOver.
    /// </summary>
    public void TimeOut() { ForceGameOver(); }
    public void C() { ResetKeepScene(); }
    public void D() { ClearSkillBuffer(); }
}
