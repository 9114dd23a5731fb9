/*
 * Drives the battle camera: it places the camera for the level mode, then runs one follow
 * coroutine that moves a ground focus point and keeps the camera at m_initPos = m_focus + m_theta,
 * where m_theta is the offset from the focus to the camera. LateUpdate applies that position every
 * frame, adding a forward dolly (m_closeDeltaZ, animated through m_trans) and a shake offset.
 * Focus pans run through m_trans2, and the follow loops stop moving the focus while one is active.
 * Touch gestures can rotate m_theta or start a dolly, but only when no dolly is running.
 * OnDataLoaded must run before On, which resets all state and starts the follow coroutine; Off
 * stops every coroutine and disables the camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LocalUtils;
using LocalUtils.Animations;
using LocalUtils.AdditionalMath;
using TweenType = LocalUtils.Animations.MyTween.TweenType;

/// <summary>
/// 场景中一般只有一个相机, 该相机只有在各Battle中会用到, 所以这里做成了单例相机, 负责以下视角控制
/// 	a. 位移
/// 	b. 视野Zoom in/out
/// 	c. 镜头特写(比如winner行为完之后)
/// 	d. Shake
/// </summary>
[RequireComponent(typeof(Camera))]
public class BattleCamera : SingletonBehaviour<BattleCamera>
{
	private const float step = 2f;

	/// <summary>
	/// Chosen from the level mode by GetCamMode; StartCamera uses it to pick the follow coroutine,
	/// and OnDataLoaded uses it to pick the initial placement.
	/// </summary>
	enum CamMode
	{
		Focus = 0,
		WorldBoss,
		Center,
	}

	private float m_fixedDeltaTime;
    /// <summary>
    /// Handles to running coroutines. m_trackCoord is the per-mode follow loop, m_trans animates
    /// the dolly distance, and m_trans2 pans the focus. A null value means nothing of that kind is
    /// running, and the coroutines set their own field back to null when they finish.
    /// </summary>
    private System.Collections.IEnumerator m_trackCoord;
	private System.Collections.IEnumerator m_trans;
	private System.Collections.IEnumerator m_trans2;
	private Soldier m_closeupTarget;
	/// <summary>
	/// Focus to return to after a closeup; Utils.Infinity means no return point is recorded.
	/// </summary>
	private Vector3 m_closeupTarget2;
	private bool m_winnerDelapse;
	private bool m_timeSlow;
	private bool m_userControling;

	private FloatMeanFilter m_focusLengthFilter;
	private Vec3MeanFilter m_initPosFilter1;

	/// <summary>
	/// Offset from the focus point to the camera; the camera looks along -m_theta while the user is
	/// rotating it.
	/// </summary>
	private Vector3 m_theta;
	private Vector3 m_focus;
	private Vector3 m_closeOffset;
	private Vector3 m_initPos;

	/// <summary>
	/// Extra distance along the camera's forward axis, added in LateUpdate; a positive value moves
	/// the camera toward what it looks at.
	/// </summary>
	float m_closeDeltaZ;
	float m_zDistanceMax;
	float m_zDistanceMin;
	LevelBehaviour.Mode m_levelMode;
	float m_rotationAngleSpeed;

	/// <summary>
	/// Pinch samples of squared finger distance; they are compared in pairs and then cleared.
	/// </summary>
	private List<float> m_moveHistory;
	CamRotation m_rotInfo;
	CamZoom m_zoomInfo;

	CamMode m_mode;

    float m_worldBossFocusLength;

    public float WorldBossFocusLength
    {
        get { return m_worldBossFocusLength; }
        set { m_worldBossFocusLength = value; }
    }

	public bool UserControled
	{
		get { return m_userControling; }
		set { m_userControling = value; }
	}

	bool m_isUserControling;
    public float speedupFactor = 4;
    public float rotationFactor = 100;
	public float rotFactor = 1;

    /// <summary>
    /// True while a dolly coroutine runs; UpdateCameraControl ignores touches during that time.
    /// </summary>
    public bool Moving
    {
        get { return m_trans != null; }
    }

    public Vector3 Focus
    {
        get { return m_focus; }
    }

    public float ZDistanceMax
    {
        get { return m_zDistanceMax; }
    }

    public Vector3 InitPos
    {
        get { return m_initPos; }
        set { m_initPos = value; }
    }

    /// <summary>
    /// PVP, PVP_TONGTIAN and PVE_LIEZHUAN follow a focus point, PVE_WORLDBOSS plays a scripted
    /// sequence, and every other mode tracks a center depth.
    /// </summary>
    CamMode GetCamMode(LevelBehaviour.Mode mode)
    {
		if (mode == LevelBehaviour.Mode.PVP ||
			mode == LevelBehaviour.Mode.PVP_TONGTIAN ||
			mode == LevelBehaviour.Mode.PVE_LIEZHUAN)
			return CamMode.Focus;
		else if (mode == LevelBehaviour.Mode.PVE_WORLDBOSS)
			return CamMode.WorldBoss;
		else
			return CamMode.Center;
    }

    class CamSeq
	{
		public Vector3 pos;
		public Quaternion rot;
		public float fov;

		public int transSec;
		public TweenType tweenType;

        /// <summary>
        /// The caller eases t before this call, so position, rotation and field of view are blended
        /// along the same curve.
        /// </summary>
        public static void CamSeqLerpNoTween(CamSeq a, CamSeq b, float t, out Vector3 pos, out Quaternion rot, out float fov)
        {
            pos = Vector3.Lerp(a.pos, b.pos, t);
            rot = Quaternion.Slerp(a.rot, b.rot, t);
            fov = Mathf.Lerp(a.fov, b.fov, t);
        }
	}

	/// <summary>
	/// Keyframes loaded once, the first time the class is used. Each row's transSec and tweenType
	/// describe the move from that row to the next one, so the last row only supplies an end pose.
	/// </summary>
	class CamSeqOfWorldBoss
	{
		public static List<CamSeq> sequences;

		const string fileName = "camseq_world_boss";
		const string c_posx = "posX";
		const string c_posy = "posY";
		const string c_posz = "posZ";
		const string c_rotx = "rotX";
		const string c_roty = "rotY";
		const string c_rotz = "rotZ";
		const string c_fov = "fov";
		const string c_transsec = "transSec";
		const string c_tweenType = "tweenType";

        // 读取配置文件
		static CamSeqOfWorldBoss()
		{
            IResTable strReader = ResTableContainer.GetTable(fileName);

            sequences = new List<CamSeq>();

            string[] rowPosX = strReader.GetCol(c_posx);
            string[] rowPosY = strReader.GetCol(c_posy);
            string[] rowPosZ = strReader.GetCol(c_posz);
            string[] rowRotX = strReader.GetCol(c_rotx);
            string[] rowRotY = strReader.GetCol(c_roty);
            string[] rowRotZ = strReader.GetCol(c_rotz);
            string[] rowFov = strReader.GetCol(c_fov);
            string[] rowTransSec = strReader.GetCol(c_transsec);
            string[] rowTweenType = strReader.GetCol(c_tweenType);

            // The row count comes from the posX column, so the other columns need at least as many
            // entries. A value that fails to parse throws from the static constructor, and the
            // type then cannot be used.
            int n = rowPosX.Length;

			for(int i = 0; i < n; i++)
			{
				CamSeq seq = new CamSeq();

                seq.pos = new Vector3(
                    float.Parse(rowPosX[i]),
                    float.Parse(rowPosY[i]),
                    float.Parse(rowPosZ[i]));

                seq.rot = Quaternion.Euler(
                    float.Parse(rowRotX[i]), 
                    float.Parse(rowRotY[i]), 
                    float.Parse(rowRotZ[i]));

                seq.fov = float.Parse(rowFov[i]);
                // 镜头停留时间和平滑过渡类型放到当前镜头之前了,开场时间也需要进行相应设置(策划要求的)
                if (i < n - 1)
                {
                    seq.transSec = int.Parse(rowTransSec[i]);
                    seq.tweenType = Utils.ParseEnum<TweenType>(rowTweenType[i]);
                }
                sequences.Add(seq);
			}
		}

	}

	class CamRotation
	{
		public float minXAngle;
		public float minYAngle;
		public float maxXAngle;
		public float maxYAngle;
		public TweenType tweenType;
	}

	/// <summary>
	/// Rotation limits per level mode, keyed by the integer value of LevelBehaviour.Mode stored in
	/// the levelMode column.
	/// </summary>
	static class CamRotationInfo
	{
		const string fileName = "cam_rotation";
		const string c_levelMode = "levelMode";
		const string c_minX = "minX";
		const string c_minY = "minY";
		const string c_maxX = "maxX";
		const string c_maxY = "maxY";
		const string c_tweenType = "tweenType";

		static Dictionary<LevelBehaviour.Mode, CamRotation> m_map;

		// 读取配置文件：每行一个关卡模式
		static CamRotationInfo()
		{
			IResTable strReader = ResTableContainer.GetTable(fileName);

			m_map = new Dictionary<LevelBehaviour.Mode, CamRotation>();

			string[] modes = strReader.GetCol(c_levelMode);
			for (int i = 0; i < modes.Length; i++)
			{
				CamRotation info = new CamRotation();
				info.minXAngle = float.Parse(strReader.Get(modes[i], c_minX));
				info.minYAngle = float.Parse(strReader.Get(modes[i], c_minY));
				info.maxXAngle = float.Parse(strReader.Get(modes[i], c_maxX));
				info.maxYAngle = float.Parse(strReader.Get(modes[i], c_maxY));
				info.tweenType = Utils.ParseEnum<TweenType>(strReader.Get(modes[i], c_tweenType));
				// If two rows name the same mode, the later row replaces the earlier one.
				m_map[(LevelBehaviour.Mode)int.Parse(modes[i])] = info;
			}
		}

		public static bool IsContain(LevelBehaviour.Mode mode)
		{
			return m_map.ContainsKey(mode);
		}

		/// <summary>
		/// Returns null for a mode with no row; a null m_rotInfo turns off drag rotation.
		/// </summary>
		public static CamRotation GetCamRotation(LevelBehaviour.Mode mode)
		{
			CamRotation info = null;
			m_map.TryGetValue(mode, out info);

			return info;
		}
	}

	class CamZoom
	{
		public float min;
		public float max;
		public float step;
		public TweenType tweenType;
	}

	static class CamZoomInfo
	{
        public static string fileName;
        public static string c_levelMode;
        public static string c_distanceMin;
        public static string c_distanceMax;

		static Dictionary<LevelBehaviour.Mode, CamZoom> m_map;

		// 没有表名，所以没有缩放配置
		static CamZoomInfo()
		{
			m_map = new Dictionary<LevelBehaviour.Mode, CamZoom>();
		}

		public static bool IsContain(LevelBehaviour.Mode mode)
		{
			return m_map.ContainsKey(mode);
		}

		/// <summary>
		/// Returns null for any mode without an entry; a null m_zoomInfo turns off pinch zoom in
		/// UpdateCameraControl.
		/// </summary>
		public static CamZoom GetCamZoom(LevelBehaviour.Mode mode)
		{
			CamZoom info = null;
			m_map.TryGetValue(mode, out info);

			return info;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		m_focusLengthFilter = new FloatMeanFilter(6);
		m_initPosFilter1 = new Vec3MeanFilter(6);

		// Saved so that slow motion can scale the physics step and restore it later.
		m_fixedDeltaTime = Time.fixedDeltaTime;

        // Computed once, so later changes to rotationFactor or rotFactor do not change the
        // rotation speed, although rotationFactor still scales the drag angle in
        // ControlByVelocity.
        m_rotationAngleSpeed = rotationFactor / rotFactor;

		m_moveHistory = new List<float>();
	}

	/// <summary>
	/// Called once per frame by the Focus and WorldBoss follow loops. One finger starts a rotation;
	/// two fingers compare finger spread over two frames to zoom in or out.
	/// </summary>
	private void UpdateCameraControl()
	{
		if (Moving || m_isUserControling) return;

		int touchCount = Input.touchCount;
		switch(touchCount)
		{
		case 1:
			if (m_rotInfo != null)
			{
				Touch touch = Input.GetTouch(0);
				if (touch.phase == TouchPhase.Moved)
				{
					float deltaTime = touch.deltaTime;
					if (deltaTime > 0)
					{
						// Drag speed in pixels per second; ControlByVelocity turns it into an
						// angle.
						Vector2 velocity = touch.deltaPosition / deltaTime;
						if (!m_isUserControling)
						{
							StartCoroutine(ControlByVelocity(m_rotInfo, velocity));
						}
					}
				}
			}
			break;
		case 2:
			if (m_zoomInfo != null)
			{
				Touch touch = Input.GetTouch(0);
				Touch touch2 = Input.GetTouch(1);

				Vector2 deltaPos = touch.position - touch2.position;

				float length = deltaPos.sqrMagnitude;

				m_moveHistory.Add(length);

				if (m_moveHistory.Count > 1)
				{
					// If the spread grew between the two samples, the camera dollies forward to
					// m_zoomInfo.max; otherwise it returns to zero. Either call is dropped while
					// another dolly is running, because interrupt is false.
					if (m_moveHistory[0] < m_moveHistory[1])
                    {
                        DoTrans(m_zoomInfo.max, m_zoomInfo.step, m_zoomInfo.tweenType, false, null);
                    }
					else
                    {
                        DoTransBack(m_zoomInfo.step, m_zoomInfo.tweenType, false, null);
                    }

					m_moveHistory.Clear();
				}
			}
			break;
		}
	}

	private void LateUpdate()
	{
		// The rotation follows m_theta only during a drag, so a scripted rotation, such as the
		// world boss sequence, stays in place otherwise.
		if (m_isUserControling)
		{
			transform.rotation = Quaternion.LookRotation(-m_theta);
		}

		// Runs after the follow coroutines have updated m_initPos, so each frame uses that frame's
		// focus.
		transform.position = m_initPos + transform.forward * m_closeDeltaZ + m_closeOffset;
	}

	/// <summary>
	/// Turns one drag velocity into a single eased rotation of m_theta around the focus, clamped to
	/// the mode's angle limits. m_isUserControling blocks new drags until it ends.
	/// </summary>
	private IEnumerator ControlByVelocity(CamRotation info, Vector2 velocity)
	{
		float mag = velocity.magnitude;
        if (mag == 0) yield break;

		float dpi = Screen.dpi;
		// Screen.dpi is 0 when the device does not report it, so 100 is used in that case.
		if (dpi == 0) dpi = 100;

		m_isUserControling = true;

        // Example: dpi 100, speedupFactor 4 and a drag of 200 px/s give t = 0.5. With
        // rotationFactor 100 that is a 50 degree turn, which lasts 50/100 = 0.5 s when rotFactor
        // is 1.
        float t = Mathf.Clamp01(mag / (dpi * speedupFactor));
		velocity /= mag;

        float ang_x = Vector2.Dot(Vector2.up, velocity);
        float ang_y = Vector2.Dot(Vector2.right, velocity);

        Quaternion targetRot = Quaternion.identity;
		Vector3 axis;
        float ang;

        // A mostly horizontal drag orbits around world up; otherwise the camera tilts around the
        // horizontal axis perpendicular to m_theta. Dragging right or up gives a negative angle.
        if (Mathf.Abs(ang_y) > Mathf.Abs(ang_x))
		{
			axis = Vector3.up;

            ang = (ang_y > 0 ? -t : t) * rotationFactor;

            // A range of 360 degrees or more means the yaw is unlimited, so no clamping is done.
            if (info.maxXAngle - info.minXAngle < 360)
            {
                Vector3 temp = new Vector3(m_theta.x, 0, m_theta.z);

                // Vector3.Angle only returns 0 to 180 degrees, so the cross product sign maps the
                // yaw of the horizontal offset onto 0 to 360 degrees measured from +X.
                float xRot = Vector3.Angle(temp, Vector3.right);

                Vector3 cross = Vector3.Cross(temp, Vector3.right);
                if (cross.y > 0)
                    xRot = 360 - xRot;

                if (ang > 0)
                {
                    if (xRot + ang > info.maxXAngle)
                        ang = info.maxXAngle - xRot;
                }
                else
                {
                    if (xRot + ang < info.minXAngle)
                        ang = info.minXAngle - xRot;
                }
            }
		}
		else
		{
			axis = Vector3.Cross(Vector3.up, m_theta).normalized;

            ang = (ang_x > 0 ? -t : t) * rotationFactor;

            // Angle between world up and the offset, so 0 means straight overhead; the result is
            // kept between minYAngle and maxYAngle.
            float yRot = Vector3.Angle(Vector3.up, m_theta);
            if (ang > 0)
            {
                if (yRot + ang > info.maxYAngle)
                {
                    ang = info.maxYAngle - yRot;
                }
            }
            else
            {
                if (yRot + ang < info.minYAngle)
                    ang = info.minYAngle - yRot;
            }
		}

        // When Utils.IsZero reports the clamped angle as zero, the limit has been reached, so the
        // camera is released without starting a tween.
        if (Utils.IsZero(Mathf.Abs(ang), 1))
        {
            m_isUserControling = false;
            yield break;
        }

		targetRot = Quaternion.AngleAxis(ang, axis);

		float s = Mathf.Abs(ang) / m_rotationAngleSpeed;

		Vector3 from = m_theta;

        // The rotation is applied to the starting offset each step, not to the current one, so the
        // eased fraction maps directly onto the target angle.
        yield return StartCoroutine(Utils.TimeLerp01(s, false, (ss) => {
            float tt = MyTween.Tween(info.tweenType, 0, 1, ss);
            Quaternion temp = Quaternion.Slerp(Quaternion.identity, targetRot, tt);
            m_theta = temp * from;
        }, false));

        m_isUserControling = false;

        yield break;
	}

	/// <summary>
	/// Stops any previous follow loop first, so only one of them ever drives m_focus.
	/// </summary>
	private void StartCamera()
    {
        if (m_trackCoord != null)
        {
            StopCoroutine(m_trackCoord);
            m_trackCoord = null;
        }

        switch (m_mode)
        {
            case CamMode.Focus:
                m_trackCoord = ControlByFocus();
                break;
            case CamMode.WorldBoss:
                m_trackCoord = DoStartWorldBoss();
                break;
            case CamMode.Center:
                m_trackCoord = ControlByCenter();
                break;
        }

        StartCoroutine(m_trackCoord);
	}

    /// <summary>
    /// Plays the configured keyframes in order and then hands control to a follow loop that keeps
    /// the camera at m_focus + m_theta and accepts touch gestures.
    /// </summary>
    IEnumerator DoStartWorldBoss()
    {
        var seq = CamSeqOfWorldBoss.sequences;
        for (int i = 0; i < seq.Count - 1; i++)
        {
            // The lambda reads the loop variable i, but the loop waits for each lerp to finish
            // before i changes, so each move uses the right pair of rows.
            yield return StartCoroutine(Utils.NLerp01(seq[i].transSec, (t) =>
            {
                float s = MyTween.Tween(seq[i].tweenType, 0, 1, t);

                float fov;
                Quaternion rot;
                CamSeq.CamSeqLerpNoTween(
                    seq[i], 
                    seq[i + 1], 
                    s, 
                    out m_initPos, 
                    out rot, 
                    out fov);

                this.camera.transform.rotation = rot;
                this.camera.fieldOfView = fov;
            }));
        }

        // Places the focus WorldBossFocusLength in front of where the sequence ended, along its
        // view direction, so later rotations orbit that point.
        m_theta = camera.transform.rotation * Vector3.forward * -WorldBossFocusLength;
        m_focus = m_initPos - m_theta;

        while (true)
        {
            if (m_trans2 == null)
            {
                m_initPos = m_focus + m_theta;
            }

            UpdateCameraControl();
            yield return null;
        }
    }

    /// <summary>
    /// Follows the walk center reported by LevelBehaviour, after a 3 second hold, smoothing it
    /// through the shared 6-sample filter. Frames where no center is reported leave the focus
    /// unchanged.
    /// </summary>
    IEnumerator ControlByFocus()
    {
        m_initPosFilter1.Prewarm(m_focus, -1);

        yield return new WaitForSeconds(3f);

        while (true)
        {
            if (m_trans2 == null)
            {
                Vector2 pos;
                bool result = SingletonBehaviour<LevelBehaviour>.instance.GetWalkCenterXZTarget(out pos);

                if (result)
                {
                    m_focus = m_initPosFilter1.Filter(Utils.ToVec3(pos));

                    m_initPos = m_focus + m_theta;
                }
            }

            UpdateCameraControl();

            yield return null;
        }
    }

    /// <summary>
    /// Moves the focus only along Z. This loop never calls UpdateCameraControl, so Center mode
    /// ignores touch input.
    /// </summary>
    IEnumerator ControlByCenter()
    {
        float offsetZ;

        while (true)
        {
            if (m_trans2 == null)
            {
                bool result = SingletonBehaviour<LevelBehaviour>.instance.GetWalkCenterZTarget(out offsetZ);

                if (result)
                {
                    // Adds the same +2 that OnDataLoaded added to the initial focus, and accepts
                    // only depths past that starting depth, so the camera never tracks behind its
                    // starting view.
                    offsetZ += 2;

                    if (offsetZ > m_zDistanceMin)
                    {
                        m_focus.z = m_focusLengthFilter.Filter(offsetZ);
                        m_initPos = m_focus + m_theta;
                    }
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Shakes the camera for the given seconds. The offset has a random direction each frame and a
    /// size that falls linearly from amplitude * deltaTime to zero; m_winnerDelapse blocks a second
    /// shake meanwhile.
    /// </summary>
    IEnumerator WinnerShakeEffect(float amplitude, float seconds)
    {
        float it = 0;

        m_winnerDelapse = true;

        while (true)
        {
            float t = it / seconds;
            m_closeOffset = (1 - t) * amplitude * Time.deltaTime * UnityEngine.Random.onUnitSphere;

            yield return null;

            it += Time.deltaTime;

            if (it > seconds) break;
        }

        m_winnerDelapse = false;
        m_closeOffset = Vector3.zero;
    }

    /// <summary>
    /// Dollies m_closeDeltaZ toward to, timed with real time so slow motion does not stretch it. A
    /// target of 0, or a target that is not further out in its own direction (above the current
    /// value when positive, below it when negative), ends at once without calling onTransFinished;
    /// use TransBackLength to return to 0.
    /// </summary>
    IEnumerator TransByLength(float to, float speed, TweenType tweenType, System.Action onTransFinished)
    {
        if (to == 0)
        {
            m_trans = null;
            yield break;
        }

        float from = m_closeDeltaZ;
        float dis = to - from;

        if (to > 0)
        {
            if (dis <= 0)
            {
                m_trans = null;
                yield break;
            }
        }
        else if (dis >= 0)
        {
            m_trans = null;
            yield break;
        }

        // Example: from 0 to 4 at speed 4/sec gives exactly sec seconds, which is how StartCloseup
        // keeps the dolly in step with its focus pan.
        float seconds = Mathf.Abs(dis) / speed;
        float it = 0;
        var curTime = Time.realtimeSinceStartup;

        while (true)
        {
            float t = Mathf.Clamp01(MyTween.Tween(tweenType, 0, 1, it / seconds));

            m_closeDeltaZ = Mathf.Lerp(from, to, t);

            // The eased value is clamped, so the loop always ends on exactly to once real time
            // passes the duration.
            if (t == 1) break;

            yield return null;

            float now = Time.realtimeSinceStartup;
            it += now - curTime;
            curTime = now;
        }

        m_trans = null;

        onTransFinished?.Invoke();
    }

    IEnumerator TransBackLength(float speed, TweenType tweenType, System.Action onTransFinished)
    {
        float from = m_closeDeltaZ;
        if (from == 0)
        {
            m_trans = null;
            yield break;
        }

        // The duration is taken from the distance, so a negative m_closeDeltaZ (a move away) also
        // returns to 0.
        float seconds = Mathf.Abs(from) / speed;
        float it = 0;
        var curTime = Time.realtimeSinceStartup;

        while (true)
        {
            float t = Mathf.Clamp01(MyTween.Tween(tweenType, 0, 1, it / seconds));

            m_closeDeltaZ = Mathf.Lerp(from, 0, t);

            if (t == 1) break;

            yield return null;

            float now = Time.realtimeSinceStartup;
            it += now - curTime;
            curTime = now;
        }

        m_trans = null;
        onTransFinished?.Invoke();
    }

    /// <summary>
    /// If a dolly is running and interrupt is false, the request is dropped and onDone is never
    /// called; with interrupt the old dolly stops and the new one starts from the current distance.
    /// </summary>
    public void DoTrans(float to, float speed, TweenType tweenType, bool interrupt, System.Action onDone)
    {
        if (m_trans != null)
        {
            if (interrupt)
            {
                StopCoroutine(m_trans);
                m_trans = TransByLength(to, speed, tweenType, onDone);
                StartCoroutine(m_trans);
            }
        }
        else
        {
            m_trans = TransByLength(to, speed, tweenType, onDone);
            StartCoroutine(m_trans);
        }
    }

    public void DoTransBack(float speed, TweenType tweenType, bool interrupt, System.Action onDone)
    {
        if (m_trans != null)
        {
            if (interrupt)
            {
                StopCoroutine(m_trans);
                m_trans = TransBackLength(speed, tweenType, onDone);
                StartCoroutine(m_trans);
            }
        }
        else
        {
            m_trans = TransBackLength(speed, tweenType, onDone);
            StartCoroutine(m_trans);
        }
    }

    /// <summary>
    /// Pans the focus, and with it the camera, to targetPos over seconds of real time; a move under
    /// 0.1 is skipped. It clears m_trans2 at the end, which lets the follow loops move the focus
    /// again.
    /// </summary>
    IEnumerator TransByPos(Vector3 targetPos, float seconds, TweenType tweenType, System.Action onDone)
    {
        float length = (m_focus - targetPos).magnitude;
        if (length > 0.1f)
        {
            // Primes the shared filter at the current focus before the pan and again afterwards,
            // so the filtered focus starts from and settles at the pan's own positions.
            m_initPosFilter1.Prewarm(m_focus, 2);

            Vector3 from = m_focus;
            float it = 0;

            var curTime = Time.realtimeSinceStartup;

            while (true)
            {
                float t = it / seconds;

                if (t > 1)
                    break;

                t = MyTween.Tween(tweenType, 0, 1, t);
                m_focus = m_initPosFilter1.Filter(Vector3.Lerp(from, targetPos, t));
                m_initPos = m_focus + m_theta;

                yield return null;

                float now = Time.realtimeSinceStartup;
                it += now - curTime;
                curTime = now;
            }

            m_initPosFilter1.Prewarm(m_focus, 6);
        }

        m_trans2 = null;
        onDone?.Invoke();
    }

    /// <summary>
    /// Same pan as TransByPos, but the target is m_closeupTarget2, the focus recorded when the
    /// closeup began, so the camera returns to its view from before the closeup.
    /// </summary>
    IEnumerator TransByPos2(float seconds, TweenType tweenType, System.Action onDone)
    {
        float length = (m_focus - m_closeupTarget2).magnitude;
        if (length > 0.1f)
        {
            m_initPosFilter1.Prewarm(m_focus, 2);

            Vector3 from = m_focus;
            float it = 0;

            var curTime = Time.realtimeSinceStartup;

            while (true)
            {
                float t = it / seconds;

                if (t > 1)
                    break;

                t = MyTween.Tween(tweenType, 0, 1, t);
                m_focus = m_initPosFilter1.Filter(Vector3.Lerp(from, m_closeupTarget2, t));
                m_initPos = m_focus + m_theta;

                yield return null;

                float now = Time.realtimeSinceStartup;
                it += now - curTime;
                curTime = now;
            }

            m_initPosFilter1.Prewarm(m_focus, 6);
        }

        m_trans2 = null;
        onDone?.Invoke();
    }

    private void DoTransByPos2(float seconds, TweenType tweenType, bool interrupt, System.Action onDone)
    {
        // Utils.Infinity means no closeup return point exists, so there is nothing to return to.
        if (m_closeupTarget2 == Utils.Infinity)
            return;

        if (m_trans2 != null)
        {
            if (interrupt)
            {
                StopCoroutine(m_trans2);
                m_trans2 = TransByPos2(seconds, tweenType, onDone);
                StartCoroutine(m_trans2);
            }
        }
        else
        {
            m_trans2 = TransByPos2(seconds, tweenType, onDone);
            StartCoroutine(m_trans2);
        }
    }

    private void DoTransByPos(Vector3 targetPos, float seconds, TweenType tweenType, bool interrupt, System.Action onDone)
    {
        if (m_trans2 != null)
        {
            if (interrupt)
            {
                StopCoroutine(m_trans2);
                m_trans2 = TransByPos(targetPos, seconds, tweenType, onDone);
                StartCoroutine(m_trans2);
            }
        }
        else
        {
            m_trans2 = TransByPos(targetPos, seconds, tweenType, onDone);
            StartCoroutine(m_trans2);
        }
    }

    IEnumerator TransByView(float seconds, Vector3 targetFocus, Vector3 targetTheta, float targetFov, System.Action onDone)
    {
        Vec3MeanFilter thetaFilter = new Vec3MeanFilter(2);
        thetaFilter.Prewarm(m_theta, -1);
        m_initPosFilter1.Prewarm(m_focus, 2);

        Vector3 fromFocus = m_focus;
        Vector3 fromTheta = m_theta;
        float fromFov = camera.fieldOfView;

        yield return StartCoroutine(Utils.TimeLerp01(seconds, true, (t) =>
        {
            float s = MyTween.Tween(TweenType.EaseOutQuad, 0, 1, t);
            m_focus = m_initPosFilter1.Filter(Vector3.Lerp(fromFocus, targetFocus, s));
            m_theta = thetaFilter.Filter(Vector3.Slerp(fromTheta, targetTheta, s));
            camera.fieldOfView = Mathf.Lerp(fromFov, targetFov, s);
            transform.rotation = Quaternion.LookRotation(-m_theta);
        }, true));

        m_initPosFilter1.Prewarm(m_focus, 6);
        onDone?.Invoke();
    }

	/// <summary>
	/// Pans to the soldier over sec seconds and dollies 4 units closer in the same time. Both calls
	/// interrupt running moves. In world boss mode only the target is recorded and the camera does
	/// not move.
	/// </summary>
	public void StartCloseup(Soldier target, float sec)
    {
        if (target == null) return;

        m_closeupTarget = target;

        if (m_levelMode == LevelBehaviour.Mode.PVE_WORLDBOSS)
            return;

        // Records the return point only when none exists, so a chain of closeups still returns to
        // the view from before the first one.
        if (m_closeupTarget2 == Utils.Infinity) {
			m_closeupTarget2 = m_focus;
		}

        var targetV = Utils.ToVec3(target.pos);

        DoTransByPos(targetV, sec, TweenType.EaseOutCubic, true, null);

        SingletonBehaviour<BattleCamera>.instance.DoTrans(4, 4 / sec, TweenType.Linear, true, null);
    }

    /// <summary>
    /// Acts only for the current closeup target: it pans back to the recorded focus in 0.5 s and
    /// dollies back at speed 8, so a 4 unit closeup also takes 0.5 s. ResetCloseup then clears the
    /// return point.
    /// </summary>
    public void OnCloseUpTargetWillDestroy(Soldier target)
    {
        if (m_closeupTarget == target)
		{
			if (target != null)
			{
				if (m_levelMode == LevelBehaviour.Mode.PVE_WORLDBOSS)
					return;

                DoTransByPos2(0.5f, TweenType.EaseOutCubic, true, ResetCloseup);
				DoTransBack(8, TweenType.Linear, true, null);
			}
		}
	}

    /// <summary>
    /// Slow motion for seconds of real time. fixedDeltaTime is scaled by the same factor, so
    /// physics keeps the same number of steps per real second; for example, timeScale 0.2 turns a
    /// 0.02 step into 0.004. ondone gets the real-time progress and finally 1, and then normal time
    /// is restored.
    /// </summary>
    IEnumerator TransFocus(float timeScale, float seconds, Action<float> ondone)
    {
        m_timeSlow = true;

        float from2 = Time.realtimeSinceStartup;
        float to2 = from2;
        Time.timeScale = timeScale;
        Time.fixedDeltaTime = m_fixedDeltaTime * timeScale;

        while (to2 - from2 < seconds)
        {
            if (ondone != null)
                ondone((to2 - from2) / seconds);

            yield return null;
            to2 = Time.realtimeSinceStartup;
        }

        if (ondone != null)
            ondone(1);

        Time.timeScale = 1;
        Time.fixedDeltaTime = m_fixedDeltaTime;
        m_timeSlow = false;
    }

    public void DoTransFocus(float timeScale, float seconds, Action<float> ondone)
    {
        // Requests made while slow motion is active are ignored.
        if (!m_timeSlow)
            StartCoroutine(TransFocus(timeScale, seconds, ondone));
    }

    private void ResetInitParams()
    {
        // Stopping all coroutines also ends any slow motion, so time scale and flags are reset
        // here. m_trans2 is cleared as well.
        StopAllCoroutines();

        m_trackCoord = null;
        m_trans = null;
        m_trans2 = null;
        // Utils.Infinity marks that no closeup return point is recorded.
        m_closeupTarget2 = Utils.Infinity;
        m_winnerDelapse = false;
        m_timeSlow = false;
        m_isUserControling = false;
        m_closeDeltaZ = 0;
        m_closeOffset = Vector3.zero;

        Time.timeScale = 1;
        Time.fixedDeltaTime = m_fixedDeltaTime;

        m_focusLengthFilter.Clear();
        m_moveHistory.Clear();
        m_closeupTarget = null;
    }

    /// <summary>
    /// 初始化相机信息，如焦点
    /// </summary>
    /// <param name="levelMode"></param>
	public void OnDataLoaded(LevelBehaviour.Mode levelMode)
	{
		// Sets fixed camera settings, then chooses the mode from levelMode and places the camera.
		// Must run before On, because StartCamera reads m_mode and the follow loops read m_theta
		// and m_focus.
		camera.fieldOfView = 30;
		camera.nearClipPlane = 0.1f;
		camera.farClipPlane = 80f;
		camera.clearFlags = CameraClearFlags.Skybox;
		camera.renderingPath = RenderingPath.Forward;

		m_levelMode = levelMode;
		m_mode = GetCamMode(m_levelMode);

		switch(m_mode)
		{
		case CamMode.Focus:
			// Pitch 35 and yaw 315 from height 10. The ray to the ground plane y = 0 travels 10 /
			// sin 35, about 17.4 units, and m_theta becomes the vector from that ground point back
			// to the camera.
			transform.rotation = Quaternion.Euler(35, 315, 0);
			m_initPos = new Vector3(10, 10, -9.5f);

			transform.position = m_initPos;

			Plane plane = new Plane(Vector3.up, Vector3.zero);
			Ray ray = new Ray(m_initPos, transform.rotation * Vector3.forward);

			float enter;
			plane.Raycast(ray, out enter);

			m_theta = ray.direction * -enter;
			m_focus = m_initPos - m_theta;
			
			break;
		// Placement is left to DoStartWorldBoss, which plays the keyframes when the camera starts.
		case CamMode.WorldBoss:
			break;
		case CamMode.Center:
			transform.rotation = Quaternion.Euler(35, 315, 0);
			transform.position = new Vector3(10, 10, 0);

			plane = new Plane(Vector3.up, 0);

			// Rays through the bottom-left and top-right viewport corners measure how deep the
			// visible ground reaches in Z; half of that depth is stored in m_zDistanceMax.
			Ray ray2_1 = camera.ViewportPointToRay(new Vector3(0, 0, 0));
			Ray ray2_2 = camera.ViewportPointToRay(new Vector3(1, 1, 0));

			float enter2;

			if (!plane.Raycast(ray2_2, out enter2))
				Debug.LogError("camera is parallel to plane");

			m_zDistanceMax = ray2_2.GetPoint(enter2).z;

            if (!plane.Raycast(ray2_1, out enter2))
                Debug.LogError("camera is parallel to plane");

			Vector3 zMinPoint = ray2_1.GetPoint(enter2);
			m_zDistanceMax = (m_zDistanceMax - zMinPoint.z) / 2;

            // 相机偏移到左下角点
			m_initPos = transform.position;
			// Moving the camera by -zMinPoint.z shifts every ground hit point by the same amount,
			// so the bottom-left corner lands on z = 0.
			m_initPos.z -= zMinPoint.z;
			transform.position = m_initPos;

            ray = camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));

            if (!plane.Raycast(ray, out enter2))
                Debug.LogError("camera is parallel to plane");

			m_theta = ray.direction * -enter2;
			m_focus = ray.GetPoint(enter2);
            // Pushes the focus 2 units deeper. That depth becomes m_zDistanceMin, the smallest
            // depth ControlByCenter will track.
            m_focus.z += 2;
            m_zDistanceMin = m_focus.z;

            m_initPos = m_focus + m_theta;
            break;
        }

		// A mode with no configured row gets null, which turns off the matching touch gesture.
		m_rotInfo = CamRotationInfo.GetCamRotation(m_levelMode);
		m_zoomInfo = CamZoomInfo.GetCamZoom(m_levelMode);
    }

    public void WinnerShake(float amplitude, float seconds)
    {
        // A shake requested during another one is ignored, not queued.
        if (m_winnerDelapse) return;

        StartCoroutine(WinnerShakeEffect(amplitude, seconds));
    }

    public void Off()
    {
        ResetInitParams();

        camera.enabled = false;
        this.enabled = false;
    }

    public void On()
    {
        ResetInitParams();

        camera.enabled = true;
        this.enabled = true;

        StartCamera();
    }

    /// <summary>
    /// m_zDistanceMax is computed only in the Center branch of OnDataLoaded; in other modes it
    /// keeps its previous value.
    /// </summary>
    public float GetZTopBound()
    {
        return m_focus.z + m_zDistanceMax;
    }

    public float GetZBottomBound()
    {
        return m_focus.z - m_zDistanceMax;
    }

    public void StopTrans()
    {
        if (m_trans != null)
        {
            StopCoroutine(m_trans);
            m_trans = null;
        }
    }

    /// <summary>
    /// Used as the callback when the return pan finishes, so the next closeup records a fresh
    /// return point.
    /// </summary>
    private void ResetCloseup()
    {
        m_closeupTarget = null;
        m_closeupTarget2 = Utils.Infinity;
    }

    /// <summary>
    /// 视口点 viewport 的视线与地面 y = 0 的交点
    /// </summary>
    private Vector3 GroundPoint(Vector3 viewport)
    {
        Ray ray = camera.ViewportPointToRay(viewport);
        float enter;
        new Plane(Vector3.up, 0).Raycast(ray, out enter);
        return ray.GetPoint(enter);
    }

    // 画面左边中点、左上角落在地面上的点；halfWidth 是地面可见深度（Z）的一半
    public Vector3 halfLeft { get { return GroundPoint(new Vector3(0f, 0.5f, 0f)); } }
    /// <summary>
    /// Uses the top-left viewport corner. The raycast result is not checked, so a ray that misses
    /// the ground gives the point at distance 0, the ray origin.
    /// </summary>
    public Vector3 farLeft { get { return GroundPoint(new Vector3(0f, 1f, 0f)); } }
    public float halfWidth { get { return m_zDistanceMax; } }
    public Vector3 CurrentCameraPos { get { return transform.position; } }

    /// <summary>
    /// Thin wrappers that forward to the methods above without adding logic.
    /// </summary>
    public void PreLevelStart(LevelBehaviour.Mode levelMode) { OnDataLoaded(levelMode); }
    public void StartToWatch() { On(); }
    public void SetLevelCameraFollow() { StartCamera(); }
    public void SectionSlow(float timeScale, float seconds, Action<float> ondone) { DoTransFocus(timeScale, seconds, ondone); }
    /// <summary>
    /// Always interrupts a running dolly and passes no callback.
    /// </summary>
    public void MoveAway(float to, float speed, TweenType tweenType) { DoTrans(to, speed, tweenType, true, null); }
    /// <summary>
    /// Forwards to OnCloseUpTargetWillDestroy.
    /// </summary>
    public void A(Soldier target) { OnCloseUpTargetWillDestroy(target); }

    /// <summary>
    /// 受击震屏：seconds 秒，幅度 strength
    /// </summary>
    public void dzw(float seconds, float strength) { WinnerShake(strength, seconds); }

    /// <summary>
    /// Each of these forwards to Off, which stops every coroutine, restores normal time and
    /// disables both the camera and this component.
    /// </summary>
    public void Deactivate() { Off(); }
    public void D() { Off(); }
    /// <summary>
    /// Forwards to On, so OnDataLoaded must already have run.
    /// </summary>
    public void E() { On(); }
    public void DisableCamera() { Off(); }
    public void SwitchTo2DCamera() { Off(); }
    public void LookAtHero() { Off(); }
    public void RegainPosition() { Off(); }
    public void SetMenuSplitMode() { Off(); }
}
