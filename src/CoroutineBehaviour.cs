/*
 * Runs coroutine "routines" on a MonoBehaviour, each bound to an integer id, with message queues,
 * pause and resume, and stop. A state routine (StateRec) runs at most one instance at a time. A
 * sub routine (SubRec) can run many instances together, each under a fresh groupId drawn from a
 * counter shared by the whole behaviour. Every launch is wrapped in a CoroutineHelper that Unity
 * steps. On each step the helper checks its record: it burns delay frames, ends when stopped or
 * superseded, idles while waiting, and otherwise advances the user's iterator. The dictionary is
 * created in Awake, so no binding or launch works before it.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System;
using System.Collections;
using System.Collections.Generic;

public class RoutineId_CB
{
    /// <summary>
    /// Bound as a sub routine in Awake, so binding another CloneRoutine to id 1 logs an error,
    /// while binding a StateCoroutine to it silently replaces the built-in one.
    /// </summary>
    public const int WaitFor = 1;       // 等待条件成立的子协程。
    public const int End_CB = 2;
}

public abstract class CoroutineBehaviour : DecorateBehaviour
{
    /// <summary>
    /// 子协程可以用的clone func。
    /// </summary>
    /// <param name="param">子协程执行时需要的参数(一般是上个routine event输出的参数)。</param>
    public delegate IEnumerator CloneRoutine(int routineId, int subId, params object[] param);

    /// <summary>
    /// 状态协程使用的func，该func的参数是该状态协程的参数。
    /// </summary>
    /// <param name="param">该状态的参数。</param>
    public delegate IEnumerator StateCoroutine(int routineId, params object[] param);

    /// <summary>
    /// Check returns A while a routine runs and is not waiting, B while it runs but waits, and C
    /// when it is not running or its id is unbound.
    /// </summary>
    public enum State
    {
        /// <summary>
        /// 正在运行
        /// </summary>
        A = 0,
        /// <summary>
        /// 正在等待
        /// </summary>
        B = 1,
        /// <summary>
        /// 未运行或不存在
        /// </summary>
        C = 2,
    }

    // 子协程的 groupId 计数
    private int groupId;

    /// <summary>
    /// 路线执行record
    /// </summary>
    Dictionary<int, RoutineRec> routineRecDict;

    /// <summary>
    /// 绑定状态协程。同一 id 再次绑定时覆盖之前的绑定。
    /// "isInTurn" is stored as the public flag of the routine; public routines receive msgs sent by SendMsgToAllPublicRoutine.
    /// </summary>
    /// <param name="id">routine id。</param>
    /// <param name="state">状态协程。</param>
    protected void BindRoutine(int id, StateCoroutine state, bool isInTurn = true)
    {
        // Replacing a record does not stop a helper already started from the old one; that helper
        // keeps checking the old record, while messages and checks go to the new one.
        routineRecDict[id] = new StateRec(this, id, state, isInTurn);
    }

    /// <summary>
    /// bind subroutine to clone
    /// </summary>
    /// <param name="id"></param>
    /// <param name="clone"></param>
    /// <param name="isInTurn"></param>
    protected void BindRoutine(int id, CloneRoutine clone, bool isInTurn = true)
    {
        // Sub routine bindings refuse duplicates, unlike state bindings, which overwrite.
        if (routineRecDict.ContainsKey(id) == true)
        {
            Debug.LogError("routineId " + id + " is already binded.");
            return;
        }
        routineRecDict[id] = new SubRec(this, id, clone, isInTurn);
    }

    /// <summary>
    /// set msg filter. only msgs with ids in filter will be sent to the subroutine.
    /// </summary>
    /// <param name="routineId">id of subroutine.</param>
    /// <param name="filter">allowed msg ids</param>
    protected void SetMsgFilter(int routineId, params int[] filter)
    {
        RoutineRec rec;
        if (routineRecDict.TryGetValue(routineId, out rec) == false)
        {
            Debug.LogError("id " + routineId + " has no corresponding coroutine.");
            return;
        }
        // Replaces the whole filter; passing no ids empties it, and SendMsg then lets every
        // message through.
        rec.SetMsgFilter(filter);
    }

    protected bool NextRoutineEvent(int id, out int eventId, out object[] outData)
    {
        // An unbound id throws from the dictionary indexer. For a sub routine, subId -1 matches no
        // running group, so this overload only logs and returns false; sub routines read with the
        // overload that takes their group id.
        return routineRecDict[id].NextRoutineEvent(out eventId, out outData, -1);
    }

    protected bool NextRoutineEvent(int routineId, int subId, out int eventId, out object[] outData)
    {
        return routineRecDict[routineId].NextRoutineEvent(out eventId, out outData, subId);
    }

    /// <summary>
    /// 每帧检查 param[0] 传入的 Func&lt;bool&gt;，条件成立时结束。
    /// </summary>
    IEnumerator WaitFor(int routineId, int subId, params object[] param)
    {
        // param[0] must be a Func<bool>; anything else leaves condition null and the first call
        // throws. The condition is tested on the first step, so one that already holds ends the
        // routine at once.
        Func<bool> condition = param[0] as Func<bool>;
        while (!condition())
        {
            yield return null;
        }
    }

    /// <summary>
    /// 返回路线的运行状态。
    /// </summary>
    /// <param name="routineId">routine id</param>
    /// <param name="groupId">-1 检查所有分组</param>
    public State Check(int routineId, int groupId = -1)
    {
        RoutineRec rec;
        if (routineRecDict.TryGetValue(routineId, out rec) == false)
        {
            Debug.LogWarning("id " + routineId + " has no corresponding coroutine.");
            return State.C;
        }
        // Sub records never report waiting, so for them the result is only A or C; groupId -1 asks
        // whether any instance runs.
        return rec.CheckRoutine(groupId) ? (rec.IsWaiting(groupId) ? State.B : State.A) : State.C;
    }

    /// <summary>
    /// 让除 routineId 之外的所有路线进入等待状态。
    /// </summary>
    /// <param name="routineId">不受影响的路线 id</param>
    public void StopState(int routineId)
    {
        // SubRec ignores StartWaiting, so only state routines are actually paused.
        foreach (KeyValuePair<int, RoutineRec> rec in routineRecDict)
        {
            if (rec.Key == routineId) continue;
            rec.Value.StartWaiting();
        }
    }

    /// <summary>
    /// 让其他路线进入等待状态，然后等待一帧。
    /// </summary>
    private IEnumerator _StopState(int routineId)
    {
        StopState(routineId);
        yield return null;
    }

    public Coroutine StartState(int routineId)
    {
        // Unity runs the iterator up to its first yield inside StartCoroutine, so the other
        // routines pause at once; the returned Coroutine finishes a frame later, letting callers
        // yield on it. routineId itself is not started here.
        return StartCoroutine(_StopState(routineId));
    }

    /// <summary>
    /// 让指定路线进入等待状态。
    /// </summary>
    public void Pause(int routineId, int groupId = -1)
    {
        RoutineRec rec;
        if (routineRecDict.TryGetValue(routineId, out rec))
        {
            // Neither record type uses groupId for waiting; only a state routine is affected.
            rec.StartWaiting(groupId);
        }
    }

    /// <summary>
    /// 结束指定路线的等待状态。
    /// </summary>
    public void Resume(int routineId, int groupId = -1)
    {
        RoutineRec rec;
        if (routineRecDict.TryGetValue(routineId, out rec))
        {
            // Resumes a state routine paused by Pause, StopState or a cloned launch.
            rec.FinishWaiting(groupId);
        }
    }

    /// <summary>
    /// 结束所有路线的等待状态。
    /// </summary>
    public void ResumeAll()
    {
        foreach (KeyValuePair<int, RoutineRec> rec in routineRecDict)
        {
            // Lifts the pause of every state routine, including those paused by a running cloned
            // launch, before that launch ends.
            rec.Value.FinishWaiting();
        }
    }

    /// <summary>
    /// 复位执行。停止指定路线，复位后该路线可以再次启动。
    /// group_id 为 -1 时停止该路线的所有分组。
    /// </summary>
    public void Repair(int routineId, int groupId = -1)
    {
        RoutineRec rec;
        if (routineRecDict.TryGetValue(routineId, out rec))
        {
            // A stopped state clears isRunning and its queue; a stopped sub routine loses its
            // group entry or, with -1, all of them. In both cases the helper sees CheckRoutine
            // false on its next step and ends, resuming any record it paused.
            rec.StopRoutine(groupId);
        }
    }

    /// <summary>
    /// 启动路线。状态协程正在运行时不重复启动；子协程每次启动时分配新的 groupId。
    /// </summary>
    /// <param name="routineId">routine id</param>
    /// <param name="frameDelay">启动前等待的帧数</param>
    /// <param name="param">传递给协程的参数</param>
    private Coroutine EasyCoroutine(int routineId, uint frameDelay, params object[] param)
    {
        RoutineRec rec;
        if (routineRecDict.TryGetValue(routineId, out rec) == false)
        {
            Debug.LogError("id " + routineId + " has no corresponding coroutine.");
            return null;
        }
        if (rec is StateRec)
        {
            // A state that is already running returns null without error here, so the record's own
            // error log is never reached from this path.
            if ((rec as StateRec).CheckRoutine() == true) return null;      // state是否正在运行？运行中的重复执行无效，所以直接返回。
            return rec.EasyCoroutine(-1, frameDelay, param);       // state协程的group_id暂时是无用的
        }
        else return rec.EasyCoroutine(groupId++, frameDelay, param);
    }

    public Coroutine EasyCoroutine(int id, params object[] param)
    {
        return EasyCoroutine(id, 0u, param);
    }

    public Coroutine EasyCoroutineWithFirstFrameDelay(int id, params object[] param)
    {
        // A delay of one frame makes the helper yield null once before the routine's first step.
        return EasyCoroutine(id, 1u, param);
    }

    // 短名
    public Coroutine B(int id, params object[] param)
    {
        // Same as EasyCoroutine without a frame delay.
        return EasyCoroutine(id, 0u, param);
    }

    /// <summary>
    /// Reads the next queued message of a state routine.
    /// </summary>
    public bool A(int id, out int eventId, out object[] outData)
    {
        return NextRoutineEvent(id, out eventId, out outData);
    }

    /// <summary>
    /// Same as Repair.
    /// </summary>
    public void D(int routineId, int groupId = -1)
    {
        Repair(routineId, groupId);
    }

    /// <summary>
    /// Only a state target does anything: it starts with fromId's record paused until it ends. A
    /// sub target logs and returns null, but a groupId has already been used. The pause has an
    /// effect only when fromId is a state routine, because sub records ignore StartWaiting.
    /// </summary>
    private Coroutine ClonedCoroutineWithFrameDelay(int fromId, int toId, uint frameDelay, params object[] param)
    {
        RoutineRec fromRec;
        RoutineRec toRec;
        if (routineRecDict.TryGetValue(fromId, out fromRec) == false)
        {
            Debug.LogError("fromid " + fromId + " has no corresponding coroutine.");
            return null;
        }
        if (routineRecDict.TryGetValue(toId, out toRec) == false)
        {
            Debug.LogError("toid " + toId + " has no corresponding coroutine.");
            return null;
        }
        StateRec toStateRec = toRec as StateRec;
        if (toStateRec != null)
        {
            if (toStateRec.CheckRoutine() == true)      // state是否正在运行？
            {   // 运行中的重复执行无效，所以直接返回。
                Debug.LogWarning("state coroutine id " + toId + " is already running");
                return null;
            }
            return toRec.ClonedCoroutine(fromRec, -1, frameDelay, param);       // state协程的group_id暂时是无用的
        }
        else
        {
            int curGroupId = groupId++;
            return toRec.ClonedCoroutine(fromRec, curGroupId, frameDelay, param);
        }
    }

    /// <summary>
    /// 启动 toId 对应的路线；运行期间 fromId 对应的路线处于等待状态，结束后恢复。
    /// </summary>
    public Coroutine ClonedCoroutine(int fromId, int toId, params object[] param)
    {
        return ClonedCoroutineWithFrameDelay(fromId, toId, 0u, param);
    }

    /// <summary>
    /// for self debug use only.
    /// </summary>
    public int TestGetGroupId()
    {
        // Returns the next group id that will be handed out.
        return groupId;
    }

    /// <summary>
    /// send msg to a routine.
    /// </summary>
    /// <param name="routineId"></param>
    /// <param name="eventId"></param>
    /// <param name="param"></param>
    public void SendMsg(int routineId, int eventId, params object[] param)
    {
        RoutineRec rec;
        if (routineRecDict.TryGetValue(routineId, out rec) == false)
        {
            Debug.LogError("id " + routineId + " has no corresponding coroutine.");
            return;
        }
        // A running state routine queues the message, a stopped one drops it, and a sub routine
        // copies it into the queue of every running instance; all of these are subject to the
        // filter.
        rec.SendMsg(eventId, param);
    }

    /// <summary>
    /// search for all public routines, send msg to those routines.
    /// (msgs will be pushed to those routines' msgQueue.)
    /// </summary>
    /// <param name="eventId"></param>
    /// <param name="param"></param>
    public void SendMsgToAllPublicRoutine(int eventId, params object[] param)
    {
        foreach (KeyValuePair<int, RoutineRec> binding in routineRecDict)
        {
            // Public means the routine was bound with isInTurn true, which is the default.
            if (binding.Value.isPublic == true)
                binding.Value.SendMsg(eventId, param);
        }
    }

    /// <summary>
    /// Hides the base overloads so that only the IEnumerator form stays reachable from derived
    /// classes; the string-based forms are private.
    /// </summary>
    protected new Coroutine StartCoroutine(IEnumerator localRoutine)
    {
        return base.StartCoroutine(localRoutine);
    }

    private new Coroutine StartCoroutine(string name)
    {
        return base.StartCoroutine(name);
    }

    private new Coroutine StartCoroutine(string name, object obj)
    {
        return base.StartCoroutine(name, obj);
    }

    private void LaunchCoroutine(string name)
    {
        base.StartCoroutine(name);
    }

    private void StopAllRoutines()
    {
        base.StopAllCoroutines();
    }

    /// <summary>
    /// One queued message: an event id and the caller's param array, which is stored as passed,
    /// without a copy.
    /// </summary>
    struct CoroutineMessage
    {
        public int eventId;
        public object[] eventData;

        public CoroutineMessage(int eventId, object[] eventData)
        {
            this.eventId = eventId;
            this.eventData = eventData;
        }
    }

    /// <summary>
    /// Routine本身也是个状态机。有其执行状态。执行结束后，状态机回到初始态
    /// </summary>
    abstract class RoutineRec
    {
        /// <summary>
        /// The owning behaviour, used to start helpers on it.
        /// </summary>
        protected CoroutineBehaviour parent;
        protected int routineId;

        public abstract void SendMsg(int eventId, params object[] param);
        public abstract void PostMsg(int eventId, params object[] param);
        public abstract bool NextRoutineEvent(out int eventId, out object[] outData, int subId = -1);
        public abstract bool CheckRoutine(int groupId = -1);
        public abstract Coroutine EasyCoroutine(int groupId, uint frameDelay, params object[] param);
        public abstract Coroutine ClonedCoroutine(RoutineRec from, int groupId, uint frameDelay, params object[] param);
        public abstract void StopRoutine(int groupId = -1);
        public abstract void SetMsgFilter(params int[] filter);

        public abstract void StartWaiting(int groupId = -1);
        public abstract void FinishWaiting(int groupId = -1);
        public abstract bool IsWaiting(int groupId = -1);

        /// <summary>
        /// Sub records accept any helper. StateRec accepts only the one it launched last, so an
        /// older helper of a relaunched state ends instead of running beside the new one.
        /// </summary>
        public virtual bool IsCurrent(CoroutineHelper helper)
        {
            return true;
        }

        /// <summary>
        /// Set from the isInTurn argument of BindRoutine; read by SendMsgToAllPublicRoutine.
        /// </summary>
        public bool isPublic = true;
    }

    class SubRec : RoutineRec
    {
        /// <summary>
        /// One running instance of a sub routine, found by its group id, with a queue of its own.
        /// </summary>
        class CloneRec
        {
            public int groupId;
            public Queue<CoroutineMessage> msgQueue;
            public CloneRec(int groupId)
            {
                this.groupId = groupId;
                msgQueue = new Queue<CoroutineMessage>(16);
            }
        }

        List<CloneRec> cloneList;
        List<int> filter;      // if filter empty, all msgs can go through.
        /// <summary>
        /// Invoked once per launch to get a fresh iterator for that group.
        /// </summary>
        CloneRoutine clone;

        public SubRec(CoroutineBehaviour parent, int routineId, CloneRoutine clone, bool isPublic)
        {
            this.parent = parent;
            this.routineId = routineId;
            this.clone = clone;
            cloneList = new List<CloneRec>(16);
            filter = new List<int>(16);
            this.isPublic = isPublic;
        }

        public override void SetMsgFilter(params int[] filter)
        {
            this.filter.Clear();
            this.filter.AddRange(filter);
        }

        #region MSG Queue

        /// <summary>
        /// 向所有正在运行的子协程发送消息
        /// </summary>
        /// <param name="eventId">消息 id</param>
        /// <param name="param">传送的数据包</param>
        public override void SendMsg(int eventId, params object[] param)
        {
            if (filter.Count > 0)
            {
                // With a non-empty filter, ids outside it are dropped before reaching any
                // instance.
                if (filter.IndexOf(eventId) < 0) return;
            }
            for (int i = 0; i < cloneList.Count; i++)
            {
                // Every running instance gets its own queue entry, but all share the same param
                // array.
                cloneList[i].msgQueue.Enqueue(new CoroutineMessage(eventId, param));
            }
        }

        /// <summary>
        /// 子协程不支持此接口
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="param"></param>
        public override void PostMsg(int eventId, params object[] param)
        {
            Debug.LogError("PostMsg is not supported by subroutine " + routineId + ".");
        }

        /// <summary>
        /// 获取路线发送的下一条消息
        /// </summary>
        /// <param name="eventId">路线发送的消息 id</param>
        /// <param name="outData">传出的数据包</param>
        /// <param name="subId">子路线由routineId 和 subId确定身份</param>
        public override bool NextRoutineEvent(out int eventId, out object[] outData, int subId = -1)
        {
            // The instance is found by group id; an empty queue yields false with eventId 0, the
            // same as the not-found case, which also logs.
            for (int i = 0; i < cloneList.Count; i++)
            {
                if (cloneList[i].groupId == subId)
                {
                    if (cloneList[i].msgQueue.Count == 0) { eventId = 0; outData = null; return false; }
                    CoroutineMessage mess = cloneList[i].msgQueue.Dequeue();
                    eventId = mess.eventId;
                    outData = mess.eventData;           // clear eventData
                    mess.eventData = null;
                    return true;
                }
            }
            Debug.LogError("no subroutine with id " + subId);
            eventId = 0;
            outData = null;
            return false;
        }

        #endregion

        /// <summary>
        /// 检查子协程是否正在运行
        /// </summary>
        /// <param name="groupId"> -1 check all groupId</param>
        /// <returns></returns>
        public override bool CheckRoutine(int groupId = -1)
        {
            if (groupId < 0)
            {
                // -1 asks whether any instance is running.
                return cloneList.Count > 0;
            }
            for (int i = 0; i < cloneList.Count; i++)
            {
                if (cloneList[i].groupId == groupId) return true;
            }
            return false;
        }

        public override Coroutine EasyCoroutine(int groupId, uint frameDelay, params object[] param)
        {
            // Group ids come from the shared counter, which starts at 0, so a negative id can only
            // be passed in by hand.
            if (groupId < 0)
            {
                Debug.LogError("run subid < 0 is not valid.");
                return null;
            }
            for (int i = 0; i < cloneList.Count; i++)
            {
                if (cloneList[i].groupId == groupId)
                {
                    Debug.LogError("subroutine with id " + groupId + " is already running.");
                    return null;     // stop重复运行
                }
            }
            // The group is registered before StartCoroutine, because Unity makes the helper's
            // first MoveNext call inside StartCoroutine and that call must find the group.
            cloneList.Add(new CloneRec(groupId));
            // The clone delegate only builds the iterator; an iterator method's body does not run
            // until the helper first advances it.
            return parent.StartCoroutine(new CoroutineHelper(this, groupId, clone(routineId, groupId, param), frameDelay));
        }

        public override Coroutine ClonedCoroutine(RoutineRec from, int groupId, uint frameDelay, params object[] param)
        {
            Debug.LogError("subroutine " + routineId + " can not be cloned.");
            return null;
        }

        public override void StopRoutine(int groupId = -1)
        {
            if (groupId < 0)
            {
                // -1 drops every instance; each helper ends on its next step.
                cloneList.Clear();
                return;
            }
            for (int i = 0; i < cloneList.Count; i++)
            {
                if (cloneList[i].groupId == groupId)
                {
                    cloneList[i] = null;
                    cloneList.RemoveAt(i);
                    return;
                }
            }
            Debug.LogError("no subroutine with id " + groupId + " is running. nothing to stop.");
        }

        /// <summary>
        /// 子协程直接就是启动状态，无需等待。
        /// </summary>
        public override void StartWaiting(int groupId = -1)
        {
        }

        public override void FinishWaiting(int groupId = -1)
        {
        }

        /// <summary>
        /// Sub routines never wait, so Check never reports B for them and their helpers never idle.
        /// </summary>
        public override bool IsWaiting(int groupId = -1)
        {
            return false;
        }
    }

    class StateRec : RoutineRec
    {
        /// <summary>
        /// isRunning lasts from launch until Repair, OnDisable or the routine's end; isWaiting
        /// suspends stepping without ending it; current is the helper launched last.
        /// </summary>
        bool isRunning;
        bool isWaiting;
        Queue<CoroutineMessage> msgQueue;
        List<int> filter;
        StateCoroutine state;
        CoroutineHelper current;

        public override bool IsCurrent(CoroutineHelper helper)
        {
            return helper == current;
        }

        public StateRec(CoroutineBehaviour parent, int routineId, StateCoroutine state, bool isPublic)
        {
            this.parent = parent;
            this.routineId = routineId;
            this.state = state;
            isRunning = false;
            msgQueue = new Queue<CoroutineMessage>(16);
            filter = new List<int>(16);
            this.isPublic = isPublic;
        }

        public override void SetMsgFilter(params int[] filter)
        {
            this.filter.Clear();
            this.filter.AddRange(filter);
        }

        #region MSG Queue

        /// <summary>
        /// 向状态协程发送消息
        /// </summary>
        /// <param name="eventId">消息 id</param>
        /// <param name="param">传送的数据包</param>
        public override void SendMsg(int eventId, params object[] param)
        {
            // Messages sent while the state is not running are dropped, so a message sent before
            // launch is lost.
            if (filter.Count > 0)
            {
                if (filter.IndexOf(eventId) < 0) return;
            }
            if (isRunning == true)
            {
                msgQueue.Enqueue(new CoroutineMessage(eventId, param));
            }
        }

        /// <summary>
        /// 忽略队列中所有的消息，只发送这一条
        /// </summary>
        /// <param name="eventId">消息 id</param>
        /// <param name="param">传送的数据包</param>
        public override void PostMsg(int eventId, params object[] param)
        {
            // Unlike SendMsg, an empty filter rejects every id here; an accepted message replaces
            // everything still queued.
            if (filter.IndexOf(eventId) < 0) return;
            if (isRunning == true)
            {
                msgQueue.Clear();
                msgQueue.Enqueue(new CoroutineMessage(eventId, param));
            }
        }

        /// <summary>
        /// 获取路线发送的下一条消息
        /// </summary>
        /// <param name="eventId">路线发送的消息 id</param>
        /// <param name="outData">传出的数据包</param>
        /// <param name="subId">状态协程不使用</param>
        public override bool NextRoutineEvent(out int eventId, out object[] outData, int subId = -1)
        {
            if (msgQueue.Count == 0) { eventId = 0; outData = null; return false; }
            CoroutineMessage mess = msgQueue.Dequeue();
            eventId = mess.eventId;
            outData = mess.eventData;           // clear eventData
            mess.eventData = null;
            return true;
        }

        #endregion

        public override bool CheckRoutine(int groupId = -1)
        {
            // groupId is ignored: a state has a single instance.
            return isRunning;
        }

        public override Coroutine EasyCoroutine(int enclosedGroupId, uint frameDelay, params object[] param)
        {
            if (isRunning == true) { Debug.LogError("state routine " + routineId + " has already been running."); return null; }
            isRunning = true;
            // A state paused before it was stopped starts unpaused on relaunch.
            isWaiting = false;
            CoroutineHelper helper = new CoroutineHelper(this, -1, state(routineId, param), frameDelay);
            // Example: Repair then relaunch in the same frame leaves the old helper scheduled, but
            // on its next step IsCurrent is false and it ends.
            current = helper;
            return parent.StartCoroutine(helper);
        }

        public override Coroutine ClonedCoroutine(RoutineRec from, int groupId, uint frameDelay, params object[] param)
        {
            if (isRunning == true) { Debug.LogError("state routine " + routineId + " has already been running."); return null; }
            isRunning = true;
            isWaiting = false;
            // Passing from makes the new helper pause that record immediately and resume it when
            // the state ends.
            CoroutineHelper helper = new CoroutineHelper(this, -1, state(routineId, param), frameDelay, from);
            current = helper;
            return parent.StartCoroutine(helper);
        }

        public override void StopRoutine(int groupId = -1)
        {
            // The helper notices on its next step and ends; queued messages are discarded.
            isRunning = false;
            msgQueue.Clear();
        }

        public override void StartWaiting(int groupId = -1)
        {
            isWaiting = true;
        }

        public override void FinishWaiting(int groupId = -1)
        {
            isWaiting = false;
        }

        public override bool IsWaiting(int groupId = -1)
        {
            return isWaiting;
        }
    }

    /// <summary>
    /// The iterator Unity actually steps. It forwards the user's routine while consulting the
    /// record each step; Current forwards the routine's yielded value, so yield instructions such
    /// as waits still take effect.
    /// </summary>
    class CoroutineHelper : System.Collections.IEnumerator
    {
        RoutineRec parent;
        int localRoutineId;
        uint frameDelay;
        /// <summary>
        /// Countdown of delay frames; frameDelay is kept so Reset can restore it.
        /// </summary>
        uint localDelay;
        IEnumerator routine;
        /// <summary>
        /// The record paused for this helper's lifetime, resumed whenever the helper ends.
        /// </summary>
        RoutineRec clone = null;

        /// <summary>
        /// a coroutine iterator.
        /// </summary>
        /// <param name="parent">record of the routine.</param>
        /// <param name="localRoutineId">id of the clone subroutine id.</param>
        /// <param name="routine"></param>
        public CoroutineHelper(RoutineRec parent, int localRoutineId, IEnumerator routine, uint frameDelay)
        {
            this.routine = routine;
            this.parent = parent;
            this.localRoutineId = localRoutineId;
            this.frameDelay = localDelay = frameDelay;
            clone = null;
        }

        public CoroutineHelper(RoutineRec parent, int localRoutineId, IEnumerator routine, uint frameDelay, RoutineRec from)
            : this(parent, localRoutineId, routine, frameDelay)
        {
            this.clone = from;
            // The pause starts when the helper is built, before the first step.
            from.StartWaiting();
        }

        #region IEnumerator Region
        public bool MoveNext()
        {
            // A delay step yields null to Unity: with frameDelay 1, the first MoveNext (inside
            // StartCoroutine) drops the count to 0 and the routine's first step runs on the next
            // frame.
            if (localDelay > 0)
            {
                localDelay--;
                return true;
            }
            // The routine was stopped or superseded from outside; the paused record is released,
            // and the record itself has already been cleared by whoever stopped it.
            if (parent.CheckRoutine(localRoutineId) == false || parent.IsCurrent(this) == false)
            {
                if (clone != null)
                {
                    clone.FinishWaiting();
                }
                return false;
            }
            if (parent.IsWaiting(localRoutineId) == true)
            {
                // Returning true without advancing keeps the routine parked until FinishWaiting.
                return true;
            }
            bool next = routine.MoveNext();
            if (next == false)
            {
                // Natural completion clears the record, so Check reports C and the routine can be
                // launched again.
                parent.StopRoutine(localRoutineId);
                if (clone != null)
                {
                    clone.FinishWaiting();
                }
            }
            return next;
        }

        public void Reset()
        {
            Debug.LogWarning("Reset");
            localDelay = frameDelay;
            // Rewinds the delay and the wrapped iterator; compiler-generated iterators throw on
            // Reset.
            routine.Reset();
        }

        public object Current
        {
            get
            {
                // During delay frames Unity sees null, which waits one frame.
                if (localDelay > 0) { return null; }
                return routine.Current;
            }
        }
        #endregion
    }

    protected override void Awake()
    {
        // Overrides in derived classes must call base.Awake before binding, since the dictionary
        // is created here.
        base.Awake();

        {   // init routinrManager
            routineRecDict = new Dictionary<int, RoutineRec>();
        }

        // Every behaviour gets the WaitFor helper under RoutineId_CB.WaitFor.
        BindRoutine(RoutineId_CB.WaitFor, new CloneRoutine(this.WaitFor));
    }

    protected virtual void OnDisable()
    {
        foreach (KeyValuePair<int, RoutineRec> rec in routineRecDict)
        {
            // Marks every record stopped so each helper ends on its next step; an override that
            // skips base.OnDisable leaves records marked running.
            rec.Value.StopRoutine();
        }
    }
}
