/*
 * Routes messages by key to subscribed callbacks inside one component. Subscribe and Unsubscribe
 * edit a list of callbacks for each message key, and Broadcast calls each callback in a key's list
 * with one object argument. Awake sets the static instance and creates the dictionary, so these
 * methods need it to have run first. Each TMessage type, such as int for MsgCenter, has its own
 * static instance.
 */
using System.Collections.Generic;
using UnityEngine;


//通讯中心，负责分发消息
//分发消息交给相应的消息主体，主体具体考虑如何处理
//主要用于分离模块间的通讯

// 使用说明 
//     分发消息：MsgCenter.instance.Broadcast(MsgCenter.ENTER_LEVEL, data);
//     添加接受者：MsgCenter.instance.Subscribe(MsgCenter.ENTER_LEVEL, OnEnterLevel);
//     删除接受者：MsgCenter.instance.Unsubscribe(MsgCenter.ENTER_LEVEL, OnEnterLevel);


/**
 * 消息中心对象，用于不同游戏对象之间进行消息通讯
 */
public partial class MsgCenterT<TMessage> : MonoBehaviour
{
    private static MsgCenterT<TMessage> _instance;
    public static MsgCenterT<TMessage> instance
    {
        get
        {
            return _instance;
        }
    }

    /**
     *消息回掉
     */
    public interface IObservable
    {
        void UnRegisterMsgCenter();
    }

    /**
     * 消息字典
     */
    private Dictionary<TMessage, List<System.Action<object>>> msgDict;

    /**
     * 订阅消息
     * @param msg 消息
     * @param action 回掉方法
     */
    public void Subscribe(TMessage msg, System.Action<object> action)
    {
        List<System.Action<object>> list;
        if (msgDict.TryGetValue(msg, out list))
        {
            // An action already in the list is not added again, so each callback runs at most once
            // per broadcast.
            if (!list.Contains(action))
            {
                list.Add(action);
            }
        }
        else
        {
            list = new List<System.Action<object>>();
            list.Add(action);
            msgDict.Add(msg, list);
        }
    }

    public void Unsubscribe(TMessage msg, System.Action<object> action)
    {
        List<System.Action<object>> list;
        if (msgDict.TryGetValue(msg, out list))
        {
            list.Remove(action);
        }
    }

    /**
     * 分发消息
     * @param msg 消息
     * @param info 消息主题内容
     */
    public void Broadcast(TMessage msg, object info = null)
    {
        List<System.Action<object>> list;
        if (msgDict.TryGetValue(msg, out list))
        {
            // Walks backwards, so a callback that unsubscribes itself during the loop does not
            // shift the entries still to be called. As a result, callbacks run newest first.
            for (int i = list.Count - 1;i >= 0;--i)
            {
                list[i](info);
            }
        }
    }

    void Awake()
    {
        _instance = this;
        msgDict = new Dictionary<TMessage, List<System.Action<object>>>();
    }
}

public class MsgCenter : MsgCenterT<int>
{
}
