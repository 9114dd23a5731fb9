/*
 * Base list cell that holds one value and redraws through DoBindValue whenever the value is
 * assigned. It also exposes click wrappers and a localized button title for ListBase to use.
 */
using LocalUtils;
using UnityEngine;

public class ListItemBase<T> : MonoBehaviour
{
    /// <summary>
    /// 值
    /// </summary>
    private T val;
    /// <summary>
    /// 详情点击控件
    /// </summary>
    public OnClickWrapper onDetailClick;
    /// <summary>
    /// 按钮点击
    /// </summary>
    public OnClickWrapper onBtnClick;
    /// <summary>
    /// 按钮文字
    /// </summary>
    public UILabel btnLabel;

    /// <summary>
    /// Both click gates return true by default; subclasses override them to block clicks.
    /// </summary>
    public virtual bool CanClickDetail()
    {
        return true;
    }

    public virtual bool CanClickBtn()
    {
        return true;
    }

    /// <summary>
    /// The value is a localization key: the label shows Localization's text for it, not the key
    /// itself.
    /// </summary>
    public string BtnTitle
    {
        set
        {
            Localization local = Localization.instance;
            btnLabel.text = local.Get(value);
        }
    }

    /// <summary>
    /// Each assignment calls DoBindValue, even when the same value is assigned again, so rebinding
    /// forces a redraw.
    /// </summary>
    public T Value
    {
        get
        {
            return val;
        }
        set
        {
            val = value;
            DoBindValue(val);
        }
    }

    protected virtual void DoBindValue(T val)
    {
    }
}
