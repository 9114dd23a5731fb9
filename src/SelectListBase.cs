/*
 * Adds selection on top of ScrollList. BindValue wires each item's click and check wrappers to
 * this list and restores the item's checked and enabled state from checkedValue. Single mode
 * (IsMultiply off, or MaxCount 1) keeps at most one value. Multiple mode caps the selection at
 * MaxCount, where zero or less means no cap. InitUpdateList clears the selection on every rebuild,
 * including those made by Add and Remove.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LocalUtils;

public class SelectListBase<T> : ScrollList<T> {


	Action<T> onItemClick;

	Action<T> onCheckClick;

	bool isMultiply;

	int maxCount;

	protected bool enableChecked = false;

	protected List<T> checkedValue = new List<T>();

	public bool EnableChecked{
		get{
			return enableChecked;
		}
	}

	public bool IsMultiply{
		get{
			return isMultiply;
		}
		set{
			isMultiply = value;
		}
	}

	public int MaxCount{
		get{
			return maxCount;
		}
		set{
			maxCount = value;
		}
	}

	public T[] CheckedValue{
		get{
			return checkedValue.ToArray();
		}
	}



	/// <summary>
	/// Selects val from code. Single mode replaces the selection and re-marks every item. Multiple
	/// mode marks the first item holding val and adds val even if no item holds it, so it shows
	/// checked when bound later. At the cap it logs an error and changes nothing.
	/// </summary>
	public void SetChecked(T val){
		if(!isMultiply || maxCount == 1){ 
			// single
			checkedValue.Clear();
			checkedValue.Add(val);
			for(int i=0;i<Items.Length;i++){
				var t = Items[i].FindInParents<SelectItemBase<T>>();
				if(IsCheckedValue(t.Value)){
					t.Checked = true ;
				}else{
					t.Checked = false ;
				}
			}

		}else{
 			// multiply
			if(checkedValue.Count < maxCount || maxCount <= 0){
				
				for(int i=0;i<Items.Length;i++){
					var t = Items[i].FindInParents<SelectItemBase<T>>();
					if(t.Value.Equals(val)){
						t.Checked = true;
						break;
					}
				}
				checkedValue.Add(val);
				UpdateCheckStatus();
				
			}else{
				Debug.LogError("selectCount > maxCount");
				return;
			}
		}
	}
	
	/// <summary>
	/// Once MaxCount values are checked (with MaxCount above 0), unchecked items are disabled while
	/// checked ones stay enabled so they can be unchecked; for example, MaxCount 3 with 3 checked.
	/// </summary>
	protected virtual void UpdateCheckStatus(){
		enableChecked = checkedValue.Count >= maxCount && maxCount > 0 ? false : true;
		for(int i=0;i<Items.Length;i++){
			var t = Items[i].FindInParents<SelectItemBase<T>>();
			if(IsCheckedValue(t.Value)){
				t.EnableChecked = true;
			}else{
				t.EnableChecked = enableChecked;
			}
		}
	}

	protected virtual bool IsCheckedValue(T val){
		for(int i=0;i<checkedValue.Count;i++){
			if(checkedValue[i].Equals(val)){
				return true;
			}
		}

		return false;
	}

	protected override void InitUpdateList(){

		checkedValue.Clear();
		enableChecked = true;


	}

	public Action<T> OnItemClick{
		get{
			return onItemClick;
		}
		set{
			onItemClick = value;
		}
	}

	public Action<T> OnCheckClick{
		get{
			return onCheckClick;
		}
		set{
			onCheckClick = value;
		}
	}

	protected virtual void DoOnClick(SelectItemBase<T> script){
		if(onItemClick != null){
			onItemClick(script.Value);
		}
	}

	void OnClick(GameObject sender){
		var script = sender.FindInParents<SelectItemBase<T>>();

		DoOnClick(script);
	}

	/// <summary>
	/// Toggles the clicked item. In multiple mode, a check at the cap is ignored without calling
	/// onCheckClick; an uncheck removes the first equal value and re-enables the items.
	/// </summary>
	protected virtual void DoOnCheck(SelectItemBase<T> script){
		var preChecked = script.Checked;

		var nextChecked = !preChecked;

		var ins = script.gameObject;

		if(!isMultiply || maxCount == 1){ 

			script.Checked = nextChecked;
			// single
			for(int i=0;i<this.Items.Length ;i++){
				if(ins != Items[i]){
					var t = Items[i].FindInParents<SelectItemBase<T>>();
					t.Checked = false;
				}
			}

			checkedValue.Clear();
			if(nextChecked ){
				checkedValue.Add(script.Value);
			}

			if(onCheckClick != null){
				onCheckClick(script.Value);
			}

		}else{
			// multiply
			if(nextChecked){
				if(checkedValue.Count < maxCount || maxCount <= 0){
					script.Checked = nextChecked;

					checkedValue.Add(script.Value);

					if(onCheckClick !=null){
						onCheckClick(script.Value);
					}

					UpdateCheckStatus();
				}
				return;
			}

			if(!nextChecked){
				script.Checked = nextChecked;

				var bc = checkedValue.Remove(script.Value);
				
				if(onCheckClick !=null){
					onCheckClick(script.Value);
				}

				UpdateCheckStatus();
			}
		}

	}


	void OnChecked(GameObject sender){
		var script = sender.FindInParents<SelectItemBase<T>>();

		DoOnCheck(script);


			
	}

	/// <summary>
	/// Runs for every bind, recycled objects included, so the checked and enabled state comes from
	/// checkedValue rather than from what the object showed before.
	/// </summary>
	protected override void BindValue(T val, GameObject obj){
		var sc = obj.GetComponent<SelectItemBase<T>>();


		if(sc.onChecked != null){
			sc.onChecked.onClick = OnChecked;
		}

		if(sc.OnClick != null){
			sc.OnClick.onClick = OnClick;
		}

		sc.Value = val;

		if(IsCheckedValue(val)){
			sc.Checked = true;
			sc.EnableChecked = true;
		}else{
			sc.Checked = false;
			sc.EnableChecked = enableChecked;
		}

	}



}
