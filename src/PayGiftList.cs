/*
 * Makes a pay-gift list that builds each row from the "ui_item_paygift" prefab, using
 * PayGiftItemProp.
 */
using System;

public class PayGiftList : ListBase<PayGift>
{
    protected override string PrefabName
    {
        get { return "ui_item_paygift"; }
    }

    protected override Type ItemType
    {
        get { return typeof(PayGiftItemProp); }
    }
}
