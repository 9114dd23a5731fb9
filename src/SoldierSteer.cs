/*
 * Computes per-frame steering for one Soldier from requests made before each Update. Request
 * methods set a bit in _steerFlag and store their input; Update turns each set bit into a force,
 * adds the forces in a fixed priority order under a magnitude budget of 40, and applies the sum to
 * the soldier's velocity, clamped to its Speed. It then calls MoveTo and clears every request, so
 * requests last one frame and must be reissued each frame. A filter over recent normalized
 * velocities gives the smoothed direction read through normalizedVelocity.
 */
using System.Linq;
using UnityEngine;
using LocalUtils;

public class SoldierSteer
{
    const float KEEP_GUARD_RANGE = 20f;
    const float KEEP_GUARD_OFFSET = 40f;
    /// <summary>
    /// Each bit selects one term in Update, which also decides the gain that term is scaled by;
    /// read the pairing there rather than from the names.
    /// </summary>
    const int FLAG_PATH_AVOID	= 1;
    const int FLAG_SOLDIER_AVOID = 1 << 1;
    const int FLAG_ENEMY_AVOID = 1 << 2;
    const int FLAG_OBSTACLE_AVOID = 1 << 3;
    const int FLAG_HEADER_AVOID = 1 << 4;
    const int FLAG_CHARACTER_AVOID	= 1 << 5;
    const int FLAG_UP = 1 << 6;
    const int FLAG_DOWN = 1 << 7;
    const int FLAG_SWING = 1 << 8;
    const int FLAG_KEEP_UP = 1 << 9;
    const int FLAG_SIMPLE = 1 << 10;
    const int FLAG_JUMP_SWING = 1 << 11;
    const int FLAG_DOUBLE_JUMP_SWING = 1 << 12;
    const int FLAG_GRAVITY_DOWN = 1 << 13;

    const float CHARACTER_AVOID_K = 20.0f;
    const float CHARACTER_HEADER_AVOID_K = 20.0f;
    const float SIMPLE_AVOID_K = 20.0f;
    const float SIMPLE_CHARACTER_AVOID_K = 20.0f;
    const float FIELD_OBSTACLE_AVOID_K = 20.0f;
    const float ENEMY_AVOID_K = 20.0f;
    const float SOLDIER_AVOID_K = 20.0f;
    const float UP_K = 2000.0f;
    const float GRAVITY_DOWN_K = 2000.0f;
    const float DOWN_K = 40.0f;
    const float SWING_K = 4.0f;

    const int VELOCITTY_FILTER_N = 5;
    const float DIR_TO_TARGET_K = 400;
    const float VELOCITY_L = 100.0f;
    const float TIMESCALE_TH = 0.1f;
    const float FRICTION_DECAY = 1.25f;
    const float UP_DIR_L = 2.0f;
    const float DOWN_DISTANCE_L = 0.5f;
    const float DOWN_VELOCITY_K = 0.5f;

    /// <summary>
    /// _steering holds the last frame's total force; _steerFlag collects request bits until Update
    /// clears them.
    /// </summary>
    Vector2 _steering;
    int _steerFlag;

    float _upX, _upY;
    bool _isCollideLeft;
    bool _isCollideRight;

    Soldier _owner;

    /// <summary>
    /// Raw direction of the velocity after the last Update, and the filtered value of it.
    /// </summary>
    Vector2 _normalizedVelocity;
    Vector2 _filterNormalizedVelocity;
    LocalUtils.AdditionalMath.Vec2MeanFilter _velocityFilter;

    Soldier _enemySoldier;
    Soldier _friendSoldier;

    float _swingTime;
    float _swingInput;

    Vector2 _pathAvoidDir;
    Vector2 _headerAvoidPos;

    /// <summary>
    /// Sum of every KeepFriction vector given this frame; reset to zero at the end of Update.
    /// </summary>
    Vector2 _keepUpVec;


