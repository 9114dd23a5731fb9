/*
 * Fills and animates the defeat panel. Awake maps the logos, upgrade shortcuts, effect and an
 * optional enemy grid by index. BindValue rebuilds the enemy grid, shows only the upgrade
 * shortcuts the player's level has unlocked, and hides the logos. DoShowUI then lays out the grid,
 * reveals and flips the logos, and plays the effect, so BindValue comes first as the manager calls
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;
using LocalUtils.Animations;
using UnityEngine;

public class BattleendLoseWindow : MonoBehaviour
{
	public List<GameObject> loseLogos;

	public UI3DFX loseFx;

	public GameObject goEquipUp;

	public GameObject goLevelUp;

	public GameObject goWeaponUp;

	public GameObject goStarUp;

	public GameObject goSkillUp;

	public UIGrid enemyGrid;

	private void Awake()
	{
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		List<UI3DFX> ui3dFx = GetComponent<UI3DFxContainer>().ui3dFx;
		UIGridContainer component = GetComponent<UIGridContainer>();
		loseLogos = new List<GameObject>
		{
			pars[0],
			pars[1],
			pars[2],
			pars[3]
		};
		goEquipUp = pars[4];
		goLevelUp = pars[5];
		goWeaponUp = pars[6];
		goStarUp = pars[7];
		goSkillUp = pars[8];
		loseFx = ui3dFx[0];
		// The enemy grid is optional, and without it the grid steps are skipped.
		if (component != null)
		{
			enemyGrid = component.grids[0];
		}
	}

	public void BindValue()
	{
		if (enemyGrid != null)
		{
			InitLoseWuJiangGrid();
		}
		BindUpgrade();
		foreach (GameObject loseLogo in loseLogos)
		{
			loseLogo.SetActive(false);
		}
	}

	public void DoShowUI()
	{
		if (enemyGrid != null)
		{
			enemyGrid.Reposition();
			enemyGrid.ScrollView.ResetPosition();
		}
		LoseEffect();
		loseFx.Play(null);
	}

	private void LoseEffect()
	{
		StartCoroutine(loseLogoEffect());
	}

	private IEnumerator loseLogoEffect()
	{
		for (int i = 0; i < loseLogos.Count; i++)
		{
			loseLogos[i].SetActive(true);
		}
		// Two full flips about the X axis, each phase lasting 0.2 s of real time; the final reset
		// clears whatever angle the last frame left.
		yield return StartCoroutine(loseLogoEffect(0f, 90f));
		yield return StartCoroutine(loseLogoEffect(90f, 0f));
		yield return StartCoroutine(loseLogoEffect(0f, 90f));
		yield return StartCoroutine(loseLogoEffect(90f, 0f));
		for (int i = 0; i < loseLogos.Count; i++)
		{
			loseLogos[i].transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}
	}

	private IEnumerator loseLogoEffect(float from, float to)
	{
		float begin = Time.realtimeSinceStartup;
		float progress = 0f;
		while (Time.realtimeSinceStartup < begin + 0.2f && base.enabled)
		{
			progress = (Time.realtimeSinceStartup - begin) / 0.2f;
			float angle = MyTween.EaseInQuint(from, to, progress);
			for (int i = 0; i < loseLogos.Count; i++)
			{
				loseLogos[i].transform.localRotation = Quaternion.Euler(angle, 0f, 0f);
			}
			yield return null;
		}
	}

	private void InitLoseWuJiangGrid()
	{
		List<string> enemies = GetEnemies();
		ObjectCache instance = SingletonBehaviour<ObjectCache>.instance;
		// Children are recycled from last to first, so the remaining indices stay valid if Recycle
		// detaches a child.
		for (int childIndex = enemyGrid.transform.childCount - 1; childIndex >= 0; childIndex--)
		{
			instance.Recycle(enemyGrid.transform.GetChild(childIndex).gameObject);
		}
		for (int i = 0; i < enemies.Count; i++)
		{
			GameObject item = instance.CreateObject("ui_item_loseWuJiang", false) as GameObject;
			LocalUtils.Utils.SetActive(item, true);
			UISprite icon = item.GetComponentInChildren<UISprite>();
			AtlasHelper.BindDropSprite(icon, enemies[i]);
			UILabel title = item.GetComponentInChildren<UILabel>();
			// Only names starting with wujiang_ get a title; other names show an empty label.
			title.text = ((!enemies[i].StartsWith("wujiang_")) ? string.Empty : DropHelper.DropTitle(enemies[i]));
			LocalUtils.Utils.MakeRelation(item.transform, enemyGrid.transform);
			NGUITools.SetLayer(item.gameObject, enemyGrid.gameObject.layer);
		}
	}

	private List<string> GetEnemies()
	{
		WarriorData[] array = SingletonBehaviour<LevelBehaviour>.instance.GetWarriors(Soldier.CampType.Enemy);
		List<string> list = new List<string>();
		for (int i = 0; i < array.Length; i++)
		{
			// Names without bing come first, and bing names are added only to pad the list to
			// four. For example, a, bing1, bing2, b, bing3 gives a, b, bing1, bing2, while five
			// non-bing names give five with no padding.
			if (!array[i].warriorName.Contains("bing"))
			{
				list.Add(array[i].warriorName);
			}
		}
		if (list.Count < 4)
		{
			for (int j = 0; j < array.Length; j++)
			{
				if (array[j].warriorName.Contains("bing"))
				{
					list.Add(array[j].warriorName);
					if (list.Count >= 4)
					{
						break;
					}
				}
			}
		}
		return list;
	}

	private void BindUpgrade()
	{
		PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
		SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
		// Each shortcut appears once the player level reaches its unlock level in the system info.
		goSkillUp.SetActive(playerInfo.Level >= sysInfo.skillupLevel);
		goStarUp.SetActive(playerInfo.Level >= sysInfo.starupLevel);
		goWeaponUp.SetActive(playerInfo.Level >= sysInfo.weaponupLevel);
		goLevelUp.SetActive(playerInfo.Level >= sysInfo.levelupLevel);
		goEquipUp.SetActive(playerInfo.Level >= sysInfo.equipupLevel);
	}
}
