/*
 * Soldier behaviour states run as per-frame coroutines for idle, detour, move and attack, plus a
 * projectile flight routine and a nested DubManager that plays delayed voice clips. Each step
 * routine first drains queued step requests through this.A(handle, out next, out args). It either
 * hands control to another step with this.B(step, args), or runs a default-type step to completion
 * as a nested ClonedCoroutine, and then acts only while the soldier is not kinematic. The routines
 * share the speed, stepElapData, nIsArrive, prevRoadL, attackState and astepCount fields, so
 * whichever routine exits last leaves their values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LocalCommons;
using LocalUtils;
using DataTable;

public sealed partial class Soldier : AnimationBehaviour
{
	#region DubManager
	private sealed partial class DubManager
	{
		/// <summary>
		/// Reads row A of the "dub_res" table as eight (clip name, delay) pairs at indices 0/1
		/// through 14/15, so a non-null row must hold at least 16 entries. An empty name leaves
		/// that clip null and its delay 0, and a null row leaves every clip null, so every play
		/// method below does nothing. The audio source is stored either way.
		/// </summary>
		public DubManager(string A, AudioSource B)
		{
			IResTable rt = ResTableContainer.ecj("dub_res");
			string[] rows = rt.GetRowAll(A);
			if (rows != null)
			{
				if (!string.IsNullOrEmpty(rows[0]))
				{
					clip1 = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[0]);
					// Delay is parsed with TryParse and given 0 as its default value.
					clip1Value = LocalUtils.Utils.TryParse(rows[1], 0f);
				}
				if (!string.IsNullOrEmpty(rows[2]))
				{
					clip2 = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[2]);
					clip2Value = LocalUtils.Utils.TryParse(rows[3], 0f);
				}
				if (!string.IsNullOrEmpty(rows[4]))
				{
					clip3 = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[4]);
					clip3Value = LocalUtils.Utils.TryParse(rows[5], 0f);
				}
				if (!string.IsNullOrEmpty(rows[6]))
				{
					clip4 = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[6]);
					clip4Value = LocalUtils.Utils.TryParse(rows[7], 0f);
				}
				if (!string.IsNullOrEmpty(rows[8]))
				{
					clip5 = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[8]);
					clip5Value = LocalUtils.Utils.TryParse(rows[9], 0f);
				}
				if (!string.IsNullOrEmpty(rows[10]))
				{
					clip6 = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[10]);
					clip6Value = LocalUtils.Utils.TryParse(rows[11], 0f);
				}
				if (!string.IsNullOrEmpty(rows[12]))
				{
					clip7 = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[12]);
					clip7Value = LocalUtils.Utils.TryParse(rows[13], 0f);
				}
				if (!string.IsNullOrEmpty(rows[14]))
				{
					clip8 = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[14]);
					clip8Value = LocalUtils.Utils.TryParse(rows[15], 0f);
				}
			}
			audioSource = B;
		}

		/// <summary>
		/// Stops whatever clip the shared source is playing, including one still waiting on its
		/// delay.
		/// </summary>
		public void A()
		{
			audioSource.Stop();
		}

		/// <summary>
		/// B, C, D and E each put one fixed clip (1, 2, 7, 8) on the shared source, replacing the
		/// current one, and start it after its stored delay in seconds.
		/// </summary>
		public void B()
		{
			if (clip1 != null)
			{
				audioSource.clip = clip1;
				audioSource.PlayDelayed(clip1Value);
			}
		}

		public void C()
		{
			if (clip2 != null)
			{
				audioSource.clip = clip2;
				audioSource.PlayDelayed(clip2Value);
			}
		}

		/// <summary>
		/// Maps A = 0, 1, 2 and 16 to clips 3, 4, 5 and 6. Any other value, or a null clip, leaves
		/// the source untouched.
		/// </summary>
		public void A(int A)
		{
			AudioClip clip = null;
			float delay = 0f;
			int num = A;
			switch (num)
			{
			case 0:
				if (clip3 != null)
				{
					clip = clip3;
					delay = clip3Value;
				}
				break;
			case 1:
				if (clip4 != null)
				{
					clip = clip4;
					delay = clip4Value;
				}
				break;
			case 2:
				if (clip5 != null)
				{
					clip = clip5;
					delay = clip5Value;
				}
				break;
			case 16:
				if (clip6 != null)
				{
					clip = clip6;
					delay = clip6Value;
				}
				break;
			}
			if (clip != null)
			{
				audioSource.clip = clip;
				audioSource.PlayDelayed(delay);
			}
		}

		public void D()
		{
			if (clip7 != null)
			{
				audioSource.clip = clip7;
				audioSource.PlayDelayed(clip7Value);
			}
		}

		public void E()
		{
			if (clip8 != null)
			{
				audioSource.clip = clip8;
				audioSource.PlayDelayed(clip8Value);
			}
		}
	}
	#endregion

	private IEnumerator IdleRoutine(int handle, object[] args)
	{
		// Loops until a handover; stepElapData is never reset here, so it keeps growing while
		// idle.
		while (true)
		{
			if (!IsAlive)
			{
				this.B(6, new object[0]);
				yield break;
			}
			int next;
			// A step-8 request ends idling at once. A default-type step runs nested, and the break
			// leaves any further queued requests for the next frame.
			while (this.A(handle, out next, out args))
			{
				if (next == 8)
				{
					this.B(next, args);
					yield break;
				}
				if (IsStepTypeDefault(next))
				{
					yield return ClonedCoroutine(handle, next, new object[0]);
					break;
				}
			}
			if (!IsKinematic)
			{
				// Outside fight mode A, a reachable enemy switches to step 8 with MoveType.B
				// toward it, before any check for an enemy already in attack reach.
				if (myFightMode != FightMode.A)
				{
					Soldier enemy = NearestEnemyWithDependence();
					if (enemy != null)
					{
						this.B(8, new object[] { MoveType.B, enemy });
						yield break;
					}
				}
				Soldier attackTargetSoldier = AttackingEnemy();
				if (attackTargetSoldier != null)
				{
					StartAttack(attackTargetSoldier);
					yield break;
				}
				this.A(6, true, true);
			}
			yield return null;
			stepElapData += Time.deltaTime;
		}
	}

	private IEnumerator DetourRoutine(int handle, object[] args)
	{
		stepElapData = 0f;
		// A null or non-Soldier args[0] means no target, so the detour heads along the camp vector
		// from eaj.
		Soldier target = args[0] as Soldier;
		Vector2 forward = SingletonBehaviour<LevelBehaviour>.instance.eaj(myCamp);
		Vector2 direction;
		if (target == null)
		{
			direction = forward;
		}
		else
		{
			direction = (target.myPosition - myPosition).normalized;
		}
		bool blocked = false;
		// Captured once at start: with canRetry the soldier may reverse direction up to 8 times
		// and retry after waiting; without it, it never retries.
		bool canRetry = isStepping;
		bool side;
		Vector2 moveDirection = FlushDirectionSafe(direction, out side);
		int turns = 0;
		int stuckFrames = 0;
		int waitFrames = 0;
		int retries = 0;
		// Detours walk 20% faster. The restore after the loop runs only when the loop ends with
		// break, not after the yield break on a step-8 handover.
		speed = WALK_SPEED * 1.2f;
		float acv = SingletonBehaviour<LevelBehaviour>.instance.HalfRoadWidth;
		while (true)
		{
			if (!IsAlive)
			{
				this.B(6, new object[0]);
				break;
			}
			int next;
			while (this.A(handle, out next, out args))
			{
				if (next == 8)
				{
					this.B(next, args);
					yield break;
				}
				if (IsStepTypeDefault(next))
				{
					yield return ClonedCoroutine(handle, next, new object[0]);
					break;
				}
			}
			if (!IsKinematic)
			{
				if (Soldier.ValueValid(target))
				{
					if (IsInAttackingRange(target))
					{
						StartAttack(target);
						break;
					}
					else if (RaycastHit(target) == null)
					{
						this.B(8, new object[] { MoveType.B, target });
						break;
					}
					else
					{
						direction = (target.myPosition - myPosition).normalized;
						moveDirection = FlushDirectionUnsafe(direction, side);
					}
				}
				else if (RaycastHit(SingletonBehaviour<LevelBehaviour>.instance.eaj(myCamp), 2f) == null)
				{
					this.B(8, new object[] { MoveType.A });
					break;
				}
				// Scans allies from the end for one other than the target whose projection on the
				// camp vector is within vision range (behind counts, being negative) and in clear
				// line. The first match becomes the move target.
				List<Soldier> allies = SingletonBehaviour<LevelBehaviour>.instance.B(myCamp);
				Soldier blocker = null;
				float reach = myVisionRange;
				for (int i = allies.Count - 1; i >= 0; i -= 1)
				{
					if (allies[i] != target)
					{
						if (ValidBody(allies[i]))
						{
							float distance = Vector2.Dot(allies[i].myPosition - myPosition, forward);
							if (distance <= reach)
							{
								if (RaycastHit(allies[i]) == null)
								{
									blocker = allies[i];
									break;
								}
							}
						}
					}
				}
				if (blocker != null)
				{
					this.B(8, new object[] { MoveType.B, blocker });
					break;
				}
				if (!blocked)
				{
					// turns starts at 0 and only increases, so without canRetry this sets blocked
					// on the first pass. With canRetry it trips after the ninth reversal.
					blocked = canRetry ? turns > 8 : (turns > -1 || stuckFrames > 12);
					if (!blocked)
					{
						bool hit = RaycastHit(moveDirection, 2f) != null;
						// A hit within 2 units ahead, more than 4 stuck frames or a steer
						// collision flag reverses the direction, but only if 2 units behind are
						// clear. Each reversal clears the stuck count.
						if (hit || stuckFrames > 4 || steer.A || steer.isCollideRight)
						{
							if (RaycastHit(-moveDirection, 2f) == null)
							{
								moveDirection = -moveDirection;
								turns += 1;
								stuckFrames = 0;
							}
						}
					}
				}
				if (!blocked)
				{
					steer.ecg(moveDirection);
					// Bounds steering by plus and minus half the road width from LevelBehaviour.
					steer.ecc(-acv, acv);
					steer.Update();
					CalcNextUnitForward();
					this.A(13, false, true);
					// stuckFrames counts consecutive frames where nIsArrive is set after steering.
					if (nIsArrive)
					{
						stuckFrames += 1;
					}
					else
					{
						stuckFrames = 0;
					}
				}
				else
				{
					waitFrames += 1;
					// Retry thresholds grow with retries: waitFrames must exceed 8, then 16, then
					// 24, so the waits are 9, 17, 25 frames. A retry clears blocked and all
					// counters.
					if (canRetry && waitFrames > 8 * (1 + retries))
					{
						retries += 1;
						blocked = false;
						stuckFrames = 0;
						turns = 0;
						waitFrames = 0;
					}
					if (blocked)
					{
						this.A(6, false, true);
						if (Soldier.ValueValid(target))
						{
							// Maps the 2D direction (x, y) onto the ground plane as (x, 0, y) so
							// the blocked soldier faces its target or the camp vector.
							transform.rotation = Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.y));
						}
						else
						{
							transform.rotation = Quaternion.LookRotation(new Vector3(forward.x, 0f, forward.y));
						}
					}
				}
			}
			yield return null;
		}
		speed = WALK_SPEED;
	}

	private IEnumerator MoveRoutine(int handle, object[] args)
	{
		// args[1] is read only for MoveType.B, so other move types may pass a single argument.
		MoveType moveType = (MoveType)args[0];
		Soldier target = moveType == MoveType.B ? (Soldier)args[1] : null;
		nIsArrive = false;
		int stuckFrames = 0;
		int waitFrames = 0;
		bool canMove = true;
		float acv = SingletonBehaviour<LevelBehaviour>.instance.HalfRoadWidth;
		while (true)
		{
			if (!IsAlive)
			{
				this.B(6, new object[0]);
				yield break;
			}
			int next;
			bool handedOver = false;
			// Step 4 sets a flag because break only leaves the drain loop, and the routine must
			// restore speed before ending. Step 8 retargets in place without restarting the
			// routine.
			while (this.A(handle, out next, out args))
			{
				if (next == 4)
				{
					this.B(next, args);
					handedOver = true;
					break;
				}
				if (next == 8)
				{
					moveType = (MoveType)args[0];
					if (moveType == MoveType.B)
					{
						target = (Soldier)args[1];
					}
					else
					{
						target = null;
					}
					break;
				}
				if (IsStepTypeDefault(next))
				{
					yield return ClonedCoroutine(handle, next, new object[0]);
					break;
				}
			}
			if (handedOver)
			{
				speed = WALK_SPEED;
				yield break;
			}
			if (!IsKinematic)
			{
				if (Soldier.ValueValid(target))
				{
					if (IsInAttackingRange(target))
					{
						StartAttack(target);
						speed = WALK_SPEED;
						yield break;
					}
				}
				// After more than 5 stuck frames, or when formation held the soldier last frame,
				// an enemy already in attack reach takes priority. Otherwise being stuck hands
				// over to step 7 with the current (possibly null) target.
				if (stuckFrames > 5 || !canMove)
				{
					Soldier attackTarget = AttackingEnemy();
					if (attackTarget != null)
					{
						StartAttack(attackTarget);
						speed = WALK_SPEED;
						yield break;
					}
				}
				if (stuckFrames > 5)
				{
					this.B(7, new object[] { target });
					speed = WALK_SPEED;
					yield break;
				}
				// Any non-B move becomes a chase once NearestEnemyWithDependence finds someone.
				if (moveType != MoveType.B)
				{
					Soldier enemy = NearestEnemyWithDependence();
					if (enemy != null)
					{
						target = enemy;
						moveType = MoveType.B;
					}
				}
				switch (moveType)
				{
				case MoveType.A:
					{
						if (myCamp == 0)
						{
							List<Soldier> comrades = SingletonBehaviour<LevelBehaviour>.instance.C(myCamp);
							Soldier front = null;
							// other.isRange ^ !isRange is true exactly when both soldiers share
							// the same isRange value, so the scan picks the last valid comrade of
							// the same kind.
							for (int i = comrades.Count - 1; i >= 0; i -= 1)
							{
								Soldier other = comrades[i];
								if (!Soldier.ValueValid(other))
								{
									continue;
								}
								else if (other != this && (other.isRange ^ !isRange))
								{
									front = other;
									break;
								}
							}
							bool swap = false;
							if (front != null)
							{
								// Slots are swapped when slot order and actual x order disagree by
								// more than 0.2. For example, front.posX < posX while front stands
								// 0.3 further right.
								swap = (front.posX < posX && front.myPosition.x > myPosition.x + 0.2f)
									|| (front.posX > posX && front.myPosition.x + 0.2f < myPosition.x);
							}
							if (swap)
							{
								LocalUtils.Utils.Swap(ref posX, ref front.posX);
							}
							steer.B(posX);
							steer.ecf();
						}
						else
						{
							steer.ecf();
						}
					}
					break;
				case MoveType.B:
					// A lost chase target falls back to column marching in fight mode B; otherwise
					// the soldier hands over to step 4.
					if (ValidBody(target) == false)
					{
						if (myFightMode == FightMode.B)
						{
							moveType = MoveType.A;
						}
						else
						{
							this.B(4, new object[0]);
							speed = WALK_SPEED;
							yield break;
						}
					}
					steer.ebx(target.myPosition);
					break;
				}
				canMove = true;
				// Formation spacing applies only to camp 0 marching in column. waitFrames never
				// resets, so after 90 held frames in total the soldier ignores spacing.
				if (myCamp == 0 && moveType == MoveType.A && waitFrames < 90)
				{
					Soldier first = null;
					Soldier left = null;
					Soldier right = null;
					GetCampFrontAndBack(out first, out left, out right);
					if (isRange)
					{
						if (first != null)
						{
							// Ranged soldiers move only while more than 2 units behind the first
							// soldier along y. For example, first at y = 3 and self at y = 0 gives
							// 3, so the soldier moves.
							float gap = Vector2.Dot(first.myPosition - myPosition, Vector2.up);
							canMove = gap > 2f;
						}
						if (right != null)
						{
							if (right != this)
							{
								steer.C(right.myPosition.y);
							}
						}
					}
					else
					{
						if (first != null)
						{
							if (first != this)
							{
								// Melee soldiers stop once 4 or more units ahead of the first
								// soldier along y. For example, self at y = 5 and first at y = 1
								// gives 4, so the soldier holds.
								float gap = Vector2.Dot(myPosition - first.myPosition, Vector2.up);
								canMove = gap < 4f;
							}
						}
						if (left != null)
						{
							if (left != this)
							{
								steer.C(left.myPosition.y);
							}
						}
					}
				}
				if (!canMove)
				{
					this.A(6, false, true);
					waitFrames += 1;
				}
				else
				{
					CalcMovementElocity(moveType);
					steer.ecc(-acv, acv);
					steer.Update();
					CalcNextUnitForward();
					this.A(13, false, true);
					if (nIsArrive)
					{
						stuckFrames += 1;
					}
					else
					{
						stuckFrames = 0;
					}
				}
			}
			yield return null;
			// Column marching accumulates stepElapData; chasing keeps it at zero.
			if (moveType == MoveType.A)
			{
				stepElapData += Time.deltaTime;
			}
			else
			{
				stepElapData = 0f;
			}
		}
	}

	private IEnumerator FlyRoutine(Vector3 target, int effectId, float speed)
	{
		Vector3 start = swordBone.position;
		Vector3 direction = (target - start).normalized;
		FlyBinder binder = null;
		// The first callback creates and configures the binder; the second reports the effect
		// finished once the binder is missing or disabled.
		GameObject effect = this.A(effectId, start, (gameObject, particleSystems) =>
		{
			binder = FlyBinder.Decorate(gameObject);
			binder.SetOwner(this);
			binder.IsEnabled = true;
			binder.round = deathSeq;
			gameObject.transform.rotation = Quaternion.LookRotation(direction);
		}, () =>
		{
			return binder == null || binder.IsEnabled == false;
		}, null);
		float startTime = Time.time;
		Vector3 step;
		// The do-while moves the effect at least one frame and stops after 2.5 seconds or once the
		// binder is disabled. The condition reads binder, so the creation callback must have run
		// by then. The speed parameter shadows the Soldier.speed field.
		do
		{
			step = direction * speed * Time.deltaTime;
			effect.transform.position += step;
			yield return null;
		} while (Time.time - startTime < 2.5f && binder.IsEnabled);
		if (binder != null)
		{
			binder.IsEnabled = false;
		}
	}

	private IEnumerator AttackRoutine(int handle, object[] args)
	{
		stepElapData = 0f;
		// Culling is forced to AlwaysAnimate so attack animation keeps running off-screen. The
		// saved mode is restored after the loop.
		AnimationCullingType cullingType = animation.cullingType;
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
		Soldier target = args[0] as Soldier;
		// args[0] must be a live Soldier reference here. The soldier turns to face it while
		// keeping the magnitude of nextForward.
		nextForward = (target.myPosition - myPosition).normalized * nextForward.magnitude;
		transform.rotation = Quaternion.LookRotation(new Vector3(nextForward.x, 0f, nextForward.y));
		// -1 means no pending step. Queued default steps are stored here and run later, outside
		// the drain loop.
		prevRoadL = -1;
		attackState = AttackState.B;
		bool targetLost = false;
		while (true)
		{
			int next;
			bool handedOver = false;
			while (this.A(handle, out next, out args))
			{
				if (IsStepTypeDefault(next))
				{
					prevRoadL = next;
					break;
				}
				if (next == 4)
				{
					this.B(next, args);
					handedOver = true;
					break;
				}
				// A step-8 chase of the current target is ignored; any other step-8 request ends
				// the attack.
				if (next == 8)
				{
					bool switchTarget = true;
					if ((MoveType)args[0] == MoveType.B)
					{
						if ((Soldier)args[1] == target)
						{
							switchTarget = false;
						}
					}
					if (switchTarget)
					{
						this.B(next, args);
						handedOver = true;
						break;
					}
				}
			}
			if (handedOver)
			{
				break;
			}
			if (!IsAlive)
			{
				this.B(6, new object[0]);
				break;
			}
			// While IsRandMove is set, the routine does nothing but yield each frame.
			if (!IsRandMove)
			{
				if (prevRoadL >= 0)
				{
					attackState = AttackState.A;
					// After a nested step, the soldier retaliates against prevKiller if valid;
					// otherwise it keeps the old target, or drops to state C when that target is
					// gone.
					yield return ClonedCoroutine(handle, prevRoadL, new object[] { target });
					prevRoadL = -1;
					if (Soldier.ValueValid(prevKiller))
					{
						target = prevKiller;
					}
					attackState = Soldier.ValueValid(target) ? AttackState.B : AttackState.C;
					astepCount = 0;
				}
				else
				{
					if (attackState != AttackState.A)
					{
						if (!Soldier.ValueValid(target))
						{
							if (myFightMode == FightMode.B && !SingletonBehaviour<LevelBehaviour>.instance.IsEnemyCleared)
							{
								this.B(8, new object[] { MoveType.A, SingletonBehaviour<LevelBehaviour>.instance.eaj(myCamp) });
							}
							else
							{
								this.B(4, new object[0]);
							}
							break;
						}
						// A dead target in fight mode B first tries NearestEnemy2: true sends a
						// column march, a found enemy gets chased, and otherwise the soldier stays
						// in state B. targetLost still blocks attacking this frame.
						targetLost = !target.isEnemyAlive;
						if (targetLost)
						{
							if (myFightMode == FightMode.B)
							{
								Soldier other;
								if (NearestEnemy2(out other))
								{
									this.B(8, new object[] { MoveType.A, SingletonBehaviour<LevelBehaviour>.instance.eaj(myCamp) });
									break;
								}
								if (other != null)
								{
									this.B(8, new object[] { MoveType.B, other });
									break;
								}
								attackState = AttackState.B;
							}
							else
							{
								this.B(4, new object[0]);
								break;
							}
						}
						if (!IsInAttackingRange(target))
						{
							if (myFightMode == FightMode.B)
							{
								this.B(8, new object[] { MoveType.A, SingletonBehaviour<LevelBehaviour>.instance.eaj(myCamp) });
							}
							else
							{
								this.B(4, new object[0]);
							}
							break;
						}
					}
					if (attackState == AttackState.B && !targetLost)
					{
						float now = Time.time;
						// Attacks fire once per attackInterval / AtkSpeed seconds. For example,
						// 1.5 / 1.5 gives one attack per second.
						if (now - floatingTimer >= fightData.attackInterval / AtkSpeed)
						{
							floatingTimer = now;
							attackState = AttackState.A;
							if (isRange)
							{
								// Ranged attacks run a triggered skill as a nested step 5 with
								// {target, 2}. Otherwise they fire a plain shot with the ranged
								// start frame and radius.
								prevRoadL = skillManager.TriggerRound();
								if (prevRoadL >= 0)
								{
									attackState = AttackState.A;
									yield return ClonedCoroutine(5, prevRoadL, new object[] { target, 2 });
									prevRoadL = -1;
									if (Soldier.ValueValid(prevKiller))
									{
										target = prevKiller;
									}
									attackState = Soldier.ValueValid(target) ? AttackState.B : AttackState.C;
									astepCount = 0;
								}
								else
								{
									B(target, 0, rangeStartF, rangeRadius);
								}
							}
							else
							{
								int skill;
								// Melee attacks try a pound skill when PrepareMultiAttack
								// succeeds, then a round skill, and use a plain strike only if
								// neither triggers.
								if (PrepareMultiAttack(out skill))
								{
									prevRoadL = skillManager.TriggerPound();
								}
								if (prevRoadL < 0)
								{
									prevRoadL = skillManager.TriggerRound();
								}
								if (prevRoadL >= 0)
								{
									attackState = AttackState.A;
									yield return ClonedCoroutine(5, prevRoadL, new object[] { target, skill, meleeStartFArrayLength - 1 });
									prevRoadL = -1;
									if (Soldier.ValueValid(prevKiller))
									{
										target = prevKiller;
									}
									attackState = Soldier.ValueValid(target) ? AttackState.B : AttackState.C;
									astepCount = 0;
								}
								else
								{
									A(target, skill);
								}
							}
						}
					}
					// Plays the waiting animation between attacks unless a random move is active.
					if (attackState == AttackState.B && !hasRandomMove)
					{
						this.A(6, false, true);
					}
				}
			}
			yield return null;
		}
		// Reached from every break in the loop, so the attack state, step count and culling mode
		// are always reset on a normal exit.
		attackState = AttackState.C;
		astepCount = 0;
		animation.cullingType = cullingType;
	}
}