	public SoldierSteer(Soldier owner)
	{
        _owner = owner;
        _velocityFilter = new LocalUtils.AdditionalMath.Vec2MeanFilter(VELOCITTY_FILTER_N);
	}

	Vector2 _calCharacterAvoidVec(Vector2 characterPos)
	{
		// Seek: the desired velocity points at the position at full Speed, and the force is its
		// difference from the current velocity.
		Vector2 dir = (characterPos - _owner.pos).normalized * _owner.Speed;
		return dir - _owner.velocity;
	}

	Vector2 _calCharacterHeaderAvoidVec(Vector2 characterPos)
	{
		// Flee: the same as the seek above, with the desired velocity pointing away from the
		// position.
		Vector2 dir = (_owner.pos - characterPos).normalized * _owner.Speed;
		return dir - _owner.velocity;
	}

	Vector2 _calAvoidVec(Soldier other)
	{
		// Predicts where the other soldier will be after the time the owner needs to cover the
		// current distance at full Speed, then seeks that point; e.g. distance 6 at Speed 3 gives
		// t = 2, aiming at other.pos + 2 * other.velocity.
		float t = (other.pos - _owner.pos).magnitude / _owner.Speed;
        return _calCharacterAvoidVec(other.pos + other.velocity * t);
	}

	Vector2 _calOtherHeaderAvoidVec(Soldier other)
	{
		float t = (other.pos - _owner.pos).magnitude / _owner.Speed;
        return _calCharacterHeaderAvoidVec(other.pos + other.velocity * t);
	}

	Vector2 _calSimpleAvoidVec(Vector2 pos)
	{
		Vector2 dis = pos - _owner.pos;
		float length = dis.magnitude;
		if (Utils.IsZero(length, 0.001f)) {
            return Vector2.zero;
		}
		if (length > 2.0f) {
			return _calCharacterAvoidVec(pos);
		}
		// Within 2 units the desired speed scales with distance, e.g. 1 unit away gives Speed / 2;
		// at 2 units it equals the full Speed of the seek branch, so the switch between branches
		// is continuous.
		Vector2 vec = dis * _owner.Speed / 2.0f;
		return vec - _owner.velocity;
	}

	void _onCollideTest(float l, float r, Vector2 pos, ref Vector2 v)
	{
		// Pushes back horizontally by the overshoot: with l = 0 and pos.x = -0.3 it adds (0.3, 0).
		// Each call overwrites both collide flags.
		if (pos.x < l) {
			_isCollideLeft = true;
			_isCollideRight = false;
			v += (l - pos.x) * Vector2.right;
		}
		else if (pos.x > r) {
			_isCollideLeft = false;
			_isCollideRight = true;
			v += (r - pos.x) * Vector2.right;
		}
		else {
			_isCollideLeft = false;
			_isCollideRight = false;
		}
	}

	Vector2 _calFieldColliderAvoidVec(float l, float r)
	{
		//front
		Vector2 frontPos = _owner.pos + _normalizedVelocity * 0.5f;
		// Three probes are tested: one 0.5 ahead along the last direction and two 0.25 out,
		// rotated by -45 and 45 degrees. Their pushes add up, while the collide flags keep only
		// the last probe's result.
		Vector2 v = Vector2.zero;
		_onCollideTest(l, r, frontPos, ref v);

		//left
		Vector2 leftPos = _owner.pos + LocalUtils.AdditionalMath.MathUtil.Rotate(_normalizedVelocity, -45.0f) * 0.5f / 2.0f;
		_onCollideTest(l, r, leftPos, ref v);

		//right
		Vector2 rightPos = _owner.pos + LocalUtils.AdditionalMath.MathUtil.Rotate(_normalizedVelocity, 45.0f) * 0.5f / 2.0f;
		_onCollideTest(l, r, rightPos, ref v);
		return v;
	}

