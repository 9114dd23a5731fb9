/*
 * Holder components, one per widget type, each with a single public list. Each list starts empty,
 * so it is never null before the prefab fills it. Screens read fixed indices in Awake or
 * InitOther, so a list shorter than the screen expects throws at that read.
 */
using System.Collections.Generic;
using UnityEngine;

// 容器组件：列表由 prefab 按顺序填好，代码按下标读取

public class GameObjectContainer : MonoBehaviour { public List<GameObject> pars = new List<GameObject>(); }

/// <summary>
/// StoreItemProp, hubaosearch, mowang and pay read labels by fixed index. Reordering entries in a
/// prefab changes which widget each field gets.
/// </summary>
public class UILabelContainer : MonoBehaviour { public List<UILabel> labels = new List<UILabel>(); }

public class UISpriteContainer : MonoBehaviour { public List<UISprite> sprites = new List<UISprite>(); }

public class UI3DFxContainer : MonoBehaviour { public List<UI3DFX> ui3dFx = new List<UI3DFX>(); }

public class OnClickContainer : MonoBehaviour { public List<OnClickWrapper> onClickWrappers = new List<OnClickWrapper>(); }

public class UIButtonContainer : MonoBehaviour { public List<UIButton> buttons = new List<UIButton>(); }

/// <summary>
/// payUIManager takes panels[0] as the pay page and panels[1] as the VIP page.
/// </summary>
public class UIPanelContainer : MonoBehaviour { public List<UIPanel> panels = new List<UIPanel>(); }

public class UISliderContainer : MonoBehaviour { public List<UISlider> sliders = new List<UISlider>(); }

public class ButtonListContainer : MonoBehaviour { public List<ButtonList> buttonLists = new List<ButtonList>(); }

public class UIPageTableContainer : MonoBehaviour { public List<UIPageTable> pageTables = new List<UIPageTable>(); }

public class UIGridContainer : MonoBehaviour { public List<UIGrid> grids = new List<UIGrid>(); }

public class UIInputContainer : MonoBehaviour { public List<UIInput> inputs = new List<UIInput>(); }

public class UITextureContainer : MonoBehaviour { public List<UITexture> textures = new List<UITexture>(); }

public class UIPageItemContainer : MonoBehaviour { public List<UIPageItem> pageItems = new List<UIPageItem>(); }
