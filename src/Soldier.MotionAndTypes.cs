/*
 * Runs a soldier's death sequence and the scripted motions it uses, and declares the soldier's
 * enum types. DieSelf picks a death type from its arguments and may start a knockback slide
 * through GotoMoveSpeed or an arc through FlyAway. It then plays the matching animation and polls
 * a flag that the animation callback clears. GotoMoveSpeed and PushByForce keep isInMeleeFrame set
 * while they move the unit. Many enum members alias one value, so different names can compare
 * equal.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;
using LocalUtils.Animations;

public sealed partial class Soldier : AnimationBehaviour
{
	/// <summary>
	/// args layout: [0] is the die type as an int. For B and C, [1] is the direction, [2] the knock
	/// distance and [3] the knock time. For D and E, [1] is the direction, [2] the fly distance,
	/// [3] the fly height and [4] the rise rate. Short or mistyped args throw.
	/// </summary>
	private IEnumerator DieSelf (params object[] args)
	{
		C ();
		speakM.Stop ();
		MsgCenterT<int>.instance.Broadcast (112, this);
		DieType dieType = DieType.A;
		Vector2 direction = Vector2.zero;
		float knockDistance = 3f;
		float knockTime = 0.3f;
		float flyDistance = 5f;
		float flyHeight = 3f;
		float riseRate = 0.5f;
		// In prologue mode the named unit always dies with type A, whatever args holds.
		if (SingletonBehaviour<LevelBehaviour>.instance.CurrentMode == LevelBehaviour.Mode.PVE_PROLOGUE && name == "wujiang_zhangjiao")
		{
			dieType = DieType.A;
		}
		else if (args.Length > 0) {
			dieType = (DieType)(int)args [0];
			switch (dieType) {
			case Soldier.DieType.B:
			case Soldier.DieType.C:
				direction = (Vector2)args [1];
				knockDistance = (float)args [2];
				knockTime = (float)args [3];
				break;
			case Soldier.DieType.D:
			case Soldier.DieType.E:
				direction = (Vector2)args [1];
				flyDistance = (float)args [2];
				flyHeight = (float)args [3];
				riseRate = (float)args [4];
				break;
			}
		} else {
			dieType = DieType.A;
		}
		// Cleared only by the death animation's completion callback; each wait loop below polls it
		// once per frame.
		bool isSki = true;
		switch (dieType) {
		case Soldier.DieType.A:
			base.A (8, null, null, delegate
			        {
				isSki = false;
			},true,1f);
			PlaySoundSingle (8);
			break;
		case Soldier.DieType.B:
		case Soldier.DieType.C:
		{
			Coroutine knockCo = StartCoroutine (GotoMoveSpeed (direction, knockDistance, knockTime, false));
			base.A (8, null, null, delegate
			        {
				isSki = false;
			},true,1f);
			PlaySoundSingle (8);
			break;
		}
		case Soldier.DieType.D:
		case Soldier.DieType.E:
		{
			AnimationBehaviour.AniInfo info = GetAnimationInfo (15);
			float length = info.vj.length;
			// The fly distance is split evenly between rise and fall, and animation 15's length is
			// split by riseRate. For example, length 1 and riseRate 0.5 give 0.5 s rising and 0.5
			// s falling.
			Coroutine flyCo = StartCoroutine (FlyAway (direction, flyHeight, flyDistance * 0.5f, flyDistance * 0.5f, length * riseRate, length * (1f - riseRate), MyTween.TweenType.EaseOutQuad, MyTween.TweenType.EaseInQuad, MyTween.TweenType.Linear, MyTween.TweenType.Linear));
		    base.A (15, null, null, delegate
			        {
				isSki = false;
			},false,1f);
			PlaySoundSingle (15);
			break;
		}
		}
		bool flag = false;
		if (SingletonBehaviour<LevelBehaviour>.instance.CurrentMode == LevelBehaviour.Mode.PVE_PROLOGUE)
		{
			// Camp-0 units in the prologue only wait for the animation; they neither sink nor
			// broadcast 113.
			if (myCamp == 0)
			{
				flag = true;
				while (isSki)
				{
					yield return null;
				}
			}
			else if (name == "wujiang_zhangjiao")
			{
				flag = true;
				// ClearData is called on every camp-B soldier before waiting. Afterwards 113 is
				// broadcast, but the body does not sink.
				List<Soldier> dc = SingletonBehaviour<LevelBehaviour>.instance.B (Soldier.CampType.B);
				dc.ForEach (delegate (Soldier soldier)
				            {
					soldier.ClearData ();
				});
				while (isSki)
				{
					yield return null;
				}
				MsgCenterT<int>.instance.Broadcast (113, this);
			}
		}
		
		if (!flag)
		{
			while (isSki)
			{
				yield return null;
			}
			transform.GetComponent<PlaneShadow> ().Hide ();
			// Sinks the body 0.1 units per frame for 8 frames, 0.8 units in total.
			for (int i = 0; i < 8; i++)
			{
				transform.Translate (0f, -0.1f, 0f);
				yield return null;
			}
			animation.Stop ();
			MsgCenterT<int>.instance.Broadcast (113, this);
		}
	}

	private IEnumerator FlyAway (Vector2 direction, float height, float riseDistance, float fallDistance, float riseTime, float fallTime, MyTween.TweenType riseHeightTween, MyTween.TweenType fallHeightTween, MyTween.TweenType riseDistanceTween, MyTween.TweenType fallDistanceTween)
	{
		float delTime = 0f;
		Vector2 startPos = myPosition;
		// The extra 0.1 s adds frames after the fall in which proTime clamps to 1, so the unit
		// ends exactly at height 0. If fallTime is 0, it stays at the last rise pose.
		float totalTime = riseTime + fallTime + 0.1f;
		float proTime = 0f;
		float posY = 0f;
		while (delTime < totalTime)
		{
			if (delTime < riseTime)
			{
				proTime = Mathf.Clamp01 (delTime / riseTime);
				float distance = MyTween.Tween (riseDistanceTween, 0f, riseDistance, proTime);
				myPosition = startPos + direction * distance;
				posY = MyTween.Tween (riseHeightTween, 0f, height, proTime);
			}
			else if (fallTime > 0f)
			{
				proTime = Mathf.Clamp01 ((delTime - riseTime) / fallTime);
				float distance = MyTween.Tween (fallDistanceTween, riseDistance, riseDistance + fallDistance, proTime);
				myPosition = startPos + direction * distance;
				posY = MyTween.Tween (fallHeightTween, height, 0f, proTime);
			}
			// The 2D myPosition maps to world X and Z, and the tweened height goes into Y.
			transform.position = new Vector3 (myPosition.x, posY, myPosition.y);
			yield return null;
			delTime += Time.deltaTime;
		}
	}

	private IEnumerator GotoMoveSpeed (Vector2 direction, float distance, float duration, bool useController)
	{
		Vector2 apA = myPosition;
		// isInMeleeFrame stays set for the whole slide and is cleared only if the coroutine runs to its end.
		isInMeleeFrame = true;
		float delTime = 0f;
		while (delTime < duration)
		{
			float proTime = Mathf.Clamp01 (delTime / duration);
			// Eases out over duration. Each target is passed by reference to LevelBehaviour.B
			// before it is applied, either as a delta through character.Move or as a direct
			// position at Y 0.
			float value = MyTween.Tween (MyTween.TweenType.EaseOutCubic, 0f, distance, proTime);
			Vector2 vA = apA + direction * value;
			
		    SingletonBehaviour<LevelBehaviour>.instance.B(ref vA);
			if (useController)
			{
				Vector2 vCBP = vA - myPosition;
				character.Move (new Vector3 (vCBP.x, 0f, vCBP.y));
			}
			else
			{
				transform.position = new Vector3 (vA.x, 0f, vA.y);
			}
			CalcStepUnitForward ();
			yield return null;
			delTime += Time.deltaTime;
		}
		isInMeleeFrame = false;
	}

	/// <summary>
	/// Applies a direction*force impulse to a non-kinematic rigidbody. The condition is checked
	/// before each frame, so a first false check ends the loop without yielding. It then cancels
	/// with the opposite impulse, snaps back to startPos and replays the measured displacement
	/// through character.Move.
	/// </summary>
	private IEnumerator PushByForce (Vector3 direction, float force, float duration, Func<bool> condition)
	{
		direction *= force;
		Vector3 startPos = transform.position;
		rigidbody.isKinematic = false;
		rigidbody.AddForce (direction, ForceMode.Impulse);
		rigidbody.freezeRotation = true;
		isInMeleeFrame = true;
		float startTime = Time.time;
		do
		{
			if (condition != null && !condition ())
			{
				break;
			}
			yield return null;
		}
		while (Time.time - startTime <= duration);
		Vector3 moved = transform.position - startPos;
		rigidbody.AddForce (-direction, ForceMode.Impulse);
		rigidbody.isKinematic = true;
		transform.position = startPos;
		character.Move (moved);
		CalcStepUnitForward ();
		isInMeleeFrame = false;
	}

	private IEnumerator WaitToAttack (bool state)
	{
		// Ends at once, leaving the attack timer untouched, when ValueValid rejects this soldier.
		if (!ValueValid (this))
		{
			yield break;
		}
		// Waits until isOutMeleeFrame is clear and the attack state has left A.
		while (isOutMeleeFrame || attackState == AttackState.A)
		{
			yield return null;
		}
		BeginTint ();
		// Animation 11 is awaited only when base.C(11) is true; the attack timer restarts either
		// way.
		if (base.C (11))
		{
			bool animDone = false;
			Coroutine co = StartCoroutine (base.A (11, true, null, null, delegate
			                                       {
				animDone = true;
			},true,1f));
			while (!animDone)
			{
				yield return null;
			}
		}
		RestartAtkTimeDelta (state);
	}

	/// <summary>
	/// None aliases C, so AttackState.None equals AttackState.C.
	/// </summary>
	private enum AttackState
	{
		A,
		B,
		C,
		None = C
	}
	public enum CampType
	{
		A,
		B,
		Player = A, my = A, camp0 = A, Red = A, RedCamp = A,
		Enemy = B, ENEMY = B
	}
	public enum DamType
	{
		A,
		B,
		C,
		Phi = A, Phy = A, Mag = B, Real = C
	}
	private enum DieType
	{
		A,
		B,
		C,
		D,
		E
	}
	public enum FightMode
	{
		A,
		B,
		C,
		Passive = A, Warnning = A, ActiveAndMove = B, Moving = B, Active = C
	}
	private enum FlyTargetType
	{
		A,
		B,
		C
	}
	private enum HitBySkillState
	{
		A,
		B,
		C,
		D,
		E,
		None = A, Push = C, Air = D, Bounce = D, Floating = E
	}
	public enum HitDamType
	{
		A,
		B,
		C,
		Dodge = A, Miss = A, Normal = B, Hit = B, Buff = B, Crit = C
	}
	private enum HitReactionType
	{
		A,
		B,
		C,
		D,
		E,
		STAND = A, HURT = B, Bee_3 = B, GROUND_BURST_HURT = C, Stun = C, SKY = D, Key_3 = D, GROUND = E, Burn = E
	}
	public enum MoveType
	{
		A,
		B,
		C,
		Forward = A, Target = B, Running = B, Back = C
	}
	private enum ShaderType
	{
		A,
		B,
		C,
		D,
		Normal = A, Default = A, TintedColor = B, Highlight = B, Alpha = C, Invisible = C, Dissolve = C, Silhouette = D
	}
}
