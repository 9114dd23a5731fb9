/*
 * List row for one RobRecord. Awake takes its widgets by index from the container components.
 * DoBindValue, called through ListItemBase with a record, sets a win or lose badge and shows or
 * hides the matching objects. It also fills the record's nickname and level, and a description
 * built from the record's time and the name found in the hubao table.
 */
using UnityEngine;
using System.Collections.Generic;
using s2;

public class HuBaoRobRecordItem : ListItemBase<RobRecord> {

	public UISprite battleResult;
	public UILabel nickName;
	public UILabel level;
	public UILabel desp;
	public GameObject winObj;
	public GameObject loseObj;
	public UILabel val;
	public UISprite valIcon;
	public UILabel gold;
	
	void Awake(){
		
		List<UILabel> labels = GetComponent<UILabelContainer> ().labels;
		List<UISprite> sprites = GetComponent<UISpriteContainer> ().sprites;

		List<GameObject> gos = GetComponent<GameObjectContainer> ().pars;
		
		this.battleResult = sprites [0];
		this.nickName = labels [0];
		this.level = labels [1];
		this.desp = labels [2];
		this.winObj = gos [0];
		this.loseObj = gos [1];
		this.val = labels [3];
		this.valIcon = sprites [1];
		this.gold = labels [4];
	}
	
	protected override void DoBindValue(RobRecord record){
		// The gold, value and value icon are set only in the lose branch; a win leaves them as an
		// earlier bind left them.
		if(record.isWin){
			this.battleResult.spriteName = "ui_com_hubao_icon_sheng01";
			
			winObj.SetActive(true);
			loseObj.SetActive(false);
		}else{
			this.battleResult.spriteName = "ui_com_hubao_icon_bai01";

			winObj.SetActive(false);
			loseObj.SetActive(true);

			this.gold.text = record.gold.ToString();
			this.val.text = record.val.ToString();
			this.valIcon.spriteName = record.type == 0 ? "ui_com_yinbi1" : "ui_com_jingyanyaoshui1";
			this.valIcon.MakePixelPerfect();
		}
		
		this.battleResult.MakePixelPerfect ();
		this.nickName.text = record.nickName;
		this.level.text = "Lv."+record.level;
		
		string groupName = "hubao";
		// The name comes from the same table key as the slot icon, built from type and grade; the
		// "hubaorobdesp" template gets the time as {0} and the name as {1}.
		string key = HuBaoTbl.GetKey (record.type, record.grade);

		string huBaoName = ResTableFullNameWrapper.GetItem(groupName, key, "name");
		
		this.desp.text = string.Format(Localization.instance.Get("hubaorobdesp"), record.time, huBaoName);
	}
}
