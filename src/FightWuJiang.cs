/*
 * Battle portrait for one Soldier. Init binds the soldier and draws its icon, star frame and
 * health bar. Reset starts a per-frame coroutine that mirrors the soldier's power on the nuqi
 * slider; once the soldier is waiting to attack, it either fires the skill when AutoRelease is set
 * or shows click and interrupt effects until a click fires it. Clicks arrive from the wrapper or
 * from message 131 carrying this soldier. DecreaseBlood calls Stop when health reaches about zero,
 * and Stop or the soldier's death ends the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;

public class FightWuJiang : MonoBehaviour {
	const float speed = 0.4f;
	public UISprite icon;
	public UISprite spHeadFrame;
	public UISlider blood;
	public UISlider nuqi;
	public UI3DFX skillCanUsedFX;
	public UI3DFX clickFX;
	public UI3DFX interruptFX;
	public OnClickWrapper clickWrapper;

	public string wujiangId;

	int totalBlood;
	int currentBlood;
	Soldier soldier;

	/// <summary>
	/// Set by Stop or when the soldier dies. It ends CanUseShowing and blocks manual release.
	/// </summary>
	bool stopped;

	bool autoRelease;

	/// <summary>
	/// Lets the ready effect play once per charge. It is cleared after playing and set again one
	/// frame after DoReset.
	/// </summary>
	bool canPlaySkillFX = true;

	
	
	void Awake() {
		List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
		List<UISlider> sliders = GetComponent<UISliderContainer>().sliders;
		List<UI3DFX> fxs = GetComponent<UI3DFxContainer>().ui3dFx;
		List<OnClickWrapper> clickWrappers = GetComponent<OnClickContainer>().onClickWrappers;
		icon = sprites[0];
		spHeadFrame = sprites[1];
		blood  = sliders[0];
		nuqi = sliders[1];
		
		skillCanUsedFX = fxs[0];
		clickFX = fxs[1];
		interruptFX = fxs[2];
		
		clickWrapper = clickWrappers[0];

		// Pairs with the Unsubscribe in OnDestroy, so the handler is registered only while this
		// portrait exists.
		MsgCenterT<int>.instance.Subscribe(131, OnClickWujiang);
	}


	void OnDestroy()
	{
		MsgCenterT<int>.instance.Unsubscribe(131, OnClickWujiang);
	}

	void OnClickWujiang(object msg)
	{
		// The payload is cast to Soldier, so message 131 must carry a Soldier. Portraits bound to
		// other soldiers ignore it by reference comparison.
		Soldier soldier = (Soldier)msg;
		if (soldier == this.soldier) {
			DoOnClick(null);
		}
	}

	public Soldier BindSoldier {
		get {
			return soldier;
		}
	}

	public bool AutoRelease {
		get {
			return autoRelease;
		}
		set {
			autoRelease = value;
		}
	}

	public void Init(Soldier soldier) {
		this.soldier = soldier;
		AtlasHelper.BindDropSprite(icon, soldier.name);
		spHeadFrame.spriteName = StarHelper.StarFrame(soldier.Star);
		totalBlood = soldier.MaxLife;
		currentBlood = soldier.Life;
		
		// Health fraction; with MaxLife 0 this divides by zero, so MaxLife must be positive.
		blood.value = currentBlood / (float)totalBlood;
		icon.color = Color.white;
		MarkChangedHelper.MarkChanged(gameObject);
		clickWrapper.onClick = DoOnClick;
		
	}
	
	/// <summary>
	/// Empties the power bar and clears the click and interrupt effects. canPlaySkillFX is
	/// re-enabled by a coroutine one frame later, not at once.
	/// </summary>
	void DoReset() {
		nuqi.value = 0;
		StartCoroutine("SetCanPlaySkillFX");

		StopClickFX();
		StopInterruptFX();
	}

	IEnumerator SetCanPlaySkillFX(){
		yield return null;
		canPlaySkillFX = true;
	}

	public void Reset() {
		stopped = false;
		DoReset();
		// Unity cannot start coroutines on inactive objects, so an inactive portrait gets no
		// display loop from this call.
		if ( gameObject.activeInHierarchy) {
			StartCoroutine(CanUseShowing());
		}
	}

	public bool isSkillReady() {
		return soldier.IsWaitingForAtk;
	}
	
	/// <summary>
	/// The alive and stopped checks come after the yield, so each pass handles one full frame
	/// before it can exit.
	/// </summary>
	IEnumerator CanUseShowing() {
		while (true) {
			if (soldier.IsWaitingForAtk) {
				if (autoRelease) {
					ReleaseSkill();
				} else {
					if (! Utils.Equals(nuqi.value, 1)) {
						nuqi.value = 1;
					}
					if (soldier.needDeBuff) {
						PlayerInterruptFX();
					} else {
						StopInterruptFX();
					}
					// PlayClickFX only starts the effect and broadcasts when it is not already
					// playing, so calling it every frame is harmless.
					PlayClickFX();
					if (true == canPlaySkillFX) {
						// Cancels a pending re-enable so it cannot turn the flag back on after the
						// effect has played this charge.
						StopCoroutine("SetCanPlaySkillFX");
						PlaySkillCanUsedFX();
						canPlaySkillFX = false;	
					}
				}
			} else {
				StopClickFX ();
				StopInterruptFX();

				// A required power of exactly 1 pins the bar full. Otherwise the bar is written
				// only when Utils.Equals, given 0.02, reports a difference.
				if (soldier.CurSkillReqPower == 1) {
					if (!Utils.Equals(nuqi.value, 1)) {
						nuqi.value = 1;
					}
				} else if ( ! Utils.Equals(nuqi.value, soldier.CurSkillReqPower, 0.02f)) {
					nuqi.value = soldier.CurSkillReqPower;
				}
			}
			yield return null;

			if (!soldier.IsAlive) {
				stopped = true;
			}
			if (stopped) {
				break;
			}
		}
	}
	
	/// <summary>
	/// Fires the soldier's current skill, then resets the bar and effects for the next charge.
	/// </summary>
	void ReleaseSkill() {
		soldier.CurrentSkill();
		DoReset();
	}

	//FOR PVE
	void DoOnClick(GameObject obj) {
		// Manual release needs auto mode off, the portrait not stopped, and the soldier alive and
		// waiting. A click when not ready only affects the prologue step below.
		if (!autoRelease) {
			if (! stopped && soldier.IsWaitingForAtk && soldier.IsAlive) {
				PlayClickFX();
				ReleaseSkill();
			}
		}

		// In the prologue mode, any click while the stage is 3 advances it to 4, whether or not a
		// skill fired.
		if(LevelBehaviour.instance.__Mode == LevelBehaviour.Mode.PVE_PROLOGUE) {
			if (LevelBehaviour.instance.PrologueStage == 3) {
				LevelBehaviour.instance.PrologueStage = 4;
			}
		}

	}

	/// <summary>
	/// Greys the icon and empties the bar. CanUseShowing sees the flag after its next yield and
	/// exits.
	/// </summary>
	public void Stop() {
		stopped = true;

		StopClickFX();
		StopInterruptFX();
		icon.color = Color.gray;
		nuqi.value = 0;
	}

	/// <summary>
	/// currentBlood is not clamped. For example, total 1000, current 300 and decrease 350 give -50,
	/// a ratio of -0.05, a bar of 0, and a call to Stop.
	/// </summary>
	public void DecreaseBlood(int decrease) {
		currentBlood -= decrease;
		float value = currentBlood / (float)totalBlood;
		if (value <= 0) {
			blood.value = 0;
		} else {
			blood.value = value;
		}
		
		// Any ratio at or below 0.0001 stops the portrait, including tiny positive values the bar
		// still shows.
		if ( value <= 0.0001f) {
			Stop();
		}
		
	}

	public void PlaySkillCanUsedFX() {
		if (!skillCanUsedFX.IsPlaying) {
			skillCanUsedFX.Play ();
		}
	}

	public void PlayerInterruptFX() {
		if (!interruptFX.IsPlaying) {
			interruptFX.Play();
		}
	}
	public void StopInterruptFX() {
		if (interruptFX.IsPlaying) {
			interruptFX.Stop();	
		}
	}

	public void PlayClickFX() {
		if (!clickFX.IsPlaying) {
			// Message 130 carries the soldier and true here, and false in StopClickFX, so
			// listeners can track the effect's state.
			MsgCenterT<int>.instance.Broadcast(130, new object[] { this.soldier, true });
			clickFX.Play();
		}
	}

	public void StopClickFX() {
		
		if (clickFX.IsPlaying) {
			MsgCenterT<int>.instance.Broadcast(130, new object[] { this.soldier, false });
			clickFX.Stop();
		}
	}
	
}
