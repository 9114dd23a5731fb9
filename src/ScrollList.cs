/*
 * Recycling scroll list over an NGUI UIGrid: it creates only enough item objects for the rows that
 * fit the view plus bufferCount extra rows, then moves them from one end to the other and rebinds
 * them to new data as the view scrolls. UpdateList pads the data if asked, measures the view,
 * picks the object count and calls UpdatePosition. UpdatePosition places the objects from
 * startIndex and hides the leading ones so the requested index shows first. The scroll view's
 * onMove runs OnDrag, which uses CheckDirect and the visibility of the objects around startShow to
 * choose MoveForward or MoveBack. Subclasses supply the prefab, the component type and BindValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ScrollList<T> : MonoBehaviour {


	public UIGrid	grid;

	/// <summary>
	/// Extra rows, or extra cells when maxPerLine is 0, created beyond those that fit the view, so
	/// objects can be moved before they come into sight.
	/// </summary>
	public const int bufferCount = 2;

	/// <summary>
	/// Live item objects in data order: items[k] is bound to dataValues[startIndex + k], and
	/// MoveForward and MoveBack rotate the list to keep this true.
	/// </summary>
	protected List<GameObject> items = new List<GameObject>();

	protected T[] 	dataValues;

	/// <summary>
	/// Data index bound to items[0].
	/// </summary>
	protected int 	startIndex;

	/// <summary>
	/// First data index treated as on screen; CheckDirect moves it as objects enter or leave the
	/// view.
	/// </summary>
	private int startShow ;

	/// <summary>
	/// Number of item objects, from CalcCount.
	/// </summary>
	private int count;

	/// <summary>
	/// Cells (maxPerLine 0) or lines that fit the view, set by CalcRows and read by CalcCount and
	/// UpdateList.
	/// </summary>
	private int cnt;

	/// <summary>
	/// Outcome of one CheckDirect step.
	/// </summary>
	public enum DragDirect{
		Forward,
		Back,
		None,
	}

	void Awake(){
	}


	protected virtual void Init(){
		// Takes the first UIGrid among the children, inactive ones included; with no UIGrid the
		// [0] index throws.
		grid = GetComponentsInChildren<UIGrid>(true)[0];
	}

	public T[] Data{
		get{
			return dataValues;
		}
	}

	/// <summary>
	/// A new array on each call, in the same order as items.
	/// </summary>
	public GameObject[] Items{
		get{
			return items.ToArray();
		}
	}

 	/// <summary>
 	/// Rounds the view size over the cell size up, so a partly visible cell counts. With maxPerLine
 	/// set, a Horizontal grid counts rows by height and a Vertical grid counts columns by width.
 	/// Example: view height 500 and cellHeight 120 give ceil(4.17) = 5.
 	/// </summary>
 	int CalcRows(){

		cnt = 0;					 
		
		var viewSize = grid.Panel.GetViewSize();
		if(grid.maxPerLine == 0){
			if(grid.arrangement == UIGrid.Arrangement.Horizontal){
				cnt = Mathf.CeilToInt( viewSize.x / grid.cellWidth);
			}else{
				cnt = Mathf.CeilToInt( viewSize.y / grid.cellHeight);
			}
		}else{
			if(grid.arrangement == UIGrid.Arrangement.Horizontal){
				cnt = Mathf.CeilToInt( viewSize.y / grid.cellHeight) ;
			}else{
				cnt = Mathf.CeilToInt( viewSize.x / grid.cellWidth) ;
			}
		}

		return cnt;


	}

	/// <summary>
	/// Objects needed: cnt + bufferCount lines, times maxPerLine when it is set, but never more
	/// than the data length. Example: cnt 5 and maxPerLine 3 give 21, or 10 if there are only 10
	/// values.
	/// </summary>
	int CalcCount(){
		int count;
		if(grid.maxPerLine == 0){
			count = cnt + bufferCount ;
		}else{
			count = (cnt + bufferCount) *grid.maxPerLine ;
		}

		var total = dataValues.Length;
		if(total > count){
			return count;
		}else{
			return total;
		}
	}

	/// <summary>
	/// Hook run at the start of each rebuild, before dataValues is replaced.
	/// </summary>
	protected virtual void InitUpdateList(){
	}

	// 设置 startIndex startShow 
	int ResetStart(int index){

		// Returns how many leading objects start hidden, which Move then shifts out of view. Below
		// bufferCount nothing is hidden; in the middle startIndex is index - bufferCount and one
		// object is hidden; near the end the window is pinned to the last count values. Example:
		// 20 values, count 7, index 5 give startIndex 3, startShow 4, hideCount 1; index 18 gives
		// 13, 15, 2.
		int hideCount=0;
		var total = dataValues.Length;
		if(total > count){
			if(index > bufferCount - 1){
				if(index - bufferCount + count > total){
					if(total - index <= count - bufferCount ){
						startIndex = total - count;
						startShow = startIndex + bufferCount;
						hideCount = 2;
					}else{
						startIndex = total - count;
						startShow = index - bufferCount;
						hideCount = startShow - startIndex;
					}
				}else{
					startIndex = index - bufferCount;
					startShow = index - bufferCount + 1;
					hideCount = 1;
				}
			}else{
				startIndex = 0;
				startShow = 0;
			}
		}else{
			// Here count equals the data length because CalcCount caps it, so the list starts at
			// the first value with nothing hidden.
			if(count > total && index > bufferCount - 1 ){
				startIndex = 0;
				if(index < count - total){
					startShow = index - 1;
				}else{
					startShow = count - total;
				}
				
				hideCount = startShow - startIndex;
			}else{
				startIndex = 0;
				startShow = 0;
			}

		}

		// In a grid, startIndex is rounded down to a line start so lines stay aligned, and the
		// values between it and startShow are added to the hidden count. Example: maxPerLine 3,
		// startIndex 7 and startShow 8 give startIndex 6 and hideCount 2.
		if(grid.maxPerLine != 0 ){
			startIndex = (startIndex /grid.maxPerLine) * grid.maxPerLine;
			hideCount = startShow - startIndex;
		}


		return hideCount;
	}

	/// <summary>
	/// Shifts every object back by hideCount cells, so slot hideCount takes slot 0's place. In a
	/// grid only whole lines count (hideCount / maxPerLine), so 2 hidden cells with maxPerLine 3
	/// shift nothing.
	/// </summary>
	void Move(int hideCount){
		for(int i=0;i<items.Count;i++){
			var pos = items[i].transform.localPosition;

			if(grid.maxPerLine == 0){
				if(grid.arrangement == UIGrid.Arrangement.Horizontal){
					items[i].transform.localPosition = new Vector3(pos.x - grid.cellWidth *hideCount,pos.y,pos.z);
				}else{
					items[i].transform.localPosition = new Vector3(pos.x,pos.y + grid.cellHeight *hideCount,pos.z);
				}
			}else{
				var dc = hideCount / grid.maxPerLine;
				if(grid.arrangement == UIGrid.Arrangement.Vertical){

					items[i].transform.localPosition = new Vector3(pos.x - grid.cellWidth *dc,pos.y,pos.z);
				}else{
					items[i].transform.localPosition = new Vector3(pos.x,pos.y + grid.cellHeight *dc,pos.z);
				}	
			}
		}
	}


	/// <summary>
	/// Value used to pad the data when AddEmptyIfNotFull is true; default(T) unless overridden.
	/// </summary>
	protected virtual T CreateEmptyItem(){
		return default(T);
	}


	/// <summary>
	/// Runs Init first. When AddEmptyIfNotFull is true, it appends padding values to the caller's
	/// own list, then copies the list to an array and rebuilds at index.
	/// </summary>
	public void UpdateList(List<T> vals ,int index = 0){

		Init();
		
		int cnt = 0;
		
		// Cells or lines per view, rounded to the nearest whole number here rather than up as in
		// CalcRows; used only for padding.
		var viewSize = grid.Panel.GetViewSize();
		if(grid.maxPerLine == 0){
			if(grid.arrangement == UIGrid.Arrangement.Horizontal){
				cnt = Mathf.RoundToInt( viewSize.x / grid.cellWidth);
			}else{
				cnt = Mathf.RoundToInt( viewSize.y / grid.cellHeight);
			}
		}else{
			if(grid.arrangement == UIGrid.Arrangement.Horizontal){
				cnt = Mathf.RoundToInt( viewSize.y / grid.cellHeight) ;
			}else{
				cnt = Mathf.RoundToInt( viewSize.x / grid.cellWidth) ;
			}
		}

		// Pads to a full view when the data is short, otherwise to a whole last line. Example:
		// maxPerLine 4, 2 lines per view and 10 values: 10 is not below 8 and 10 % 4 = 2, so 2
		// empty values make 12.
		if(AddEmptyIfNotFull){
			int iniCount = cnt * (grid.maxPerLine == 0 ? 1 : grid.maxPerLine);
			if(vals.Count < iniCount){
				var v = vals.Count;
				for(int i=v;i<iniCount;i++){
					T ins = CreateEmptyItem();
					vals.Add(ins);
				}
			}else{
				var mp = grid.maxPerLine == 0 ? 1 : grid.maxPerLine;
				var lt = vals.Count % mp;
				if(lt != 0){
					int s = mp - lt;
					for(int i=0;i<s ;i++){
						T ins = CreateEmptyItem();
						vals.Add(ins);
					}
				}
			}
		}
		
		UpdateList(vals.ToArray() ,index);
	}


	/// <summary>
	/// Rebuild from an array; Add and Remove call this overload directly, so they skip Init and
	/// padding.
	/// </summary>
	void UpdateList(T[] vals ,int index = 0) {

		 
		grid.hideInactive = true;
		
		InitUpdateList();

		dataValues = vals;

		grid.ScrollView.onMove = OnDrag;
		
		// CalcRows sets the field cnt, so it must run before CalcCount and before the drag check
		// below, which read it.
		var rowCount = CalcRows();
		 
		count = CalcCount();
		
		// Dragging is turned off when the cells that fit the view already cover every value.
		grid.ScrollView.disableDragIfFits =  ( (cnt *  (grid.maxPerLine == 0 ? 1 : grid.maxPerLine)) >= dataValues.Length) ;
		
		UpdatePosition(index) ;
		
        
	}

	 

	/// <summary>
	/// Order matters: ResetStart fixes startIndex, ClearRedundant recycles the children past count,
	/// slots 0 to count - 1 are filled from startIndex with the first hideCount inactive, and Move
	/// shifts them last.
	/// </summary>
	protected void UpdatePosition(int index){
		int hideCount;
		hideCount = ResetStart( index);
		
		ClearRedundant(count);
		
		items.Clear();

		int hc = 0;
		for(int i=startIndex;i<startIndex + count;i++){
			if(hc < hideCount){
				hc ++;
				UpdateValue(dataValues[i] ,i - startIndex ,false);
			}else{

				UpdateValue(dataValues[i] ,i - startIndex);
			}
		}
		

		Move(hideCount);
	}


	/// <summary>
	/// Resets the scroll view offset and lays the grid out again; Add and Remove call this after
	/// rebuilding.
	/// </summary>
	public void Reposition(){
		grid.ScrollView.ResetPosition();
		grid.Reposition();	
	}

	/// <summary>
	/// Walks from the last child down, so detaching one does not change the indices still to visit.
	/// Each surplus child gets its position and scale reset before going back to the ObjectCache,
	/// and is unparented so childCount drops.
	/// </summary>
	void ClearRedundant(int count){
		var obc = SingletonBehaviour<ObjectCache>.instance;		
		if(grid.transform.childCount > count ){

			for(int i=grid.transform.childCount -1;i>=count;i--){
				var childObj = grid.transform.GetChild(i);
                childObj.localPosition = Vector3.zero;
                childObj.localScale = Vector3.one;
                obc.Recycle(childObj.gameObject);
                childObj.parent = null;
			}
		}


	}
	
	protected virtual string PrefabName{
		get{
			return string.Empty;
		}
	}

	protected virtual bool AddEmptyIfNotFull{
		get{
			return false;
		}
	}

	protected virtual Type ItemType{
		get{
			return typeof(MonoBehaviour);
		}
	}

	/// <summary>
	/// Reuses the grid child at slot index, or creates one from the ObjectCache prefab and adds
	/// ItemType if the prefab lacks it. Slots are filled in order after ClearRedundant, so a new
	/// child lands at the matching sibling index.
	/// </summary>
	void UpdateValue(T val ,int index , bool show = true){
		grid.hideInactive = true;

		Transform bg = null;

		if(grid.transform.childCount  > index){
			bg = grid.transform.GetChild(index);
		}

		if(bg == null){	
			var go = SingletonBehaviour<ObjectCache>.instance.CreateObject(PrefabName, true) as GameObject;
			var _bg = go.GetComponent(ItemType);

			if(_bg == null){
				go.AddComponent(ItemType);
			}
			go.SetActive(false);
			go.transform.parent = grid.transform;
			bg = go.transform;
		}

		if(grid.maxPerLine == 0){
			if(grid.arrangement == UIGrid.Arrangement.Horizontal){
				bg.localPosition = new Vector3(index *grid.cellWidth,0,0);
			}else{
				bg.localPosition = new Vector3(0 ,-index * grid.cellHeight,0);
			}
		}else{
			// Grid slot: v is the line and h the place in that line. A Horizontal grid centres
			// each row on x; for example, maxPerLine 3, cellWidth 100 and slot 4 give v 1, h 1, x
			// = -100 + 100 = 0 and y = -cellHeight. A Vertical grid centres each column on y.
			var v = index / grid.maxPerLine;
			var h = index % grid.maxPerLine;

			if(grid.arrangement == UIGrid.Arrangement.Horizontal){
				bg.localPosition = new Vector3( - ((grid.maxPerLine - 1) *grid.cellWidth)/2 + h * grid.cellWidth , - v* grid.cellHeight,0);
			}else{
				bg.localPosition = new Vector3( v * grid.cellWidth , (grid.maxPerLine - 1)* grid.cellHeight/2 - h * grid.cellHeight,0);
			}
		}
		bg.localRotation = Quaternion.Euler(Vector3.zero);
		bg.localScale = Vector3.one;
		NGUITools.SetLayer(bg.gameObject ,grid.gameObject.layer );

		// Appended in slot order, so items follows data order from startIndex.
		items.Add(bg.gameObject);

		BindValue(val ,bg.gameObject);

		// Activation comes after BindValue, so hidden leading objects are still bound.
		bg.gameObject.SetActive(show);
		
		MarkChangedHelper.MarkChanged(bg.gameObject  );
	}

	protected virtual void BindValue(T val ,GameObject obj){
	}
	

	/// <summary>
	/// Maps an item object back to its value through its place in items; gives default(T) for
	/// objects not in the list.
	/// </summary>
	protected T FetchValue(GameObject obj){
		var index = items.IndexOf(obj);

		if(index < 0){
			return default(T);
		}

		return dataValues[startIndex + index];

	}


		
	/// <summary>
	/// Recycling is needed only when some values have no object.
	/// </summary>
	void OnDrag( ){
		if(dataValues.Length <= count){
			return;	
		}
		
		var dragDirect = CheckDirect();

		if(dragDirect == DragDirect.Forward){
			MoveForward();

		}else if(dragDirect == DragDirect.Back){
			
			MoveBack();
		}

	}
	
	

	/// <summary>
	/// Takes one step per call. It first checks whether the object before startShow (a line back in
	/// a grid) came into view, and if so moves startShow back; otherwise it checks whether the
	/// object at startShow left the view, and if so moves startShow forward.
	/// </summary>
	DragDirect CheckDirect(){
		DragDirect dragDirect = DragDirect.None;

		if(startShow > startIndex ){
			if(grid.maxPerLine == 0){
				if(IsVisible(items[startShow -1 - startIndex])){
					startShow --;
					dragDirect = DragDirect.Back;
				}
			}else{
				if(startShow - grid.maxPerLine -startIndex >= 0 ){
					if(IsVisible(items[startShow - grid.maxPerLine -startIndex])){
						startShow -= grid.maxPerLine;
						dragDirect = DragDirect.Back;
					}
				}
			}
		}

		if(dragDirect == DragDirect.None){
			if(grid.maxPerLine == 0){
				if(!IsVisible(items[startShow - startIndex])){
					startShow ++;
					dragDirect = DragDirect.Forward;
				}
			}else{
				if(startShow - startIndex < count){
					if(!IsVisible(items[startShow - startIndex])){
						startShow += grid.maxPerLine;
						dragDirect = DragDirect.Forward;
					}
				}
			}
		}
		return dragDirect;
	}

	/// <summary>
	/// Recycles from the front once more than one object (or line) before startShow has scrolled
	/// out and values remain past the last object. The first object jumps count cells past the end,
	/// is bound to dataValues[startIndex + count], and startIndex grows. Example: count 7 and
	/// startIndex 3: value 3's object moves 7 cells and shows value 10, and startIndex becomes 4.
	/// </summary>
	void MoveForward(){
		if(grid.maxPerLine == 0){
			if(startShow - startIndex > 1  && startIndex + count < dataValues.Length){
				var obj = items[0];
				items.RemoveAt(0);
				
				var pos = obj.transform.localPosition;
				if(grid.arrangement == UIGrid.Arrangement.Horizontal){
					pos = new Vector3(pos.x + count * grid.cellWidth ,pos.y,pos.z);
				}else{
					pos = new Vector3(pos.x,pos.y - count * grid.cellHeight,pos.z);
				}
				obj.transform.localPosition = pos;
				items.Add(obj);
				BindValue(dataValues[startIndex + count ],obj);
				obj.SetActive(true);
				MarkChangedHelper.MarkChanged(obj);
				
				
				startIndex ++;
			}
		}else{
			// 第一行或着第二行不够显示成整行后开始前进
			if( (startShow - startIndex > 1 * grid.maxPerLine ) && (startIndex + count < dataValues.Length )){

				// tp is one line, or only the values that remain when fewer are left; each object
				// jumps t = count / maxPerLine lines. Example: maxPerLine 3, count 21, startIndex
				// 6 and 29 values: 30 is not below 29, so 2 objects move 7 lines and show values
				// 27 and 28.
				int tp = 0;
				if(startIndex + count + grid.maxPerLine <  dataValues.Length){
					tp = grid.maxPerLine;
				}else{
					tp = dataValues.Length - ( startIndex + count );
				}

				int t = count / grid.maxPerLine;
				for(int i=0;i<tp ;i++){
					var obj = items[0];
					items.RemoveAt(0);
					
					var pos = obj.transform.localPosition;
					if(grid.arrangement == UIGrid.Arrangement.Vertical){
					pos = new Vector3(pos.x + t * grid.cellWidth ,pos.y ,pos.z);
					}else{
						pos = new Vector3(pos.x,pos.y - t * grid.cellHeight,pos.z);
					}
					
					obj.transform.localPosition = pos;
					items.Add(obj);
					BindValue(dataValues[startIndex + count ],obj);
					obj.SetActive(true);
					MarkChangedHelper.MarkChanged(obj);
					
					  
					startIndex ++;
				}
			}


		}
	}


	/// <summary>
	/// Mirror of MoveForward: once no object before startShow remains and values exist before
	/// startIndex, the last object jumps count cells back, is bound to dataValues[startIndex - 1]
	/// and is inserted at the front.
	/// </summary>
	void MoveBack(){
		if(grid.maxPerLine == 0){
			if( (startShow - startIndex < 1 ) && (startIndex > 0)){
				var obj = items[items.Count-1];
				items.RemoveAt(items.Count -1);
				
				var pos = obj.transform.localPosition;
				
				if(grid.arrangement == UIGrid.Arrangement.Horizontal){
					pos = new Vector3(pos.x - count * grid.cellWidth ,pos.y,pos.z);
				}else{
					pos = new Vector3(pos.x,pos.y + count *  grid.cellHeight,pos.z);
				}
				obj.transform.localPosition = pos;
				
				items.Insert(0 ,obj);
				BindValue(dataValues[startIndex - 1 ],obj);
				obj.SetActive(true);
				MarkChangedHelper.MarkChanged(obj);
				startIndex --;
			}
		}else{
			if( (startShow - startIndex < 1 * grid.maxPerLine ) && (startIndex > 0)){

				// A startIndex off a line start comes from a partial MoveForward step, so only
				// startIndex % maxPerLine objects move back to realign it. Example: startIndex 8
				// with maxPerLine 3 moves 2 objects and returns to 6.
				int tp = 0;
				if(startIndex % grid.maxPerLine ==0){
					tp = grid.maxPerLine;
				}else{
					tp = startIndex % grid.maxPerLine;
				}
				var t = count / grid.maxPerLine;
				for(int i=0;i<tp ;i++){
					var obj = items[items.Count-1];
					items.RemoveAt(items.Count -1);
					
					var pos = obj.transform.localPosition;
					
					if(grid.arrangement == UIGrid.Arrangement.Vertical){
					pos = new Vector3(pos.x - t * grid.cellWidth ,pos.y,pos.z);
					}else{
						pos = new Vector3(pos.x,pos.y + t *  grid.cellHeight,pos.z);
					}
					obj.transform.localPosition = pos;
					
					items.Insert(0 ,obj);
					BindValue(dataValues[startIndex - 1 ],obj);
					obj.SetActive(true);
					MarkChangedHelper.MarkChanged(obj);
					startIndex --;
				}
			}
		}


	}


	

	/// <summary>
	/// Activates an inactive object before testing, so hidden leading objects become active once
	/// checked; returns true when the panel shows any UIWidget under the object.
	/// </summary>
	protected bool IsVisible(GameObject obj){
		
		if( !obj.activeInHierarchy){
			obj.SetActive(true);
		}

		var widgets = obj.GetComponentsInChildren<UIWidget>(true);

		var panel = grid.Panel;
		
		foreach(var wd in widgets){
			if(panel.IsVisible(wd)){
				return true;
			}
		}
		return false;

	}
	
	protected virtual void BeforeRemove(T val){}

	/// <summary>
	/// Removes every value equal to val and steps startShow back one if it now lies past the end.
	/// It then rebuilds at startShow, which also runs InitUpdateList.
	/// </summary>
	public void Remove(T val){
		BeforeRemove(val);

		var newVals = new List<T>();


		for(int i=0;i<dataValues.Length;i++){
			if( !dataValues[i].Equals(val)){
				newVals.Add(dataValues[i]);
			}
		}

		dataValues = newVals.ToArray();
		

		if(startShow >= dataValues.Length){
			startShow -- ;
		}
		
		UpdateList(dataValues ,startShow);
		Reposition();
	}


	/// <summary>
	/// Appends val, then rebuilds at startShow and lays the list out again before AfterAdd runs.
	/// </summary>
	public void Add(T val){
		var newVals = new List<T>();


		for(int i=0;i<dataValues.Length;i++){
			newVals.Add(dataValues[i]);
		}
		newVals.Add(val);

		dataValues = newVals.ToArray();
		UpdateList(dataValues, startShow);
		Reposition();
		AfterAdd(val);
	}

	protected virtual void AfterAdd(T val){}

}
