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
		public DubManager(string A, AudioSource B)
		{
			IResTable rt = ResTableContainer.ecj("dub_res");
			string[] rows = rt.GetRowAll(A);
			if (rows != null)
			{
				// Each row gives a clip name and then its delay in seconds; an empty name leaves
				// that line unset, so playing it does nothing.
				if (!string.IsNullOrEmpty(rows[0]))
				{
					aiz = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[0]);
					aja = LocalUtils.Utils.TryParse(rows[1], 0f);
				}
				if (!string.IsNullOrEmpty(rows[2]))
				{
					ajb = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[2]);
					ajc = LocalUtils.Utils.TryParse(rows[3], 0f);
				}
				if (!string.IsNullOrEmpty(rows[4]))
				{
					ajd = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[4]);
					aje = LocalUtils.Utils.TryParse(rows[5], 0f);
				}
				if (!string.IsNullOrEmpty(rows[6]))
				{
					ajf = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[6]);
					ajg = LocalUtils.Utils.TryParse(rows[7], 0f);
				}
				if (!string.IsNullOrEmpty(rows[8]))
				{
					ajh = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[8]);
					aji = LocalUtils.Utils.TryParse(rows[9], 0f);
				}
				if (!string.IsNullOrEmpty(rows[10]))
				{
					F = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[10]);
					ajj = LocalUtils.Utils.TryParse(rows[11], 0f);
				}
				if (!string.IsNullOrEmpty(rows[12]))
				{
					G = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[12]);
					ajk = LocalUtils.Utils.TryParse(rows[13], 0f);
				}
				if (!string.IsNullOrEmpty(rows[14]))
				{
					H = (AudioClip)SingletonBehaviour<ObjectCache>.instance.SharedObject(rows[14]);
					ajl = LocalUtils.Utils.TryParse(rows[15], 0f);
				}
			}
			ajm = B;
		}

		public void A()
		{
			ajm.Stop();
		}

		public void B()
		{
			if (aiz != null)
			{
				ajm.clip = aiz;
				ajm.PlayDelayed(aja);
			}
		}

		public void C()
		{
			if (ajb != null)
			{
				ajm.clip = ajb;
				ajm.PlayDelayed(ajc);
			}
		}

		/// <summary>
		/// Only the values 0, 1, 2 and 16 choose a line; any other value plays nothing.
		/// </summary>
		public void A(int A)
		{
			AudioClip clip = null;
			float delay = 0f;
			int num = A;
			switch (num)
			{
			case 0:
				if (ajd != null)
				{
					clip = ajd;
					delay = aje;
				}
				break;
			case 1:
				if (ajf != null)
				{
					clip = ajf;
					delay = ajg;
				}
				break;
			case 2:
				if (ajh != null)
				{
					clip = ajh;
					delay = aji;
				}
				break;
			case 16:
				if (F != null)
				{
					clip = F;
					delay = ajj;
				}
				break;
			}
			if (clip != null)
			{
				ajm.clip = clip;
				ajm.PlayDelayed(delay);
			}
		}

		public void D()
		{
			if (G != null)
			{
				ajm.clip = G;
				ajm.PlayDelayed(ajk);
			}
		}

		public void E()
		{
			if (H != null)
			{
				ajm.clip = H;
				ajm.PlayDelayed(ajl);
			}
		}
	}
	#endregion

	private IEnumerator IdleRoutine(int handle, object[] args)
	{
		while (true)
		{
			if (!R)
			{
				((CoroutineBehaviour)this).B(6, new object[0]);
				yield break;
			}
			int next;
			// All pending requests are drained before idle logic runs; a move request (8) ends
			// this routine at once.
			while (((CoroutineBehaviour)this).A(handle, out next, out args))
			{
				if (next == 8)
				{
					((CoroutineBehaviour)this).B(next, args);
					yield break;
				}
				if (A(next))
				{
					yield return eaa(handle, next, new object[0]);
					break;
				}
			}
			if (!IsKinematic)
			{
				if (act != FightMode.A)
				{
					Soldier enemy = eaq();
					if (enemy != null)
					{
						((CoroutineBehaviour)this).B(8, new object[] { MoveType.B, enemy });
						yield break;
					}
				}
				Soldier attackTargetSoldier = eas();
				if (attackTargetSoldier != null)
				{
					StartAttack(attackTargetSoldier);
					yield break;
				}
				((AnimationBehaviour)this).A(6, true, true);
			}
			yield return null;
			// aer grows with idle time; DetourRoutine and AttackRoutine reset it to zero.
			aer += Time.deltaTime;
		}
	}

	private IEnumerator DetourRoutine(int handle, object[] args)
	{
		aer = 0f;
		Soldier target = args[0] as Soldier;
		Vector2 forward = SingletonBehaviour<LevelBehaviour>.instance.eaj(acp);
		Vector2 direction;
		if (target == null)
		{
			direction = forward;
		}
		else
		{
			direction = (target.acd - acd).normalized;
		}
		bool blocked = false;
		bool canRetry = b_;
		bool side;
		Vector2 moveDirection = A(direction, out side);
		int turns = 0;
		int stuckFrames = 0;
		int waitFrames = 0;
		int retries = 0;
		// While detouring, ach is widened to 1.2 times A; it is set back to A when the loop ends.
		ach = WALK_SPEED * 1.2f;
		float acv = SingletonBehaviour<LevelBehaviour>.instance.HalfRoadWidth;
		while (true)
		{
			if (!R)
			{
				((CoroutineBehaviour)this).B(6, new object[0]);
				break;
			}
			int next;
			while (((CoroutineBehaviour)this).A(handle, out next, out args))
			{
				if (next == 8)
				{
					((CoroutineBehaviour)this).B(next, args);
					yield break;
				}
				if (A(next))
				{
					yield return eaa(handle, next, new object[0]);
					break;
				}
			}
			if (!IsKinematic)
			{
				if (Soldier.C(target))
				{
					if (eax(target))
					{
						StartAttack(target);
						break;
					}
					else if (A(target) == null)
					{
						((CoroutineBehaviour)this).B(8, new object[] { MoveType.B, target });
						break;
					}
					else
					{
						direction = (target.acd - acd).normalized;
						moveDirection = K(direction, side);
					}
				}
				else if (A(SingletonBehaviour<LevelBehaviour>.instance.eaj(acp), 2f) == null)
				{
					((CoroutineBehaviour)this).B(8, new object[] { MoveType.A });
					break;
				}
				List<Soldier> allies = SingletonBehaviour<LevelBehaviour>.instance.B(acp);
				Soldier blocker = null;
				float reach = acs;
				for (int i = allies.Count - 1; i >= 0; i -= 1)
				{
					if (allies[i] != target)
					{
						if (B(allies[i]))
						{
							float distance = Vector2.Dot(allies[i].acd - acd, forward);
							if (distance <= reach)
							{
								if (A(allies[i]) == null)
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
					((CoroutineBehaviour)this).B(8, new object[] { MoveType.B, blocker });
					break;
				}
				if (!blocked)
				{
					// When retries are allowed, the detour gives up after more than 8 reversals;
					// otherwise any reversal count (turns starts at 0, so turns > -1 is always
					// true) marks it blocked at once.
					blocked = canRetry ? turns > 8 : (turns > -1 || stuckFrames > 12);
					if (!blocked)
					{
						bool hit = A(moveDirection, 2f) != null;
						if (hit || stuckFrames > 4 || acl.A || acl.isCollideRight)
						{
							if (A(-moveDirection, 2f) == null)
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
					acl.ecg(moveDirection);
					acl.ecc(-acv, acv);
					acl.Update();
					F();
					((AnimationBehaviour)this).A(13, false, true);
					if (aeo)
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
					// The wait before retrying grows with each retry: 9 frames before the first,
					// 17 before the second, 25 before the third.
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
						((AnimationBehaviour)this).A(6, false, true);
						if (Soldier.C(target))
						{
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
		// This reset runs only after a break; the yield break exits earlier skip it.
		ach = WALK_SPEED;
	}

	private IEnumerator MoveRoutine(int handle, object[] args)
	{
		MoveType moveType = (MoveType)args[0];
		Soldier target = moveType == MoveType.B ? (Soldier)args[1] : null;
		aeo = false;
		int stuckFrames = 0;
		int waitFrames = 0;
		bool canMove = true;
		float acv = SingletonBehaviour<LevelBehaviour>.instance.HalfRoadWidth;
		while (true)
		{
			if (!R)
			{
				((CoroutineBehaviour)this).B(6, new object[0]);
				yield break;
			}
			int next;
			bool handedOver = false;
			while (((CoroutineBehaviour)this).A(handle, out next, out args))
			{
				if (next == 4)
				{
					((CoroutineBehaviour)this).B(next, args);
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
				if (A(next))
				{
					yield return eaa(handle, next, new object[0]);
					break;
				}
			}
			if (handedOver)
			{
				// Every exit from this routine puts ach back to A, undoing the widening
				// DetourRoutine applies.
				ach = WALK_SPEED;
				yield break;
			}
			if (!IsKinematic)
			{
				if (Soldier.C(target))
				{
					if (eax(target))
					{
						StartAttack(target);
						ach = WALK_SPEED;
						yield break;
					}
				}
				// After more than 5 stuck frames, or when formation blocked movement, any attack
				// target in reach is taken before anything else.
				if (stuckFrames > 5 || !canMove)
				{
					Soldier attackTarget = eas();
					if (attackTarget != null)
					{
						StartAttack(attackTarget);
						ach = WALK_SPEED;
						yield break;
					}
				}
				// Still stuck with no target to attack, the unit hands over to state 7 with its
				// current target.
				if (stuckFrames > 5)
				{
					((CoroutineBehaviour)this).B(7, new object[] { target });
					ach = WALK_SPEED;
					yield break;
				}
				if (moveType != MoveType.B)
				{
					Soldier enemy = eaq();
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
						if (acp == 0)
						{
							List<Soldier> comrades = SingletonBehaviour<LevelBehaviour>.instance.C(acp);
							Soldier front = null;
							for (int i = comrades.Count - 1; i >= 0; i -= 1)
							{
								Soldier other = comrades[i];
								if (!Soldier.C(other))
								{
									continue;
								}
								else if (other != this && (other.abx ^ !abx))
								{
									front = other;
									break;
								}
							}
							bool swap = false;
							if (front != null)
							{
								// Two units swap formation slots when the lower slot stands more
								// than 0.2 units ahead in x of the other, or the reverse, so slot
								// order keeps matching position.
								swap = (front.adn < adn && front.acd.x > acd.x + 0.2f)
									|| (front.adn > adn && front.acd.x + 0.2f < acd.x);
							}
							if (swap)
							{
								LocalUtils.Utils.Swap(ref adn, ref front.adn);
							}
							acl.B(adn);
							acl.ecf();
						}
						else
						{
							acl.ecf();
						}
					}
					break;
				case MoveType.B:
					if (B(target) == false)
					{
						if (act == FightMode.B)
						{
							moveType = MoveType.A;
						}
						else
						{
							((CoroutineBehaviour)this).B(4, new object[0]);
							ach = WALK_SPEED;
							yield break;
						}
					}
					acl.ebx(target.acd);
					break;
				}
				canMove = true;
				// Formation holding stops after 90 waiting frames, so a unit can never be held in
				// place forever.
				if (acp == 0 && moveType == MoveType.A && waitFrames < 90)
				{
					Soldier first = null;
					Soldier left = null;
					Soldier right = null;
					A(out first, out left, out right);
					if (abx)
					{
						if (first != null)
						{
							// Units with abx set wait until the first unit is more than 2 units
							// ahead along y; the others move only while within 4 units of it.
							float gap = Vector2.Dot(first.acd - acd, Vector2.up);
							canMove = gap > 2f;
						}
						if (right != null)
						{
							if (right != this)
							{
								acl.C(right.acd.y);
							}
						}
					}
					else
					{
						if (first != null)
						{
							if (first != this)
							{
								float gap = Vector2.Dot(acd - first.acd, Vector2.up);
								canMove = gap < 4f;
							}
						}
						if (left != null)
						{
							if (left != this)
							{
								acl.C(left.acd.y);
							}
						}
					}
				}
				if (!canMove)
				{
					((AnimationBehaviour)this).A(6, false, true);
					waitFrames += 1;
				}
				else
				{
					A(moveType);
					acl.ecc(-acv, acv);
					acl.Update();
					F();
					((AnimationBehaviour)this).A(13, false, true);
					if (aeo)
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
			// The aer timer only runs while advancing in formation and is reset during a chase.
			if (moveType == MoveType.A)
			{
				aer += Time.deltaTime;
			}
			else
			{
				aer = 0f;
			}
		}
	}

	private IEnumerator FlyRoutine(Vector3 target, int effectId, float speed)
	{
		Vector3 start = acz.position;
		Vector3 direction = (target - start).normalized;
		FlyBinder binder = null;
		GameObject effect = ((AnimationBehaviour)this).A(effectId, start, (gameObject, particleSystems) =>
		{
			binder = FlyBinder.Decorate(gameObject);
			binder.SetOwner(this);
			binder.IsEnabled = true;
			binder.round = aej;
			gameObject.transform.rotation = Quaternion.LookRotation(direction);
		}, () =>
		{
			// The effect counts as finished once the binder is missing or disabled, so the cleanup
			// at the end of this routine ends it.
			return binder == null || binder.IsEnabled == false;
		}, null);
		float startTime = Time.time;
		Vector3 step;
		do
		{
			step = direction * speed * Time.deltaTime;
			effect.transform.position += step;
			yield return null;
		} while (Time.time - startTime < 2.5f && binder.IsEnabled);
		// The binder is only set inside the spawn callback, so it is checked before being switched
		// off.
		if (binder != null)
		{
			binder.IsEnabled = false;
		}
	}

	private IEnumerator AttackRoutine(int handle, object[] args)
	{
		aer = 0f;
		AnimationCullingType cullingType = animation.cullingType;
		// Culling is switched off so the attack animation keeps playing off-screen; the old mode
		// is saved and restored after the loop.
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
		Soldier target = args[0] as Soldier;
		// Facing turns toward the target while keeping the length of ace.
		ace = (target.acd - acd).normalized * ace.magnitude;
		transform.rotation = Quaternion.LookRotation(new Vector3(ace.x, 0f, ace.y));
		// ady set to -1 means no queued action is pending.
		ady = -1;
		aeh = AttackState.B;
		bool targetLost = false;
		while (true)
		{
			int next;
			bool handedOver = false;
			while (((CoroutineBehaviour)this).A(handle, out next, out args))
			{
				// A queued action is stored in ady and played on a later frame rather than right
				// away.
				if (A(next))
				{
					ady = next;
					break;
				}
				if (next == 4)
				{
					((CoroutineBehaviour)this).B(next, args);
					handedOver = true;
					break;
				}
				if (next == 8)
				{
					// A move order aimed at the current target is ignored so the attack carries
					// on.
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
						((CoroutineBehaviour)this).B(next, args);
						handedOver = true;
						break;
					}
				}
			}
			if (handedOver)
			{
				break;
			}
			if (!R)
			{
				((CoroutineBehaviour)this).B(6, new object[0]);
				break;
			}
			if (!IsRandMove)
			{
				if (ady >= 0)
				{
					aeh = AttackState.A;
					yield return eaa(handle, ady, new object[] { target });
					ady = -1;
					// The action may have picked a new target through ads; if so the attack
					// follows it.
					if (Soldier.C(ads))
					{
						target = ads;
					}
					// Once the action is over, the unit attacks again if the target is still
					// valid; otherwise it goes idle.
					aeh = Soldier.C(target) ? AttackState.B : AttackState.C;
					aep = 0;
				}
				else
				{
					if (aeh != AttackState.A)
					{
						if (!Soldier.C(target))
						{
							if (act == FightMode.B && !SingletonBehaviour<LevelBehaviour>.instance.IsEnemyCleared)
							{
								((CoroutineBehaviour)this).B(8, new object[] { MoveType.A, SingletonBehaviour<LevelBehaviour>.instance.eaj(acp) });
							}
							else
							{
								((CoroutineBehaviour)this).B(4, new object[0]);
							}
							break;
						}
						targetLost = !target.a_;
						if (targetLost)
						{
							if (act == FightMode.B)
							{
								Soldier other;
								if (A(out other))
								{
									((CoroutineBehaviour)this).B(8, new object[] { MoveType.A, SingletonBehaviour<LevelBehaviour>.instance.eaj(acp) });
									break;
								}
								if (other != null)
								{
									((CoroutineBehaviour)this).B(8, new object[] { MoveType.B, other });
									break;
								}
								aeh = AttackState.B;
							}
							else
							{
								((CoroutineBehaviour)this).B(4, new object[0]);
								break;
							}
						}
						if (!eax(target))
						{
							if (act == FightMode.B)
							{
								((CoroutineBehaviour)this).B(8, new object[] { MoveType.A, SingletonBehaviour<LevelBehaviour>.instance.eaj(acp) });
							}
							else
							{
								((CoroutineBehaviour)this).B(4, new object[0]);
							}
							break;
						}
					}
					if (aeh == AttackState.B && !targetLost)
					{
						float now = Time.time;
						// The interval is divided by B, so a larger B gives faster attacks; with
						// an interval of 2 and B at 2, the unit attacks once a second.
						if (now - aei >= acn.attackInterval / AtkSpeed)
						{
							aei = now;
							aeh = AttackState.A;
							if (abx)
							{
								ady = adt.ebv();
								if (ady >= 0)
								{
									aeh = AttackState.A;
									yield return eaa(5, ady, new object[] { target, 2 });
									ady = -1;
									if (Soldier.C(ads))
									{
										target = ads;
									}
									aeh = Soldier.C(target) ? AttackState.B : AttackState.C;
									aep = 0;
								}
								else
								{
									B(target, 0, aby, abz);
								}
							}
							else
							{
								int skill;
								if (A(out skill))
								{
									ady = adt.ebs();
								}
								// If no skill action was given, a normal action is tried next; if
								// neither exists, a direct hit is used.
								if (ady < 0)
								{
									ady = adt.ebv();
								}
								if (ady >= 0)
								{
									aeh = AttackState.A;
									yield return eaa(5, ady, new object[] { target, skill, acb - 1 });
									ady = -1;
									if (Soldier.C(ads))
									{
										target = ads;
									}
									aeh = Soldier.C(target) ? AttackState.B : AttackState.C;
									aep = 0;
								}
								else
								{
									A(target, skill);
								}
							}
						}
					}
					// The idle animation is played between swings unless aeu is set.
					if (aeh == AttackState.B && !aeu)
					{
						((AnimationBehaviour)this).A(6, false, true);
					}
				}
			}
			yield return null;
		}
		// Reached on every break; resets the attack state and puts the saved culling mode back.
		aeh = AttackState.C;
		aep = 0;
		animation.cullingType = cullingType;
	}
}