	Vector2 _calCharacterAvoidVec()
	{
		Vector2 v = Vector2.zero;
        SingletonBehaviour<LevelBehaviour>.instance.ForeachSoldiers(_owner.camp, true, false, ((other) => {
            if (other != _owner)
            {
				// Each other soldier adds its offset divided by the squared distance, i.e.
				// direction over distance; one 2 units straight below adds (0, 0.5), and one 1
				// unit below adds (0, 1).
				Vector2 p = _owner.pos - other.pos;
				if (p.sqrMagnitude == 0.0f)
				{
					return;
				}
				p /= p.sqrMagnitude;
				// Downward components are dropped, so this term never pushes the owner down.
				if (p.y < 0.0f)
				{
					p.y = 0.0f;
				}
				v += p;
            }
		}));
		return v;
	}

	Vector2 _calUpVec()
	{
		// Keeps only the vertical part of the velocity as the target, so the result is
		// (-velocity.x, 0), which cancels sideways motion.
		Vector2 upVec = Vector2.up * Vector2.Dot(_owner.velocity, Vector2.up);
		return upVec - _owner.velocity;
	}

	Vector2 _calDownVec()
	{
        return SingletonBehaviour<LevelBehaviour>.instance.GetDownDir(_owner.camp);
	}

	Vector2 _calDownVec(Vector2 charPos)
	{
		return charPos * _owner.Speed;
	}

	Vector2 _calKeepUpVec(float height)
	{
        Vector2 pos = _owner.pos;
        // Within 0.5 of the target x nothing is returned; otherwise it seeks, at full Speed, the
        // point at that x and the owner's next-frame y, without subtracting the current velocity.
        if (Mathf.Abs(pos.x - height) < DOWN_DISTANCE_L) return Vector2.zero;

        Vector2 tempPos = new Vector2(height, _owner.pos.y + _owner.velocity.y * Time.deltaTime);
        Vector2 dir = (tempPos - _owner.pos).normalized * _owner.Speed;
        return dir;
	}
	
	Vector2 _calDownInputVec(float down1, float down2)
	{
		// downDir is up for camp A and down for the other camps; dot measures how far the point
		// (0, down1) lies beyond the owner along it.
		Vector2 downDir = _owner.camp != Soldier.CampType.A ? - Vector2.up : Vector2.up;
		//越底部，input越小
		float dot = Vector2.Dot(new Vector2(0, down1) - _owner.pos, downDir);

		if (dot > down2)
		{
			return Vector2.zero;
		}
		
        // The push grows with the shortfall below down2 and is zero while the soldier is not
        // moving upward.
        Vector2 steer = -downDir * (down2 - dot) * _owner.Speed * Mathf.Max(0, _owner.velocity.y);
		return steer;
	}

	void _changeGravityVelocity(float down1)
	{
		//将input方向的速度给改掉
        Vector2 downDir = _owner.camp != Soldier.CampType.A ? -Vector2.up : Vector2.up;
        float dot = Vector2.Dot(new Vector2(0, down1) - _owner.pos, downDir);
		if (dot > TIMESCALE_TH)
		{
            // Each qualifying call scales vertical speed by 1.25, e.g. 2 becomes 2.5; Update calls
            // this after its Speed clamp.
            _owner.velocity = new Vector2(_owner.velocity.x, _owner.velocity.y * FRICTION_DECAY);
		}
	}

	//尽量不超过最大速度
	bool _accumulateSteering(Vector2 steer, ref Vector2 steering, ref float maxm)
	{
		// The budget counts summed magnitudes, not the magnitude of the sum: terms of 30 and 15
		// give 45 >= 40, so the steering becomes (s1 + s2) scaled to length 40, and false stops
		// all later terms.
		float m = steer.magnitude;
		if (maxm + m >= 40.0f)
		{
            maxm = 40.0f;
            steering = (steering + steer).normalized * maxm;
			return false;
		}
		else
		{
			maxm += m;
            steering += steer;
			return true;
		}
	}

