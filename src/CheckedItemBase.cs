/*
 * A list item whose checked state lives in checkObj's active flag, with afterCheck as the hook for
 * subclasses.
 */
using UnityEngine;

public class CheckedItemBase<T> : ListItemBase<T>
{
	public GameObject checkObj;

	public bool Checked
	{
		set
		{
			if(checkObj != null)
			{
				checkObj.SetActive(value);
				afterCheck(value);
			}
		}
		get
		{
			if(checkObj == null)
				return false;
			return checkObj.activeSelf;
		}
	}

	protected virtual void afterCheck(bool isChecked)
	{
	}
}
