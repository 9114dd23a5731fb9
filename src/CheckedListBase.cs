/*
 * A single-selection list built on ListBase. It keeps one checked value, marks the matching item,
 * calls OnDetailClick when the selection changes, and moves the selection to a neighbour when the
 * checked value is removed.
 */
using System;
using UnityEngine;

public class CheckedListBase<T> : ListBase<T>
{
	T checkedValue = default(T);

	/// <summary>
	/// Setting this scrolls the value into view first, then checks it.
	/// </summary>
	public T CheckedValue
	{
		set
		{
			DoBeforeChecked(value);
			SetChecked(value);
		}
		get
		{
			return this.checkedValue;
		}
	}

	void DoBeforeChecked(T value)
	{
		// FindIndex falls back to 0, so a value that is absent scrolls to the first row.
		int index = FindIndex(value);

		//  如果遗落，移动到可见区域内，并定位
		if(!this.IsVisible(value))
		{
			this.UpdatePosition(index);
			this.Reposition();
		}
	}

	void SetChecked(T val)
	{
		// Nothing happens when the same value is set again, so OnDetailClick fires only on a real
		// change.
		if(checkedValue == null || !checkedValue.Equals(val))
		{
			for(int i = 0; i < Items.Length; i++)
			{
                CheckedItemBase<T> script = LocalUtils.Utils.FindInParents<CheckedItemBase<T>>(Items[i]); 
				if(script.Value.Equals(val))
				{
					script.Checked = true;
				}else
				{
					script.Checked = false;
				}
			}
			
			checkedValue = val;
			
			if(OnDetailClick != null && checkedValue != null)
			{
				OnDetailClick(checkedValue);
			}
		}
	}

	/// <summary>
	/// Clicking an item that is already checked does nothing; clicking an unchecked one selects it.
	/// </summary>
	protected override void DoOnDetailClick(ListItemBase<T> script)
	{
		if(script is CheckedItemBase<T>)
		{
			CheckedItemBase<T> checkItem = (CheckedItemBase<T>)script;
			if(!checkItem.Checked)
			{
				SetChecked(checkItem.Value);
			}
		}
	}

	protected override void BindValue(T val, GameObject obj)
	{
		base.BindValue(val, obj);

		CheckedItemBase<T> item = obj.GetComponent<CheckedItemBase<T>>();
		// Each bound row gets its check state from checkedValue, so it matches the current
		// selection.
		if(val.Equals(checkedValue))
		{
			item.Checked = true;
		}else
		{
			item.Checked = false;
		}
	}

	/// <summary>
	/// Moves the selection to the next value, or to the previous one if the removed value is last.
	/// With three values, removing index 0 or 2 selects index 1, and removing index 1 selects index
	/// 2.
	/// </summary>
	protected override void BeforeRemove (T val)
	{
		if(checkedValue != null && checkedValue.Equals(val))
		{
			int indexCur = 0;
			
			for(int i = 0; i < dataValues.Length; i++)
			{
				T dataVal = dataValues[i];
				if(dataVal.Equals(val))
				{
					indexCur = i;
					break;
				}
			}
			
			if(indexCur >= dataValues.Length - 1)
			{
				if(indexCur > 0)
				{
					indexCur -= 1;
				}else
				{
					indexCur = 0;
				}
			}else
			{
				indexCur += 1;
			}
			
			if(indexCur < dataValues.Length)
			{
				this.checkedValue = dataValues[indexCur];
			}else
			{
				this.checkedValue = default(T);
			}
		}
	}
	
	/// <summary>
	/// Returns 0 when the value is absent, which cannot be told apart from a match at index 0.
	/// </summary>
	int FindIndex(T val)
	{
		for(int i = 0; i < dataValues.Length; i++)
		{
			T dataVal = dataValues[i];
			if(dataVal.Equals(val))
			{
				return i;
			}
		}
		return 0;
	}
}
