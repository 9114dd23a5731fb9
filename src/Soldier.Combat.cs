/*
 * Resolves combat between soldiers and manages timed buffs, tint shaders, boss scaling and combat
 * properties. A melee hit runs GiveDamage, then TakeHit, then CalcHit, then ApplyDefense. CalcHit
 * rolls once to pick dodge, normal or crit, passes the pre-defense value to the reflect buff, and
 * returns rounded damage. GiveDamage then plays hit effects and a sound chosen from the attacker's
 * multi-attack counter, which PrepareMultiAttack advances. Each Buff keeps one BuffRec per caster
 * and skill, runs a coroutine for each on the owning soldier, and fires its start callback only
 * when it first turns active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;
using LocalUtils.Animations;
using UnityEngine;

public sealed partial class Soldier : AnimationBehaviour
{
	/// <summary>
	/// Turns FightData into an effective-strength summary: defenses and dodge scale life into hp
	/// and mp, and score is the squared total toughness divided by total attack.
	/// </summary>
	private struct CombatAbility
	{
		public float hp;

		public float mp;

		public float atkPhi;

		public float atkMag;

		public float score;

		public float invScore;

		/// <summary>
		/// Worked example: life 1000, normalDefense 400, magicDefense 0, dodgeRate 100,
		/// normalDamage 100, magicDamage 0, atkScale 1 gives hp 1875, mp 1250, atk total 100, score
		/// 0.001*3125*3125/100 ≈ 97.66, invScore ≈ 0.0102. Zero total attack makes score infinite
		/// or NaN.
		/// </summary>
		public static CombatAbility Create(FightData data, float atkScale)
		{
			CombatAbility result = default(CombatAbility);
			// Each 800 points of defense adds 100% toughness; each 400 points of dodge adds 100%.
			float phyDefFactor = 1f + data.normalDefense / 800f;
			float magDefFactor = 1f + data.magicDefense / 800f;
			float dodgeFactor = 1f + data.dodgeRate / 400f;
			result.hp = data.life * phyDefFactor * dodgeFactor;
			result.mp = data.life * magDefFactor * dodgeFactor;
			result.atkPhi = data.normalDamage * atkScale;
			result.atkMag = data.magicDamage * atkScale;
			result.score = 0.001f * (result.hp + result.mp) * (result.hp + result.mp) / (result.atkPhi + result.atkMag);
			result.invScore = 1f / result.score;
			return result;
		}
	}

	private partial class BuffRec
	{
		public Soldier caster;

		public Skill skill;

		public float duration;

		public float elapsed;

		public float value;

		public IEnumerator coroutine;

		public BuffRec(Soldier caster, Skill skill, float duration, float value)
		{
			this.caster = caster;
			this.skill = skill;
			this.duration = duration;
			this.elapsed = 0f;
			this.value = value;
		}
	}

	private abstract partial class Buff
	{
		private IEnumerator tickCoroutine;

		private Soldier owner;

		protected Action<int> onEnd;

		protected Action<int> onStart;

		protected Action<BuffRec> onAdd;

		protected Action<BuffRec> onRemove;

		protected List<BuffRec> records;

		private int id;

		private bool isDebuff;

		public Buff(Soldier owner, Action<BuffRec> onAdd, Action<BuffRec> onRemove)
		{
			this.owner = owner;
			this.onAdd = onAdd;
			this.onRemove = onRemove;
			// Default start and end callbacks show and hide the buff's tip and effect, keyed by
			// Id.
			onStart = ShowBuffTip;
			onEnd = HideBuffTip;
			records = new List<BuffRec>(4);
		}

		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		protected void Begin()
		{
			if (onStart != null)
			{
				onStart(Id);
			}
		}

		/// <summary>
		/// Stops the shared tick before notifying onEnd, so StartTick can start a fresh tick the
		/// next time the buff begins.
		/// </summary>
		protected void End()
		{
			if (tickCoroutine != null)
			{
				owner.StopCoroutine(tickCoroutine);
				tickCoroutine = null;
			}
			if (onEnd != null)
			{
				onEnd(Id);
			}
		}

		protected void ShowBuffTip(int buffId)
		{
			// The HUD text appears only when the tip table has a non-empty entry for this id, and
			// uses the DEBUFF style when IsDebuff is set. The buff effect plays either way.
			if (!string.IsNullOrEmpty(SkillData.BuffIds.tip[buffId]))
			{
				GlobalDelegate.showFightHUDText(c_.gameObject, c_.myCamp, SingletonBehaviour<LevelBehaviour>.instance.eai(c_.myCamp), (!IsDebuff) ? FightHUDInfoType.BUFF : FightHUDInfoType.DEBUFF, buffId);
			}
			owner.buffs.play_buff_fx(buffId);
		}

		protected void HideBuffTip(int buffId)
		{
			owner.buffs.stop_buff_fx(buffId);
		}

		/// <summary>
		/// Unlike Remove, this path goes through EndToRecord, so removing the last record also ends
		/// the buff.
		/// </summary>
		protected void RemoveAt(int index)
		{
			BuffRec buffRec = records[index];
			records.RemoveAt(index);
			EndToRecord(buffRec);
		}

		/// <summary>
		/// Searches by reference from the end. It stops the coroutine and notifies onRemove but
		/// never calls End, even when the list becomes empty. An unknown rec is ignored.
		/// </summary>
		protected void Remove(BuffRec rec)
		{
			for (int i = records.Count - 1; i >= 0; i--)
			{
				if (records[i] == rec)
				{
					owner.StopCoroutine(rec.coroutine);
					if (onRemove != null)
					{
						onRemove(rec);
					}
					records.RemoveAt(i);
					break;
				}
			}
		}

		protected virtual void EndToRecord(BuffRec rec)
		{
			owner.StopCoroutine(rec.coroutine);
			if (onRemove != null)
			{
				onRemove(rec);
			}
			// Checked after the caller has already removed rec from records.
			if (records.Count == 0)
			{
				End();
			}
		}

		public void Add(BuffRec rec)
		{
			// A second application from the same caster with the same skill is ignored. A
			// different skill or caster is applied alongside the existing records.
			for (int i = records.Count - 1; i >= 0; i--)
			{
				if (records[i].caster == rec.caster)
				{
					if (records[i].skill == rec.skill)
					{
						return;
					}
				}
			}
			Apply(rec);
		}

		internal virtual void Apply(BuffRec rec)
		{
			// Activity is sampled before onAdd and StartRecord, so Begin fires only on the
			// transition from inactive to active during this call.
			bool wasActive = IsActive;
			if (onAdd != null)
			{
				onAdd(rec);
			}
			StartRecord(rec);
			if (!wasActive && IsActive)
			{
				Begin();
			}
		}

		protected void StartRecord(BuffRec rec)
		{
			// The coroutine is stored on rec before it starts, so Remove, EndToRecord, OnCancel
			// and EndAll can stop it later.
			rec.coroutine = CountCo(rec);
			c_.StartCoroutine(rec.coroutine);
		}

		protected void StartTick(Action action, float interval = 1f)
		{
			// Only one tick runs at a time; later calls, even with a different action or interval,
			// are ignored until the tick is cleared.
			if (tickCoroutine != null)
			{
				return;
			}
			tickCoroutine = RepeatCo(action, interval);
			c_.StartCoroutine(tickCoroutine);
		}

		public void Cancel()
		{
			if (IsActive)
			{
				OnCancel();
			}
		}

		/// <summary>
		/// Stops the tick and every record's coroutine, notifies onRemove for each record, clears
		/// the list and then calls End, so the end callback fires once.
		/// </summary>
		protected virtual void OnCancel()
		{
			if (!IsActive)
			{
				return;
			}
			if (tickCoroutine != null)
			{
				c_.StopCoroutine(tickCoroutine);
				tickCoroutine = null;
			}
			for (int i = 0; i < records.Count; i++)
			{
				c_.StopCoroutine(records[i].coroutine);
				if (onRemove != null)
				{
					onRemove(records[i]);
				}
			}
			records.Clear();
			End();
		}

		/// <summary>
		/// Silently stops all coroutines and clears records. It calls neither onRemove nor End, so
		/// the end callback (the effect hide by default) is not run.
		/// </summary>
		public virtual void EndAll()
		{
			if (tickCoroutine != null)
			{
				c_.StopCoroutine(tickCoroutine);
				tickCoroutine = null;
			}
			for (int i = 0; i < records.Count; i++)
			{
				c_.StopCoroutine(records[i].coroutine);
			}
			records.Clear();
		}

		public virtual bool IsActive
		{
			get
			{
				return records.Count > 0;
			}
		}

		protected Soldier c_
		{
			get
			{
				return owner;
			}
		}

		public bool IsDebuff
		{
			get
			{
				return isDebuff;
			}
			set
			{
				isDebuff = value;
			}
		}
	}

	/// <summary>
	/// Scans the list returned for myCamp. Range soldiers compete only for boostSoldier, the one
	/// with the largest y. The others give frontSoldier (smallest y) and behindSoldier (largest y).
	/// An empty list leaves all three null. With one melee soldier, front and behind are the same
	/// object.
	/// </summary>
	private void GetCampFrontAndBack(out Soldier frontSoldier, out Soldier behindSoldier, out Soldier boostSoldier)
	{
		frontSoldier = null;
		behindSoldier = null;
		boostSoldier = null;
		float minY = float.MaxValue;
		float maxY = float.MinValue;
		float boostMaxY = float.MinValue;
		List<Soldier> list = SingletonBehaviour<LevelBehaviour>.instance.C(myCamp);
		// The backward loop and strict comparisons keep the later list entry when two soldiers
		// share a y.
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (list[i].isRange)
			{
				if (list[i].myPosition.y > boostMaxY)
				{
					boostSoldier = list[i];
					boostMaxY = list[i].myPosition.y;
				}
				continue;
			}
			if (list[i].myPosition.y < minY)
			{
				frontSoldier = list[i];
				minY = list[i].myPosition.y;
			}
			if (list[i].myPosition.y > maxY)
			{
				behindSoldier = list[i];
				maxY = list[i].myPosition.y;
			}
		}
	}

	/// <summary>
	/// Advances the melee combo counter. It returns true on the call that reaches
	/// meleeStartFArrayLength and wraps the counter to 0. With length 4, successive calls yield
	/// steps 0, 1, 2, 16, and only the fourth returns true.
	/// </summary>
	private bool PrepareMultiAttack(out int step)
	{
		// Post-increment: current is the counter before this call, and it picks the step.
		int current = astepCount++;
		bool finished;
		if (astepCount == meleeStartFArrayLength)
		{
			finished = true;
			astepCount = 0;
		}
		else
		{
			finished = false;
		}
		switch (current)
		{
		case 0:
			step = 0;
			break;
		case 1:
			step = 1;
			break;
		case 2:
			step = 2;
			break;
		case 3:
			step = 16;
			break;
		default:
			step = 0;
			break;
		}
		return finished;
	}

	/// <summary>
	/// Inverse of the step mapping in PrepareMultiAttack: step 16 maps back to slot 3, and steps 0
	/// to 2 map to themselves.
	/// </summary>
	private int GetFrameTestIndex(int step)
	{
		if (step == 16)
		{
			return 3;
		}
		return step;
	}

	public void RestartAtkTimeDelta(bool restoreSkill)
	{
		// atkCount reads this same counter.
		deathSeq++;
		if (restoreSkill)
		{
			skillManager.UpdatePassivePerformanceUntouched();
		}
	}

	private void PlayLoopAnimation(int animId, Action onEnd)
	{
		base.A(animId, null, ShouldPlay, onEnd, true, 1f);
		dub.D();
	}

	/// <summary>
	/// Both sides must pass ValueValid; a dead or null attacker deals nothing.
	/// </summary>
	public void GiveDamage(Soldier attacker)
	{
		if (!ValueValid(this) || !ValueValid(attacker))
		{
			return;
		}
		int damage = TakeHit(attacker);
		if (damage > 0)
		{
			string text = GetFxNameById(3);
			if (!string.IsNullOrEmpty(text))
			{
				GameObject hitFx = SingletonBehaviour<FXManager>.instance.A(text, bodyBone, null, null);
			}
			// EndAtk clears hasRandomMove when the loop animation ends.
			if (!Controlled)
			{
				hasRandomMove = true;
				PlayLoopAnimation(3, EndAtk);
			}
			int step;
			if (!attacker.isRange)
			{
				// astepCount was already advanced by PrepareMultiAttack, so the last combo slot
				// used is astepCount-1. A value of 0 means the counter just wrapped, so the slot
				// is the final one. With length 4 and astepCount 0, step is 3.
				step = (attacker.astepCount != 0) ? (attacker.astepCount - 1) : (attacker.meleeStartFArrayLength - 1);
			}
			else
			{
				step = 0;
			}
			// step is a slot index (0 to length-1), not the 16 value, so it can index the
			// attacker's audio arrays.
			AudioClip hitClip = attacker.audioClips[step];
			if (hitClip != null)
			{
				float delay = attacker.audioTimes[step];
				speakS.clip = hitClip;
				// The delay comes from the same slot as the clip, so each combo hit sounds at its
				// own offset.
				speakS.PlayDelayed(delay);
			}
		}
	}

	private void EndAtk()
	{
		hasRandomMove = false;
	}

	/// <summary>
	/// Clears the skill-hit state; when buff 34 is active, it also runs animation 14.
	/// </summary>
	private void BeEffectedBySkillBSDone()
	{
		hitSkillState = HitBySkillState.None;
		if (buffs.GetBuff(34).IsActive)
		{
			base.A(14, false, true);
		}
	}

	public void GiveDamage(Skill skill)
	{
		// Skill damage needs a valid target and a living skill owner; the hit itself is resolved
		// by the skill.
		if (!ValueValid(this) || skill.Owner == null || !ValueValid(skill.Owner))
		{
			return;
		}
		skill.ApplyHit(this);
	}

	public void RestoreFightState()
	{
		// Uses the same message ids as MoveForward (8 with Forward) and StartIdle (4), but sends
		// them through base.B instead of SendMsgToAllPublicRoutine.
		if (myFightMode == FightMode.Moving)
		{
			base.B(8, new object[1] { MoveType.Forward });
		}
		else
		{
			base.B(4, new object[0]);
		}
		skillManager.OnTutorialStart();
	}

	public CollisionFlags MoveTo()
	{
		// nextForward is a 2D velocity on the ground plane; y maps to world z, and scaling by
		// deltaTime turns it into this frame's displacement.
		Vector3 motion = new Vector3(nextForward.x, 0f, nextForward.y) * Time.deltaTime;
		CollisionFlags result = character.Move(motion);
		return result;
	}

	public bool isInBossMode
	{
		get
		{
			return bossInfo.IsShown;
		}
	}

	public void BossEnter()
	{
		bossInfo.Show();
		Vector3 vector = Vector3.one;
		if (SingletonBehaviour<LevelBehaviour>.instance.CurrentMode == LevelBehaviour.Mode.PVE_WORLDBOSS)
		{
			// In world-boss mode, the row keyed by this object's name gives the x, y, z scale in
			// its first three columns and the camera focus length in the fourth. float.Parse
			// throws on a malformed cell.
			IResTable resTable = ResTableContainer.ecj("deploy_world_boss");
			string[] rowAll = resTable.GetRowAll(base.name);
			if (rowAll != null)
			{
				vector = new Vector3(float.Parse(rowAll[0]), float.Parse(rowAll[1]), float.Parse(rowAll[2]));
				SingletonBehaviour<BattleCamera>.instance.WorldBossFocusLength = float.Parse(rowAll[3]);
			}
		}
		if (myIsMainBossRole)
		{
			// A main boss is 20% larger. A row of 2, 2, 2 becomes 2.4 on each axis.
			vector *= 1.2f;
		}
		base.transform.localScale = vector;
		// initialScale keeps the boss scale, so later code reading it sees the boss size, not
		// Vector3.one.
		initialScale = vector;
		isNeedTP = false;
	}

	public void BossQuit()
	{
		bossInfo.Hide();
	}

	private void eat(bool eat)
	{
		base.A(12, false, true);
		// The effect shows only for player-camp soldiers or while in boss mode.
		if (myCamp == CampType.Player || isInBossMode)
		{
			string text = GetFxNameById(12);
			if (!string.IsNullOrEmpty(text))
			{
				SingletonBehaviour<FXManager>.instance.A(text, base.transform, null, null);
			}
		}
		if (eat)
		{
			dub.C();
		}
	}

	public void BeEaten(bool eatOrNot)
	{
		StartCoroutine(WaitToAttack(eatOrNot));
	}

	public void BeSalary()
	{
		if (ValueValid(this))
		{
			ClearData();
			base.A(6, false, true);
		}
	}

	/// <summary>
	/// Calls D with -1 for ids 4 through 8 and for each skill's UseCount.
	/// </summary>
	private void ClearData()
	{
		for (int i = 4; i <= 8; i++)
		{
			base.D(i, -1);
		}
		for (int j = 0; j < skillManager.Count; j++)
		{
			base.D(skillManager.GetSkill(j).UseCount, -1);
		}
	}

	/// <summary>
	/// Static and null-safe, so callers can check either side of a hit without a prior null test.
	/// </summary>
	public static bool ValueValid(Soldier soldier)
	{
		return soldier != null && soldier.fightData != null && soldier.fightData.life > 0;
	}

	public void ResetCurSkillDelValue()
	{
		Skill currentSkill = skillManager.Active;
		if (currentSkill != null)
		{
			currentSkill.ResetTrigger();
		}
	}

	public void SetLocalIntensity(float intensity)
	{
		// A model has either one renderer, adk, or a split pair, adl and adm. Every material write
		// follows this branch.
		if (adk != null)
		{
			adk.renderer.material.SetFloat("_LocalIntensity", intensity);
		}
		else
		{
			adl.renderer.material.SetFloat("_LocalIntensity", intensity);
			adm.renderer.material.SetFloat("_LocalIntensity", intensity);
		}
	}

	private void CallNearby(float radius)
	{
		List<Soldier> list = SingletonBehaviour<LevelBehaviour>.instance.B(myCamp);
		// Comparing squared distances avoids a square root. The test is strict, so a soldier
		// exactly at radius is not called.
		float sqrRadius = radius * radius;
		for (int i = list.Count - 1; i >= 0; i--)
		{
			float sqrMagnitude = (list[i].myPosition - myPosition).sqrMagnitude;
			if (sqrMagnitude < sqrRadius)
			{
				list[i].MoveToTarget(this);
			}
		}
	}

	/// <summary>
	/// stepIdentification counts nested tint requests. The shader switches only on the first
	/// BeginTint and back on the matching last EndTint.
	/// </summary>
	private void BeginTint()
	{
		if (stepIdentification == 0)
		{
			SetShader(ShaderType.TintedColor);
		}
		stepIdentification++;
	}

	private void EndTint()
	{
		// An extra EndTint at zero does nothing, so the counter never goes negative.
		if (stepIdentification > 0)
		{
			stepIdentification--;
			if (stepIdentification == 0)
			{
				SetShader(ShaderType.Normal);
				if (!string.IsNullOrEmpty(SpecialFX.sf_name[1]))
				{
					SingletonBehaviour<FXManager>.instance.A(SpecialFX.sf_name[1], SpinAsixTransform, null, null);
				}
			}
		}
	}

	private bool CheckCampDiff(Soldier other)
	{
		return other.myCamp != myCamp;
	}

	private void ChangeShader(string shaderName)
	{
		if (adk != null)
		{
			adk.renderer.material.shader = Shader.Find(shaderName);
		}
		else
		{
			adl.renderer.material.shader = Shader.Find(shaderName);
			adm.renderer.material.shader = Shader.Find(shaderName);
		}
	}

	private void ChangeWeaponShader(string shaderName)
	{
		if (leftWpnBinder != null)
		{
			leftWpnBinder.transform.renderer.material.shader = Shader.Find(shaderName);
		}
		if (rightWpnBinder != null)
		{
			rightWpnBinder.transform.renderer.material.shader = Shader.Find(shaderName);
		}
	}

	private void SetShader(ShaderType type)
	{
		// Repeated requests for the current type return early, so materials are not rebuilt.
		if (shaderType == type)
		{
			return;
		}
		shaderType = type;
		switch (type)
		{
		case ShaderType.Normal:
			ChangeShader("My/Mobile/Person");
			ChangeWeaponShader("My/Mobile/Weapon");
			break;
		case ShaderType.TintedColor:
			if (adk != null)
			{
				adk.renderer.material.shader = Shader.Find("My/Mobile/PersonTinted");
				adk.renderer.material.SetVector("_TintColor", uiColorWWA);
			}
			else
			{
				adl.renderer.material.shader = Shader.Find("My/Mobile/PersonTinted");
				adm.renderer.material.shader = Shader.Find("My/Mobile/PersonTinted");
				adl.renderer.material.SetVector("_TintColor", uiColorWWA);
				adm.renderer.material.SetVector("_TintColor", uiColorWWA);
			}
			if (leftWpnBinder != null)
			{
				leftWpnBinder.transform.renderer.material.shader = Shader.Find("My/Mobile/WeaponTinted");
				leftWpnBinder.transform.renderer.material.SetVector("_TintColor", uiColorWWA);
			}
			if (rightWpnBinder != null)
			{
				rightWpnBinder.transform.renderer.material.shader = Shader.Find("My/Mobile/WeaponTinted");
				rightWpnBinder.transform.renderer.material.SetVector("_TintColor", uiColorWWA);
			}
			break;
		case ShaderType.Alpha:
			if (adk != null)
			{
				adk.renderer.material.shader = Shader.Find("My/Mobile/PersonAlpha");
				adk.renderer.material.SetVector("_Color", uiColorWWAx04);
				adk.renderer.material.SetVector("_Emission", uiColorWWW);
			}
			else
			{
				adl.renderer.material.shader = Shader.Find("My/Mobile/PersonAlpha");
				adm.renderer.material.shader = Shader.Find("My/Mobile/PersonAlpha");
				adl.renderer.material.SetVector("_Color", uiColorWWAx04);
				adl.renderer.material.SetVector("_Emission", uiColorWWW);
				adm.renderer.material.SetVector("_Color", uiColorWWAx04);
				adm.renderer.material.SetVector("_Emission", uiColorWWW);
			}
			if (leftWpnBinder != null)
			{
				leftWpnBinder.transform.renderer.material.shader = Shader.Find("My/Mobile/WeaponAlpha");
				leftWpnBinder.transform.renderer.material.SetVector("_COLOR", uiColorWWAx04);
				leftWpnBinder.transform.renderer.material.SetVector("_Emission", uiColorNNN);
			}
			if (rightWpnBinder != null)
			{
				rightWpnBinder.transform.renderer.material.shader = Shader.Find("My/Mobile/WeaponAlpha");
				rightWpnBinder.transform.renderer.material.SetVector("_COLOR", uiColorWWAx04);
				rightWpnBinder.transform.renderer.material.SetVector("_Emission", uiColorNNN);
			}
			break;
		// Silhouette changes only the body renderers; weapon shaders stay as they were.
		case ShaderType.Silhouette:
			if (adk != null)
			{
				adk.renderer.material.shader = Shader.Find("My/Mobile/PersonSilhouette");
				adk.renderer.material.SetVector("_TintColor", knockRandomRatioVector);
			}
			else
			{
				adl.renderer.material.shader = Shader.Find("My/Mobile/PersonSilhouette");
				adm.renderer.material.shader = Shader.Find("My/Mobile/PersonSilhouette");
				adl.renderer.material.SetVector("_TintColor", knockRandomRatioVector);
				adm.renderer.material.SetVector("_TintColor", knockRandomRatioVector);
			}
			break;
		}
	}

	public void ChangeTintColorLightState(bool isStart)
	{
		// IsTintLightOff returns !isPause, so it becomes true after a later call with false.
		isPause = isStart;
		if (isStart)
		{
			GameObject lightFx = SingletonBehaviour<FXManager>.instance.A(SpecialFX.sf_name[10], base.transform, IsTintLightOff, null);
		}
	}

	public string CurSkillName
	{
		get
		{
			if (skillManager.Active == null)
			{
				return null;
			}
			return skillManager.Active.Name;
		}
	}

	public bool IsWaitingForAtk
	{
		get
		{
			if (skillManager.Active == null)
			{
				return false;
			}
			return skillManager.Active.ShouldAutoTrigger();
		}
	}

	public bool isWaitingForHealing
	{
		get
		{
			Skill currentSkill = skillManager.Active;
			if (currentSkill != null && currentSkill.ShouldAutoTrigger())
			{
				return currentSkill.HasDamage;
			}
			return false;
		}
	}

	public bool IsWaitForSkill
	{
		get
		{
			if (skillManager.Active == null)
			{
				return false;
			}
			return skillManager.Active.Playable();
		}
	}

	public void Revive()
	{
		if (skillManager.Active != null)
		{
			skillManager.Active.Launch();
		}
	}

	public void ShowDebugInfo(string message)
	{
		Debug.LogError(message + " soldier: " + base.name);
	}

	public float CurSkillReqPower
	{
		get
		{
			if (skillManager.Active == null)
			{
				return 0f;
			}
			return skillManager.Active.TriggerTimePercent();
		}
	}

	public Vector2 Direction
	{
		get
		{
			return steer.F;
		}
	}

	public Vector2 pos
	{
		get
		{
			return myPosition;
		}
	}

	public Vector2 velocity
	{
		get
		{
			return nextForward;
		}
		set
		{
			nextForward = value;
		}
	}

	public float Speed
	{
		get
		{
			return speed;
		}
	}

	public float AtkSpeed
	{
		get
		{
			return aci;
		}
		set
		{
			aci = value;
		}
	}

	public float CurrentHeight
	{
		get
		{
			return character.height;
		}
	}

	public CampType Camp
	{
		get
		{
			return myCamp;
		}
		set
		{
			myCamp = value;
			base.gameObject.layer = LayerManager.GetBodyLayer(myCamp);
		}
	}

	public FightMode Mode
	{
		get
		{
			return myFightMode;
		}
		set
		{
			myFightMode = value;
		}
	}

	public float FastRunSpeed
	{
		get
		{
			return ack;
		}
	}

	public int atkCount
	{
		get
		{
			return deathSeq;
		}
	}

	public bool isBossOrBantou
	{
		get
		{
			return myIsMainBossRole;
		}
	}

	public bool IsAlive
	{
		get
		{
			return fightData != null && fightData.life > 0;
		}
	}

	public int Star
	{
		get
		{
			if (fightData == null)
			{
				return 0;
			}
			return fightData.star;
		}
		set
		{
			if (fightData != null)
			{
				fightData.star = value;
			}
		}
	}

	public int Life
	{
		get
		{
			if (fightData == null)
			{
				return 0;
			}
			return fightData.life;
		}
	}

	/// <summary>
	/// A totalLife of 0 falls back to current life, which makes lifePercent-style ratios equal 1.
	/// </summary>
	public int MaxLife
	{
		get
		{
			if (fightData.totalLife == 0)
			{
				return fightData.life;
			}
			return fightData.totalLife;
		}
	}

	public int deathStep
	{
		get
		{
			return warriorSerialNumber;
		}
	}

	public bool IsGetSalary
	{
		get
		{
			return isModel;
		}
		set
		{
			isModel = value;
		}
	}

	public Vector2 Gravity
	{
		get
		{
			// Player soldiers use +y and every other camp uses -y, so the two sides face opposite
			// directions on the field.
			return (myCamp != CampType.Player) ? (-Vector2.up) : Vector2.up;
		}
	}

	public bool IsInBattlePhase
	{
		get
		{
			return isRange;
		}
	}

	public Transform FeetTransform
	{
		get
		{
			return footL;
		}
	}

	public Transform BodyTransform
	{
		get
		{
			return bodyBone;
		}
	}

	public Transform SpinAsixTransform
	{
		get
		{
			return base.transform;
		}
	}

	public Transform AttackTransform
	{
		get
		{
			return swordBone;
		}
	}

	public Transform SkillTransform
	{
		get
		{
			return headBone;
		}
	}

	public int FlockId
	{
		get
		{
			return quitedCount;
		}
		set
		{
			quitedCount = value;
		}
	}

	public int RowId
	{
		get
		{
			return entranceType;
		}
		set
		{
			entranceType = value;
		}
	}

	public int ColId
	{
		get
		{
			return deathAnimaCnt;
		}
		set
		{
			deathAnimaCnt = value;
		}
	}

	public float lifePercent
	{
		get
		{
			// Divides by the initial life, not MaxLife. A null fightData gives 0.
			return Life / (float)initialFightData.life;
		}
	}

	private bool IsTintLightOff()
	{
		return !isPause;
	}

	private bool ShouldPlay(AnimationState state)
	{
		return IsAlive;
	}

	private HitDamType CalcSkillHit(Soldier attacker, Skill skill, out int damage)
	{
		// Invincibility reports a Normal hit with 0 damage, not a Dodge.
		if (buffs.GetBuff(SkillData.BuffIds.invincible).IsActive)
		{
			damage = 0;
			return HitDamType.Normal;
		}
		// A single roll splits into three bands: dodge up to 1-hitChance, then normal hits, then
		// crits. With hitPercent 0.9, dodgePercent 1 and critPercent 0.2, dodgeLimit is 0.1 and
		// normalRange 0.72, so a roll of 0.05 dodges, 0.5 is normal and 0.9 crits.
		float hitChance = Mathf.Clamp01(attacker.fightData.hitPercent * fightData.dodgePercent);
		float critPercent = attacker.fightData.critPercent;
		float dodgeLimit = 1f - hitChance;
		float normalRange = hitChance * (1f - critPercent);
		float roll = SingletonBehaviour<LevelBehaviour>.instance.RandomGenerator.Randf();
		if (roll <= dodgeLimit)
		{
			damage = 0;
			return HitDamType.Dodge;
		}
		// Skill hits take the damage type from the attacker's initial data; plain hits in CalcHit
		// use current fightData.
		DamType damType = ((!attacker.initialFightData.IsPhyAtk) ? DamType.Mag : DamType.Phi);
		float value;
		HitDamType result;
		if (roll > dodgeLimit + normalRange)
		{
			value = 1.2f * skill.Power;
			result = HitDamType.Crit;
		}
		else
		{
			value = skill.Power;
			result = HitDamType.Normal;
		}
		// Adds ±5% variance from Unity's global Random, separate from the level's generator used
		// for the roll.
		value *= UnityEngine.Random.Range(0.95f, 1.05f);
		damage = ApplyDefense(damType, value);
		return result;
	}

	private int ApplyDefense(DamType damType, float value)
	{
		// Physical uses phyDefPercent, magic uses magDefPercent, and any other type uses factor 1.
		// If DamageInfo gives 100 and phyDefPercent is 0.8, the result is 80.
		float defense = (damType != DamType.Phi) ? ((damType == DamType.Mag) ? fightData.magDefPercent : 1f) : fightData.phyDefPercent;
		float result = this.DamageInfo(value, damType) * defense;
		// Negative results clamp to 0; others round to the nearest int.
		return (!(result < 0f)) ? Mathf.RoundToInt(result) : 0;
	}

	private HitDamType CalcHit(Soldier attacker, out int damage)
	{
		if (buffs.GetBuff(SkillData.BuffIds.invincible).IsActive)
		{
			damage = 0;
			return HitDamType.Normal;
		}
		float hitChance = Mathf.Clamp01(attacker.fightData.hitPercent * fightData.dodgePercent);
		float critPercent = attacker.fightData.critPercent;
		float dodgeLimit = 1f - hitChance;
		float normalRange = hitChance * (1f - critPercent);
		float roll = SingletonBehaviour<LevelBehaviour>.instance.RandomGenerator.Randf();
		if (roll <= dodgeLimit)
		{
			damage = 0;
			return HitDamType.Dodge;
		}
		DamType damType = ((!attacker.fightData.IsPhyAtk) ? DamType.Mag : DamType.Phi);
		float value;
		HitDamType result;
		// Unlike CalcSkillHit, the crit band starts at >=, and a crit doubles atk instead of
		// multiplying skill power by 1.2.
		if (roll >= dodgeLimit + normalRange)
		{
			value = 2f * attacker.fightData.atk;
			result = HitDamType.Crit;
		}
		else
		{
			value = attacker.fightData.atk;
			result = HitDamType.Normal;
		}
		value *= UnityEngine.Random.Range(0.95f, 1.05f);
		ReflectBuff reflectBuff = (ReflectBuff)buffs.GetBuff(17);
		// The reflect buff receives the pre-defense value, so reflected damage ignores this
		// soldier's defense.
		reflectBuff.Reflect(attacker, damType, value);
		damage = ApplyDefense(damType, value);
		return result;
	}

	public void MoveToTarget(Soldier target)
	{
		SendMsgToAllPublicRoutine(8, new object[2] { MoveType.Target, target });
	}

	public void MoveBack()
	{
		SendMsgToAllPublicRoutine(8, new object[1] { MoveType.Back });
	}

	public void StartIdle()
	{
		SendMsgToAllPublicRoutine(4, new object[0]);
	}

	public void MoveForward()
	{
		SendMsgToAllPublicRoutine(8, new object[1] { MoveType.Forward });
	}

	private int TakeHit(Soldier attacker)
	{
		int damage;
		// The HUD shows every outcome, including dodges and invincible zero hits.
		HitDamType hitType = CalcHit(attacker, out damage);
		this.ShowFightHUDInfoInBloodHPEngin(damage, hitType);
		// Dodges skip the skillManager update and the attacker's lifesteal; a normal hit that rounds to 0
		// still runs both.
		if (hitType != HitDamType.Dodge)
		{
			skillManager.TutoredUpdate(damage);
			PhyBite phyBite = (PhyBite)attacker.buffs.GetBuff(12);
			phyBite.Bite(damage);
		}
		return damage;
	}
}
