/*
 * Panel for one PlayerWuJiangInfo. Awake takes its two labels and its star root by index, and
 * BindValue shows the title looked up in the actor table, the level and the star count.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPOpponentWuJiangItem : MonoBehaviour
{
    public UILabel wuJiangName;
    public UILabel level;
    public GameObject starRoot;
    
    private void Awake()
    {
        List<UILabel> lbs = GetComponent<UILabelContainer>().labels;
        List<GameObject> gos = GetComponent<GameObjectContainer>().pars;
        wuJiangName = lbs[0];
        level = lbs[1];
        starRoot = gos[0];
    }

    public void BindValue(PlayerWuJiangInfo info)
    {
        wuJiangName.text = ResTableFullNameWrapper.GetItem("actor", info.wuJiangName, "title");
        level.text = "Lv." + info.level.ToString();
        StarHelper.ShowStar(starRoot, info.star, wuJiangName.depth, Vector3.zero, new Vector3(25f, 0f, 0f), 25, true);
    }
}
