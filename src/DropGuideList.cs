/*
 * Builds a list of DropSourceItem rows from the "ui_item_dropguide" prefab, with dropGuideItem
 * components.
 */
using UnityEngine;
using System;
using DG.Tweening;
using MyCompany.Common;

public class DropGuideList : ListBase<DropSourceItem>
{
	protected override string PrefabName
	{
		get { return "ui_item_dropguide"; }
	}

	protected override Type ItemType
	{
		get{ return typeof(dropGuideItem); }
	}
}