    public void Update()
    {
        _steering = Vector2.zero;

        float maxm = 0.0f;
        bool accumulating = true;
        Vector2 temp;

        // Terms are tried in priority order; once one returns false, every later term is skipped
        // for this frame.
        if ((_steerFlag & FLAG_CHARACTER_AVOID) > 0)
        {
			temp = _calFieldColliderAvoidVec(this._upX, this._upY) * GRAVITY_DOWN_K;
			accumulating = _accumulateSteering(temp, ref _steering, ref maxm);
        }

        if (accumulating && (_steerFlag & FLAG_KEEP_UP) > 0)
        {
            temp = _calKeepUpVec(_swingTime) * SWING_K;
            accumulating = _accumulateSteering(temp, ref _steering, ref maxm);
        }

        if (accumulating && (_steerFlag & FLAG_UP) > 0)
        {
            temp = _calUpVec() * UP_K;
            accumulating = _accumulateSteering(temp, ref _steering, ref maxm);
        }

        if (accumulating && (_steerFlag & FLAG_DOWN) > 0)
        {
            temp = _calCharacterAvoidVec() * DOWN_K;
            accumulating = _accumulateSteering(temp, ref _steering, ref maxm);
        }

        if (accumulating && (_steerFlag & FLAG_SOLDIER_AVOID) > 0)
        {
            temp = _calCharacterHeaderAvoidVec(_headerAvoidPos) * CHARACTER_HEADER_AVOID_K;
            accumulating = _accumulateSteering(temp, ref _steering, ref maxm);
        }

        if (accumulating && (_steerFlag & FLAG_OBSTACLE_AVOID) > 0)
        {
            temp = _calOtherHeaderAvoidVec(_friendSoldier) * CHARACTER_HEADER_AVOID_K;
            accumulating = _accumulateSteering(temp, ref _steering, ref maxm);
        }

        // Both branches read _pathAvoidDir; when both bits are set, only the simple avoidance
        // runs.
        if (accumulating && (_steerFlag & FLAG_HEADER_AVOID) > 0)
        {
            temp = _calSimpleAvoidVec(_pathAvoidDir) * SIMPLE_AVOID_K;
            accumulating = _accumulateSteering(temp, ref _steering, ref maxm);
        }
        else if (accumulating && (_steerFlag & FLAG_PATH_AVOID) > 0)
        {
            temp = _calCharacterAvoidVec(_pathAvoidDir) * SIMPLE_CHARACTER_AVOID_K;
            accumulating = _accumulateSteering(temp, ref _steering, ref maxm);
        }

        if (accumulating && (_steerFlag & FLAG_ENEMY_AVOID) > 0)
        {
            temp = _calAvoidVec(_enemySoldier) * CHARACTER_AVOID_K;
            accumulating = _accumulateSteering(temp, ref _steering, ref maxm);
        }

        if (accumulating && (_steerFlag & FLAG_JUMP_SWING) > 0)
        {
            temp = _calDownVec(_keepUpVec) * VELOCITY_L;
            accumulating = _accumulateSteering(temp, ref _steering, ref maxm);
        }

        if (accumulating && (_steerFlag & FLAG_SWING) > 0)
        {
            temp = _calDownVec() * SOLDIER_AVOID_K;
            accumulating = _accumulateSteering(temp, ref _steering, ref maxm);
        }

        if (accumulating && (_steerFlag & FLAG_GRAVITY_DOWN) > 0)
        {
            temp = -_calDownVec() * ENEMY_AVOID_K;
            _accumulateSteering(temp, ref _steering, ref maxm);
        }

        // Steering acts as force per second, so it is scaled by the frame time before the velocity
        // is clamped to Speed.
        _owner.velocity = Vector2.ClampMagnitude(_owner.velocity + _steering * Time.deltaTime, _owner.Speed);
        if ((_steerFlag & FLAG_DOUBLE_JUMP_SWING) > 0)
        {
            _changeGravityVelocity(_swingInput);
        }
        _owner.MoveTo();

		_steerFlag = 0;
		_normalizedVelocity = _owner.velocity.normalized;
		_filterNormalizedVelocity = _velocityFilter.Filter(_normalizedVelocity);
		_keepUpVec = Vector2.zero;
    }

