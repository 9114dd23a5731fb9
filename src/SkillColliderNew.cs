/*
 * Runs a skill's hit collider as a trigger whose active window follows frame timings. StartTest
 * runs DoTest as a coroutine on the skill owner. Each frame, DoTest asks FrameTest where the
 * elapsed time falls: on first enable it sets the weapon layer and plays effects, and on disable
 * it deactivates the object. runningId is shared by DoTest and Halt, so Halt or a newer StartTest
 * ends any older loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillColliderNew : ISkillCollider
{
	public int[] startFrame;
	public int[] endFrame;

	// Use this for initialization
	void Awake()
	{
		collider.isTrigger = true;
		// A kinematic, gravity-free Rigidbody lets trigger events fire without physics moving the
		// object.
		Rigidbody body = LocalUtils.Utils.GetOrAddComponent<Rigidbody>(gameObject);
		body.isKinematic = true;
		body.useGravity = false;
		frameTest = new LocalUtils.FrameTest(startFrame, endFrame);
	}

	public bool isIndependent;

	public override bool IsIndependent { get { return isIndependent; } }
	private Soldier.Skill _skill;
	public override Soldier.Skill skill { get { return _skill; } set { _skill = value; } }

	LocalUtils.FrameTest frameTest;

	int runningId;

	IEnumerator DoTest ()
	{
		collider.enabled = true;
		frameTest.Clear ();
		float startTime = Time.time;
		float currentTime = 0.0f;
		// Each run takes a new id, and the loop stops once Halt or another StartTest raises
		// runningId.
		int startId = ++runningId;
		while (Soldier.ValueValid(skill.owner) && runningId == startId) {
			currentTime = Time.time - startTime;
			switch(frameTest.Test(currentTime, false))
			{
				case LocalUtils.FrameTest.Type.FirstEnable:
					skill.owner.RestartAtkTimeDelta (false);
					skill.RegisterAttackEffect ();
					gameObject.layer = LayerManager.GetWeaponLayer (_skill.owner.camp);
					LocalUtils.Utils.SetActive (gameObject, true);
					skill.PlayHitCameraShake();
					break;
				case LocalUtils.FrameTest.Type.FirstDisable:
					LocalUtils.Utils.SetActive (gameObject, false);
					break;
				case LocalUtils.FrameTest.Type.Ended:
					Halt ();
					yield break;
				case LocalUtils.FrameTest.Type.NotReached:
					break;
			}
			yield return null;
		}
		// Halt is called here only when the owner became invalid, not when a newer run took over.
		if (runningId == startId)
			Halt ();
	}

	public override void StartTest ()
	{
		skill.owner.StartCoroutine (DoTest ());
	}

	public override void Halt ()
	{
		++runningId;
		LocalUtils.Utils.SetActive (gameObject, false);
	}
}
