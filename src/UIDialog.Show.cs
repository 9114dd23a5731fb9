/*
 * DoShow turns on one of the three dialogue boxes and looks the speaker's name up in the actor
 * table. For self or enemy it then places the speaker's cached model from gameObjs under the
 * matching 3D root through the InitObj coroutine. Hide switches off every box, the background and
 * both roots.
 */
using UnityEngine;

public partial class UIDialog
{
    /// <summary>
    /// 显示一句对话：按类型打开 self / enemy / me 中的一个对话框，写上名字和内容。
    /// self、enemy 时说话人的模型放到左边或右边的 3D 根节点下，其他模型收起；Me、NoPerson 没有模型。
    /// </summary>
    void DoShow(string talker, DialogType type, string content)
    {
        background.SetActive(true);
        self.SetActive(type == DialogType.self);
        enemy.SetActive(type == DialogType.enemy);
        me.SetActive(type == DialogType.Me || type == DialogType.NoPerson);

        // NoPerson, or an empty talker, leaves the name label blank.
        string talkerName = string.Empty;
        if (type != DialogType.NoPerson && !string.IsNullOrEmpty(talker))
            talkerName = ResTableFullNameWrapper.GetItem("actor", talker, "title");

        // Every type other than self and enemy, including Me and NoPerson, writes into the me box.
        UILabel text = type == DialogType.self ? selfText : (type == DialogType.enemy ? enemyText : meText);
        UILabel nameLabel = type == DialogType.self ? selfName : (type == DialogType.enemy ? enemyName : meName);
        text.text = content;
        nameLabel.text = talkerName;

        GameObject root = type == DialogType.self ? self3DRoot : (type == DialogType.enemy ? enemy3DRoot : null);
        self3DRoot.SetActive(root == self3DRoot);
        enemy3DRoot.SetActive(root == enemy3DRoot);

        GameObject model = null;
        if (root != null && !string.IsNullOrEmpty(talker))
            gameObjs.TryGetValue(talker, out model);
        // Every cached model except the chosen one is hidden. When model is null, as for Me,
        // NoPerson or a talker missing from gameObjs, all models are hidden.
        foreach (var pair in gameObjs)
        {
            if (pair.Value != model)
                pair.Value.SetActive(false);
        }
        // 已经在这个根节点下的模型不用重新摆放
        if (model != null && !(model.activeSelf && model.transform.parent == root.transform))
        {
            // 右边的人面向左边
            Vector3 rotate = root == enemy3DRoot ? new Vector3(0, 180, 0) : Vector3.zero;
            StartCoroutine(InitObj(model, root, Vector3.zero, rotate, Vector3.one));
        }
    }

    void Hide()
    {
        self.SetActive(false);
        enemy.SetActive(false);
        me.SetActive(false);
        background.SetActive(false);
        self3DRoot.SetActive(false);
        enemy3DRoot.SetActive(false);
    }
}
