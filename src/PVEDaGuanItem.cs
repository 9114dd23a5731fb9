/*
 * List item for one DaGuanIndex. Awake takes its check object, lock sprite, click wrapper and
 * label from container components by position, so the prefab's container order must match. Binding
 * fills the label from the pve_daguan table and applies the locked or unlocked look. Locked
 * entries refuse both detail and button clicks.
 */
using UnityEngine;

public class PVEDaGuanItem : CheckedItemBase<DaGuanIndex>
{
    public GameObject lockSprite;

	void Awake()
	{
		var labelContainer = GetComponent<UILabelContainer>();
		var lbls = labelContainer.labels;

		var gameobjectContainer = GetComponent<GameObjectContainer>();
		var pars = gameobjectContainer.pars;

		var onClickContainer = GetComponent<OnClickContainer>();
		var onClicks = onClickContainer.onClickWrappers;

		checkObj = pars [0];
		onDetailClick = onClicks [0];
		btnLabel = lbls [0];
        // pars index 1 is the lock sprite and index 0 the check object; swapping them in the
        // prefab would swap their roles.
        lockSprite = pars[1];
    }

    public override bool CanClickDetail()
    {
        return !Value.locked;
    }

    public override bool CanClickBtn()
    {
        return !Value.locked;
    }

	protected override void afterCheck(bool isChecked)
	{
		if (isChecked)
		{
			// A checked label gets RGB (255, 205, 0). The unchecked color (132, 162, 214) equals
			// the unlocked color set in DoBindValue.
			this.btnLabel.color = new Color(1, 205 / 255f, 0);
		}
		else
		{
			this.btnLabel.color = new Color(132 / 255f, 162 / 255f, 214 / 255f);
		}
	}

	protected override void DoBindValue(DaGuanIndex val)
	{
        var key = PVEHelper.GetDaGuanKey(val.id);
        // The key comes from PVEHelper, so id 3 reads the "name" column of row "PVE_03".
        btnLabel.text = ResTableFullNameWrapper.GetItem("pve_daguan", key, "name");
        this.lockSprite.SetActive(val.locked);
        if (val.locked)
        {
            lockSprite.SetActive(true);
            btnLabel.color = (Color)new Color32(0x85, 0x89, 0x94, 0xFF);
            // Locked labels move to x = 8 and unlocked ones to x = 0; y is kept and z is set to 1.
            btnLabel.transform.localPosition = new Vector3(8, btnLabel.transform.localPosition.y, 1);
        }
        else
        {
            lockSprite.SetActive(false);
            btnLabel.color = (Color)new Color32(0x84, 0xA2, 0xD6, 0xFF);
            btnLabel.transform.localPosition = new Vector3(0, btnLabel.transform.localPosition.y, 1);
        }
    }
}
