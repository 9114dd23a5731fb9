/*
 * Shows a name, a level and up to five star icons over a followed target. They are filled once
 * from bound values and never refreshed per frame, since isShouldUpdate returns false.
 */
using System.Collections.Generic;
using UnityEngine;

public class HudWuJiangTitle : HudTitleBase {

    public UILabel playerName;
    public UILabel level;
    public List<GameObject> stars;

    private void Awake() {
        // The containers need at least two labels and five objects, and their index order fixes
        // which widget is which.
        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<GameObject> gameObjects = GetComponent<GameObjectContainer>().pars;

        followTarget = true;
        updateFrameCount = 2;
        playerName = labels[0];
        level = labels[1];
        stars = new List<GameObject> { gameObjects[0], gameObjects[1], gameObjects[2], gameObjects[3], gameObjects[4] };
    }

    protected override bool isShouldUpdate() {
        return false;
    }

    protected override void DoBindValue(object[] pars) {
        playerName.text = (string)pars[0];
        level.text = "Lv." + ((int)pars[1]).ToString();
        // Example: a starLevel of 3 turns stars 0–2 on and 3–4 off; 0 or less hides all of them,
        // and above five shows all of them.
        int starLevel = (int)pars[2];
        for (int i = 0; i < stars.Count; i++) {
            if (i < starLevel) {
                stars[i].SetActive(true);
            } else {
                stars[i].SetActive(false);
            }
        }
    }
}