    public void AvoidWallAndGrids(float upX, float upY)
	{
        _steerFlag |= FLAG_CHARACTER_AVOID;
        _upX = upX; _upY = upY;
	}

	public void AvoidPath(Vector2 dir)
	{
        _steerFlag |= FLAG_PATH_AVOID;
        _pathAvoidDir = dir;
	}

	public void AvoidPathSimple(Vector2 dir)
	{
        _steerFlag |= FLAG_HEADER_AVOID;
        _pathAvoidDir = dir;
	}

	public void AvoidHeaderPos(Vector2 pos)
	{
        _steerFlag |= FLAG_SOLDIER_AVOID;
        _headerAvoidPos = pos;
	}

	public void AvoidSimpleCharacter(Soldier enemy)
	{
        _steerFlag |= FLAG_ENEMY_AVOID;
        _enemySoldier = enemy;
	}

	public void AvoidHeaderCharacter(Soldier friend)
	{
        _steerFlag |= FLAG_OBSTACLE_AVOID;
        _friendSoldier = friend;
	}

	public void KeepUp()
	{
        _steerFlag |= FLAG_UP;
	}

	public void AvoidCharacter()
	{
        _steerFlag |= FLAG_DOWN;
	}

    public void Pull()
    {
        _steerFlag |= FLAG_SWING;
    }

	public void KeepGravityDown()
	{
        _steerFlag |= FLAG_GRAVITY_DOWN;
	}
	
    public void KeepFriction(Vector2 friction)
    {
        _steerFlag |= FLAG_JUMP_SWING;
        // Adds rather than replaces, so several calls in one frame combine into one vector.
        _keepUpVec += friction;
    }

    public void KeepJumpSwing(float t)
    {
        _steerFlag |= FLAG_KEEP_UP;
        _swingTime = t;
    }

    public void KeepDoubleJumpSwing(float down)
    {
        _steerFlag |= FLAG_DOUBLE_JUMP_SWING;
        _swingInput = down;
    }

    /// <summary>
    /// The getter re-normalizes because a mean of unit vectors can be shorter than 1. The setter
    /// clears the filter so old directions stop weighing in.
    /// </summary>
    // 短名
    public Vector2 F { get { return normalizedVelocity; } }
    /// <summary>
    /// Like F, forward and m_Dir return normalizedVelocity; A returns isCollideLeft, and the
    /// members below it only forward to the named request methods.
    /// </summary>
    public Vector2 forward { get { return normalizedVelocity; } }
    public Vector2 m_Dir { get { return normalizedVelocity; } }
    public bool A { get { return isCollideLeft; } }
    public void ecc(float upX, float upY) { AvoidWallAndGrids(upX, upY); }
    public void ecg(Vector2 friction) { KeepFriction(friction); }
    public void ebx(Vector2 pos) { AvoidPathSimple(pos); }
    public void ecf() { Pull(); }
    public void B(float t) { KeepJumpSwing(t); }
    public void C(float down) { KeepDoubleJumpSwing(down); }
    public void MoveToOppPos() { KeepGravityDown(); }

    /// <summary>
    /// For example, the mean of (1, 0) and (0, 1) is (0.5, 0.5), with length 0.71, which the getter
    /// scales back to length 1.
    /// </summary>
    public Vector2 normalizedVelocity { get { return _filterNormalizedVelocity.normalized; } set { _filterNormalizedVelocity = _normalizedVelocity = value; _velocityFilter.Clear(); } }
    public Vector2 steering { get { return _steering; } }
    public bool isCollideLeft { get { return _isCollideLeft; } }
    public bool isCollideRight { get { return _isCollideRight; } }
    public int steerFlag { get { return _steerFlag; } }
}
