/// <summary>
/// Pairs a FightSoulItem with a selection flag, starting unchecked and with no item.
/// </summary>
public class CheckedFightSoulItem {
	public bool isChecked;
	public FightSoulItem soulItem;

	public CheckedFightSoulItem() {
		this.isChecked = false;
		this.soulItem = null;
	}
}
