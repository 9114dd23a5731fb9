/*
 * Small timing and random-choice helpers for gameplay code. EveryDeltaTime and EveryNTime gate an
 * action by elapsed real time or by call count, and reading IsReady changes their state, so each
 * read counts as a use. Pond draws a weighted random index from running sums. FrameTest turns
 * frame ranges into second boundaries and classifies a time value against them, remembering the
 * last segment so times must not go backwards until Clear. SlowTime counts slow-motion requests
 * and restores time scale 1 only when every SlowOne has a matching StopOne.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LocalUtils
{
    /// <summary>
    /// Bundles a duration, a real-time flag and a callback that takes a float into one value.
    /// </summary>
    public class TimeLerp01Info
    {
        public float        duringTime;
        public bool         useRealTime;
        public System.Action<float> handler;

        public TimeLerp01Info( float duringTime , bool useRealTime , System.Action<float> handler )
        {
            this.duringTime = duringTime;
            this.useRealTime = useRealTime;
            this.handler = handler;
        }
    }

    public class EveryDeltaTime
    {
        private float intervalSec;
        private float lastRunTime;

        public EveryDeltaTime( float intervalSec )
        {
            this.intervalSec = intervalSec;
            // A far-past start makes the first IsReady read return true at once.
            this.lastRunTime = -1e10f;
        }

        public bool IsReady
        {
            get
            {
                // Real time since startup is not affected by Time.timeScale, so the interval holds
                // during slow motion.
                float curT = Time.realtimeSinceStartup;
                if (curT - this.lastRunTime >= this.intervalSec)
                {
                    this.lastRunTime = curT;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    //每N次满足条件一次由N性概率控制
    public class EveryNTime
    {
        private int         maxN;
        private int         trigerN;
        private int         cnt;

        /// <summary>
        /// The trigger slot is picked at random in 0..period-1, as the int Random.Range excludes
        /// its upper bound; a period below 1 becomes 1, which makes IsReady true on every read.
        /// </summary>
        public EveryNTime( int period )
        {
            if ( period < 1 )
            {
                period = 1;
            }
            this.maxN = period;
            this.trigerN = UnityEngine.Random.Range( 0, this.maxN );
        }

        public EveryNTime(int period , int triger )
        {
            if (period < 1)
            {
                period = 1;
            }
            this.maxN = period;
            if ( triger >= this.maxN || triger < 0 )
            {
                triger = UnityEngine.Random.Range(0, this.maxN);
            }
            this.trigerN = triger;

        }

        public bool IsReady
        {
            get
            {
                // cnt cycles 0..maxN-1 and the result is true once per cycle; with period 3 and
                // trigger 1, reads give false, true, false, false, true.
                bool is_ready = (this.cnt == this.trigerN);
                ++this.cnt;
                if (this.cnt == this.maxN)
                {
                    this.cnt = 0;
                }
                return is_ready;
            }
        }
    }

    public class Pond
    {
        private List<float> items;

        //weight should >= 0
        public Pond(params float[] weights)
        {
            // items holds running sums starting at 0, so weights 2 and 3 give [0, 2, 5] and item i
            // owns the range items[i] to items[i+1].
            this.items = new List<float>( weights.Length+1 );
            this.items.Add(0f);
            for ( int i = 0; i < weights.Length ;++i )
            {
                if ( weights[i] < 0f )
                {
                    // A negative weight is only logged and is still summed.
                    Debug.LogError( "weight " + i  + " < 0" );
                }
                this.items.Add(this.items[i] + weights[i]);
            }
        }

        //return item id
        public int Draw()
        {
            // Tracing weights 2 and 3: a draw of 3.1 lies in [2, 5) and returns 1. With every
            // weight zero the total is 0, no range matches and -1 is returned.
            float rand = UnityEngine.Random.Range( 0f, this.items[this.items.Count-1] );
            for ( int i = 0; i < this.items.Count-1; ++i )
            {
                if ( this.items[i] <= rand
                    && rand < this.items[i+1] )
                {
                    return i;
                }
            }
            return -1;
        }
    }
    
    public class FrameTest
    {
        public enum Type
        {
            FirstEnable,
            FirstDisable,
            Enable,
            Disable,
            Ended,
            NotReached,
        }

        private float[]         points;
        private int             pointCnt;
        private int             lastId;

        public FrameTest(int startFrame, int endFrame, int frameRate )
        {
            if ( startFrame >= endFrame )
            {
                Debug.LogError("StartFrame >= EndFrame");
                return;
            }
            // Boundaries become seconds: start 15 and end 45 at 30 fps give [MinValue, 0.5, 1.5,
            // MaxValue]; odd segments lie inside a range, even ones outside.
            this.pointCnt = 4;
            this.points = new float[pointCnt];
            this.points[0] = float.MinValue;
            this.points[1] = startFrame / (float)frameRate;
            this.points[2] = endFrame / (float)frameRate;
            this.points[3] = float.MaxValue;
        }

        public FrameTest(int[] startFrame, int[] endFrame, int frameRate = 30)
        {
            int frmCnt = startFrame.Length;
            if ( frmCnt == 0 )
            {
                Debug.LogError("StartFrame Cnt == 0");
                return;
            }
            if ( endFrame.Length != frmCnt)
            {
                Debug.LogError("StartFrame Cnt != EndFrame Cnt");
                return;
            }
            // Ranges are laid out in pairs at i*2+1 and i*2+2, so they must be given in ascending,
            // non-overlapping order for the forward scan in Test to work.
            this.pointCnt = frmCnt*2+2;
            this.points = new float[pointCnt];
            this.points[0] = float.MinValue;
            for ( int i = 0; i < frmCnt; ++i )
            {
                this.points[i * 2 + 1] = startFrame[i] / (float)frameRate;
                this.points[i * 2 + 2] = endFrame[i] / (float)frameRate;
            }
            this.points[pointCnt - 1] = float.MaxValue;
        }

        public Type Test( float nowT , bool useAniStateTime = true )
        {
            // Index pointCnt-2 is the segment after the last end; once it has been reached, later
            // calls return Ended without scanning.
            if ( this.lastId == this.pointCnt-2)
            {
                return Type.Ended;
            }

            if ( !useAniStateTime )
            {//default anistate in the last half part
                nowT /= 2f;
            }

            // The scan starts at the last matched segment, so an earlier time is never matched
            // again. With [MinValue, 0.5, 1.5, MaxValue]: 0.2 gives Disable (lastId starts at 0),
            // 1.0 gives FirstEnable, 2.0 gives FirstDisable, and the next call gives Ended.
            for ( int i = this.lastId; i < this.pointCnt-1; ++i )
            {
                // Both ends are inclusive, so a time exactly on a boundary matches the lower
                // segment first.
                if ( this.points[i] <= nowT && nowT <= this.points[i+1] )
                {
                    int lastId = this.lastId;
                    this.lastId = i;
                    if ((i & 1) == 1)
                    {
                        return ( lastId == i ? Type.Enable : Type.FirstEnable);
                    }
                    else
                    {
                        return (lastId == i ? Type.Disable : Type.FirstDisable);
                    }
                }
            }
            return Type.Ended;
        }

        public void Clear()
        {
            // Resetting to segment 0 lets the same instance test from the start again.
            this.lastId = 0;
        }
    } 
    //作用是检查是否处于需要子弹时间的情况
    public class SlowTime
    {
        private int     scaleCnt;
        private float   scale;

        public SlowTime( float scale )
        {
            this.scale = scale;
        }

        /// <summary>
        /// Timescale is read before slowing; if it was already below 1, the coroutine waits one
        /// frame after SlowOne before finishing.
        /// </summary>
        public System.Collections.IEnumerator SlowOneAndWaitForTimeScale()
        {
            bool needDelay = ( Time.timeScale < 1f );
            this.SlowOne();
            if ( needDelay )
            {
                yield return null;
            }
        }

        public void SlowOne()
        {
            // Each call adds one request and sets the scale again, so nested calls need the same
            // number of StopOne calls.
            ++scaleCnt;
            Utils.SetTimeScale(this.scale);
        }

        public void StopOne()
        {
            // Extra StopOne calls at zero do nothing; the end message is broadcast only on the
            // step from 1 to 0.
            if ( this.scaleCnt > 0 )
            {
                --scaleCnt;
                if ( this.scaleCnt == 0 )
                {
                    Utils.SetTimeScale(1f);
                    MsgCenterT<int>.instance.Broadcast( (int)MsgType.SlowTimeEnd, null );
                }
            }
        }

        public void Clear()
        {
            // Drops all requests and restores scale 1 without broadcasting SlowTimeEnd.
            this.scaleCnt = 0;
            Utils.SetTimeScale(1f);
        }

        public float Scale
        {
            get { return this.scale; }
        }

        public bool IsRunning
        {
            get { return this.scaleCnt > 0; }
        }
    }
}
