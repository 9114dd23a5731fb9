/*
 * Fills one chat row from a ChatDetail. Awake takes the labels and sprites by fixed index from
 * container components, so the container order must match these assignments. BindValue then sets
 * the text, the head sprite, the VIP badges and the width limits.
 */
using UnityEngine;

public class ChatRowProp:MonoBehaviour
{
	public UILabel content;
	public UILabel sender; // name of sender
	public UISprite vipIcon;
	public UISprite viplevel;
	public UISprite background; // image
	public UISprite logo; //wujiang logo
	
	void Awake()
	{
		var labels = GetComponent<UILabelContainer>().labels;
		var sprites = GetComponent<UISpriteContainer>().sprites;
		
		content = labels[0];
		sender = labels[1];
		vipIcon = sprites[0];
		viplevel = sprites[1];
		background = sprites[2];
		logo = sprites[3];
	}
	
	public void BindValue (ChatDetail detail, bool isMySpeak)
	{
		sender.text = detail.sender;
		content.text = detail.context;
		// A null or empty texture name falls back to a fixed default sprite.
		if(!string.IsNullOrEmpty(detail.textureName)) {
			AtlasHelper.BindDropSprite(logo, detail.textureName);
		} else {
			AtlasHelper.BindDropSprite(logo, "wujiang_qxjg2");
		}
		if(detail.vip > 0)
		{
			vipIcon.gameObject.SetActive(true);
			viplevel.gameObject.SetActive(true);
			// The sprite name ends with the VIP level, so vip 3 appends "3".
			viplevel.spriteName = "ui_com_vip_wenzi" + detail.vip;
			viplevel.MakePixelPerfect();
		}
		else
		{
			vipIcon.gameObject.SetActive(false);
			viplevel.gameObject.SetActive(false);
		}

		if(isMySpeak)
		{
			// A label wider than 440 is capped at 440 and grows in height instead.
			if(content.width>440) {
				content.overflowMethod = UILabel.Overflow.ResizeHeight;
				content.width = 440;
				content.pivot = UIWidget.Pivot.TopLeft;
			}
			UIRect.AnchorPoint abpoint = background.leftAnchor;
			// Uses the width after capping, so a width of 300 gives -400 and the lowest value is
			// -540.
			abpoint.absolute = -(100 + content.width);
		}
		else
		{
			if(content.width>440) {
				content.overflowMethod = UILabel.Overflow.ResizeHeight;
				content.width = 440;
			}
		}
	}
}
