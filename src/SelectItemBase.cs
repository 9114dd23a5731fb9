/*
 * Item component for a selectable entry: setting Value stores it and calls the DoBindValue hook,
 * Checked mirrors whether checkObj is active, and EnableChecked mirrors whether the button is
 * enabled.
 */
using UnityEngine;

public class SelectItemBase<T> : MonoBehaviour {

	public OnClickWrapper onChecked;
	public OnClickWrapper OnClick;

	public GameObject checkObj;

	public UIButton btn;
	T val = default(T);

	public T Value{
		get{
			return val;
		}
		set{
			val = value;
			DoBindValue(val);
		}
	}

	protected virtual void DoBindValue(T val){}

	public bool EnableChecked{
		get{
			return btn.isEnabled;
		}
		set{
			btn.isEnabled = value;
		}
	}

	public bool Checked{
		get{
			return checkObj.activeSelf;
		}
		set{
			checkObj.SetActive(value);
		}
	}


}
