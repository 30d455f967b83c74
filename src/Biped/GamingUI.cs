/*
 * Builds the in-game UI layer: a tree of menu nodes that pass input and per-frame updates down to
 * their children, a HUD that mirrors collected items, deaths and sub-level stats from
 * GameUIDataUtil, and helpers that pick controller button sprites. GameUIChildNode collects its
 * descendants once in InitUIChildNode. After that, it offers input and updates to visible children
 * before it handles them itself. IconLoader and JoystickAltas cache sprites loaded from Resources.
 * JoystickAltas turns an abstract button into a sprite name based on the last active input device
 * and the PlayStation check. JoystickHint and JoystickImage rebuild on EControllerTypeChange, and
 * JoystickPreference can swap A and B before any lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Biped {
    /// <summary>
    /// Abstract node in a menu tree. listChildren is filled only by InitUIChildNode, so that method
    /// must run before input, updates or the show/hide helpers can reach any child. Until then
    /// every call treats the node as a leaf.
    /// </summary>
    public abstract class GameUIChildNode : MonoBehaviour {
        /// <summary>
        /// Visibility flag read by the parent's input and update loops. It starts false, so a child
        /// is skipped by those loops until SetVisible(true). It is separate from the GameObject's
        /// active state, which the show/hide helpers change alongside it.
        /// </summary>
        private bool bVisible;
        private List<GameUIChildNode> listChildren = new List<GameUIChildNode>();

        /// <summary>
        /// Offers the input to visible children in list order and stops at the first child that
        /// reports it handled. This node's own FireInputEvent runs only when no child handled it.
        /// Example: with children A (hidden), B (returns false) and C (returns true), A is skipped,
        /// B and then C are asked, and true is returned without calling FireInputEvent here.
        /// </summary>
        public bool HandleInputEventCore()
        {
            bool result = false;
            for (int i = 0; i < listChildren.Count; i++)
            {
                if (listChildren[i].IsVisible())
                {
                    result = listChildren[i].HandleInputEventCore();
                    if (result)
                    {
                        break;
                    }
                }
            }
            if (!result)
            {
                result = FireInputEvent();
            }
            return result;
        }

        /// <summary>
        /// Updates visible children before this node's own UpdateMenu, so a parent sees the state
        /// its children produced this frame. Hidden children are skipped entirely, and so are their
        /// own descendants.
        /// </summary>
        public void UpdateMenuLogicCore()
        {
            for (int i = 0; i < listChildren.Count; i++)
            {
                if (listChildren[i].IsVisible())
                {
                    listChildren[i].UpdateMenuLogicCore();
                }
            }
            UpdateMenu();
        }

        public void RefreshNode()
        {
        }

        /// <summary>
        /// Hook for subclasses. Returning true marks the input consumed: later siblings and every
        /// ancestor's own FireInputEvent are then not called.
        /// </summary>
        protected virtual bool FireInputEvent()
        {
            return false;
        }

        protected virtual void UpdateMenu()
        {
        }

        public void SetVisible(bool bVis)
        {
            bVisible = bVis;
        }

        public bool IsVisible()
        {
            return bVisible;
        }

        public virtual void InitShowMenu()
        {
        }

        public virtual void ExitHideMenu()
        {
        }

        public virtual void SendMenuEvent(MenuEventType evtType, int nParam = 0, string strParam = "")
        {
        }

        /// <summary>
        /// Used to pick children in the show/hide helpers. In InitUIChildNode it also identifies
        /// this node's own entry in the collected list.
        /// </summary>
        public abstract ChildMenuType menuType { get; }

        /// <summary>
        /// Shows every child of the given type, not just the first. The GameObject is activated
        /// before InitShowMenu so the child's Unity components are running. Only then is the child
        /// marked visible for the input and update loops.
        /// </summary>
        public virtual void ShowChildNodeByChildType(ChildMenuType type)
        {
            for (int i = 0; i < listChildren.Count; i++)
            {
                if (listChildren[i].menuType == type)
                {
                    listChildren[i].gameObject.SetActive(value: true);
                    listChildren[i].InitShowMenu();
                    listChildren[i].SetVisible(bVis: true);
                }
            }
        }

        /// <summary>
        /// Runs the showing steps in reverse order: ExitHideMenu is called while the child is still
        /// active, then visibility is cleared and the GameObject is deactivated.
        /// </summary>
        public virtual void HideChildNodeByChildType(ChildMenuType type)
        {
            for (int i = 0; i < listChildren.Count; i++)
            {
                if (listChildren[i].menuType == type)
                {
                    listChildren[i].ExitHideMenu();
                    listChildren[i].SetVisible(bVis: false);
                    listChildren[i].gameObject.SetActive(value: false);
                }
            }
        }

        /// <summary>
        /// Hides every collected child whatever its current visibility, so ExitHideMenu also runs
        /// on children that were already hidden.
        /// </summary>
        public virtual void HideAllChildNode()
        {
            for (int i = 0; i < listChildren.Count; i++)
            {
                listChildren[i].ExitHideMenu();
                listChildren[i].SetVisible(bVis: false);
                listChildren[i].gameObject.SetActive(value: false);
            }
        }

        /// <summary>
        /// Rebuilds the child list from scratch. GetComponentsInChildren with includeInactive set
        /// to true returns every GameUIChildNode on this object and on all its descendants, active
        /// or not. Nested nodes, grandchildren included, therefore become direct entries of this
        /// list.
        /// </summary>
        public void InitUIChildNode()
        {
            listChildren.Clear();
            GetComponentsInChildren(true, listChildren);
            // GetComponentsInChildren also returns this component itself. The first entry whose
            // menuType matches this node's own is taken to be that entry and removed.
            int ownIndex = -1;
            for (int i = 0; i < listChildren.Count; i++)
            {
                if (listChildren[i].menuType == menuType)
                {
                    ownIndex = i;
                    break;
                }
            }
            if (ownIndex >= 0)
            {
                listChildren.RemoveAt(ownIndex);
            }
        }
    }

    /// <summary>
    /// HUD view that polls GameUIDataUtil every frame. Global and per-player item counts are cached
    /// in fields, so their text is rebuilt only when a value changes. Death counts and sub-level
    /// stats are rewritten every frame.
    /// </summary>
    public class GamingUI : GameUIBaseNode {
        /// <summary>
        /// txSmall receives the global star count and txBig the global moon count, both shown as
        /// collected/max. The Small/Big per-player fields follow the same star/moon split but show
        /// bare counts.
        /// </summary>
        public Text txSmall;
        public Text txBig;

        public Text txSmallPlayerP1;
        public Text txSmallPlayerP2;
        public Text txBigPlayerP1;
        public Text txBigPlayerP2;

        public Text txDeadTimesP1;
        public Text txDeadTimesP2;

        public Text txSubLevelNoP1;
        public Text txSubLevelNoP2;
        public Text txSublvStayTimeP1;
        public Text txSublvStayTimeP2;
        public Text txSublvDeadTimesP1;
        public Text txSublvDeadTimesP2;
        public Text txSublvTriggerTimesP1;
        public Text txSublvTriggerTimesP2;

        /// <summary>
        /// Last values written to txBig and txSmall. Update compares against them so it can skip
        /// reformatting text that has not changed.
        /// </summary>
        int moonCnt = 0;
        int moonMax = 0;
        int starMax = 0;
        int starCnt = 0;

        /// <summary>
        /// Last per-player values written, starting at 0. A player whose real count is still 0
        /// therefore keeps the text field's authored content until the count first changes.
        /// </summary>
        int moonCntP1 = 0;
        int moonCntP2 = 0;
        int starCntP1 = 0;
        int starCntP2 = 0;

        public override GameMenuType menuType { 
        	get{ 
	        	return GameMenuType.Game_Menu_Gaming_Idle; 
        	}
        }

        /// <summary>
        /// Resets only the global moon and star caches; the per-player caches keep their values
        /// from one show to the next.
        /// </summary>
        public override void InitShowMenu() { 
            moonCnt = 0;
            moonMax = 0;
            starMax = 0;
            starCnt = 0;
        }

        // Update is called once per frame
        void Update()
        {
            // global
            if(txBig != null)
            {
                // A change in either the sum or the max triggers a rewrite. Example: 3 moons
                // collected out of 10 gives the text 3/10.
                if(moonCnt != GameUIDataUtil.GetInstance().GetItemSum(ItemType.Item_Type_Moon) || moonMax != GameUIDataUtil.GetInstance().GetItemMax(ItemType.Item_Type_Moon))
				{
                    moonCnt = GameUIDataUtil.GetInstance().GetItemSum(ItemType.Item_Type_Moon);
                    moonMax = GameUIDataUtil.GetInstance().GetItemMax(ItemType.Item_Type_Moon);
                    txBig.text = string.Format("{0}/{1}", moonCnt, moonMax);
                }
            }
            if (txSmall !=null)
            {
                // Same caching rule as for moons, applied to the star sum and max that feed
                // txSmall.
                if(starMax != GameUIDataUtil.GetInstance().GetItemMax(ItemType.Item_Type_Star) || starCnt != GameUIDataUtil.GetInstance().GetItemSum(ItemType.Item_Type_Star))
                {
                    starMax = GameUIDataUtil.GetInstance().GetItemMax(ItemType.Item_Type_Star);
                    starCnt = GameUIDataUtil.GetInstance().GetItemSum(ItemType.Item_Type_Star);
                    txSmall.text = string.Format("{0}/{1}", starCnt, starMax);
                }
            }

            // player P1 and P2
            if (txSmallPlayerP1 != null)
            {
                // Each per-player count is read once into cnt, compared with its cache, and shown
                // as a bare number without a max.
                int cnt = GameUIDataUtil.GetInstance().GetPlayerItemSum(PlayerControllerType.PLAYER_CONTROLLER_P1, ItemType.Item_Type_Star);
                if (starCntP1 != cnt)
                {
                    starCntP1 = cnt;
                    txSmallPlayerP1.text = starCntP1.ToString();
                }
            }
            if (txSmallPlayerP2 != null)
            {
                int cnt = GameUIDataUtil.GetInstance().GetPlayerItemSum(PlayerControllerType.PLAYER_CONTROLLER_P2, ItemType.Item_Type_Star);
                if (starCntP2 != cnt)
                {
                    starCntP2 = cnt;
                    txSmallPlayerP2.text = starCntP2.ToString();
                }
            }
            if (txBigPlayerP1 != null)
            {
                int cnt = GameUIDataUtil.GetInstance().GetPlayerItemSum(PlayerControllerType.PLAYER_CONTROLLER_P1, ItemType.Item_Type_Moon);
                if (moonCntP1 != cnt)
                {
                    moonCntP1 = cnt;
                    txBigPlayerP1.text = moonCntP1.ToString();
                }
            }
            if (txBigPlayerP2 != null)
            {
                int cnt = GameUIDataUtil.GetInstance().GetPlayerItemSum(PlayerControllerType.PLAYER_CONTROLLER_P2, ItemType.Item_Type_Moon);
                if (moonCntP2 != cnt)
                {
                    moonCntP2 = cnt;
                    txBigPlayerP2.text = moonCntP2.ToString();
                }
            }

            //// dead times
            if (txDeadTimesP1)
            {
                // Unity's implicit bool conversion on txDeadTimesP1 is false both for null and for
                // destroyed objects. Death counts have no cache, so this text is reassigned every
                // frame.
                txDeadTimesP1.text = GameUIDataUtil.GetInstance().GetPlayerDeadTimes(PlayerControllerType.PLAYER_CONTROLLER_P1).ToString();
            }
            if (txDeadTimesP2)
            {
                txDeadTimesP2.text = GameUIDataUtil.GetInstance().GetPlayerDeadTimes(PlayerControllerType.PLAYER_CONTROLLER_P2).ToString();
            }

            // sub level info
            SubLevelPlayerInfo infoP1,infoP2;
            // Both infos are fetched every frame, even when no sub-level field is assigned. A null
            // info leaves the matching text fields showing their previous content.
            infoP1 = GameUIDataUtil.GetInstance().GetCurrentSubLevelInfo(PlayerControllerType.PLAYER_CONTROLLER_P1);
            infoP2 = GameUIDataUtil.GetInstance().GetCurrentSubLevelInfo(PlayerControllerType.PLAYER_CONTROLLER_P2);
            if(txSublvStayTimeP1 != null)
            {
                if(infoP1 != null)
                {
                    // fStayTime uses default float formatting, so no fixed number of decimals is
                    // applied.
                    txSublvStayTimeP1.text = infoP1.fStayTime.ToString();
                }
            }
            if (txSublvStayTimeP2 != null)
            {
                if (infoP2 != null)
                {
                    txSublvStayTimeP2.text = infoP2.fStayTime.ToString();
                }
            }

            if(txSublvDeadTimesP1 != null)
            {
                if(infoP1 != null)
                {
                    txSublvDeadTimesP1.text = infoP1.nDeadTimes.ToString();
                }
            }
            if (txSublvDeadTimesP2 != null)
            {
                if (infoP2 != null)
                {
                    txSublvDeadTimesP2.text = infoP2.nDeadTimes.ToString();
                }
            }

            if(txSublvTriggerTimesP1 != null)
            {
                if(infoP1 != null)
                {
                    txSublvTriggerTimesP1.text = infoP1.nTriggerTimes.ToString();
                }
            }
            if (txSublvTriggerTimesP2 != null)
            {
                if (infoP2 != null)
                {
                    txSublvTriggerTimesP2.text = infoP2.nTriggerTimes.ToString();
                }
            }

            // cur sub level
            if (txSubLevelNoP1 != null)
            {
                // The current sub-level number is written every frame, whether or not
                // GetCurrentSubLevelInfo returned an info for that player.
                txSubLevelNoP1.text = GameUIDataUtil.GetInstance().GetCurrentSubLevelNo(PlayerControllerType.PLAYER_CONTROLLER_P1).ToString();
            }
            if (txSubLevelNoP2 != null)
            {
                txSubLevelNoP2.text = GameUIDataUtil.GetInstance().GetCurrentSubLevelNo(PlayerControllerType.PLAYER_CONTROLLER_P2).ToString();
            }
        }
    }
    /* 加载专用 */
    public class IconLoader
	{
		/// <summary>
		/// Two-level cache that maps a domain, then a resource path, to a Sprite built here. Being
		/// static, entries outlive any single scene until ClearDomain removes their domain.
		/// </summary>
		static Dictionary<string, Dictionary<string, Sprite>> cached = new Dictionary<string, Dictionary<string, Sprite>>();

		/// <summary>
		/// Loads the texture at path from Resources on first request and wraps the whole texture in
		/// a sprite with a centre pivot, stored under domain. If loading fails nothing is cached:
		/// TryGetValue leaves spri null, null is returned, and a later call retries the load. The
		/// same path requested in two domains yields two separate sprites.
		/// </summary>
		public static Sprite GetIcon(string path, string domain)
		{
			// The domain dictionary is created before the texture is loaded, so a domain can exist
			// with no sprites in it.
			if (!cached.ContainsKey(domain))
				cached.Add(domain, new Dictionary<string,Sprite>());
			
			if (!cached[domain].ContainsKey(path))
			{
				Texture2D tex = Resources.Load<Texture2D>(path);
				if (tex)
				{
					Sprite spr = Sprite.Create(tex,new Rect(0,0,tex.width,tex.height),new Vector2(0.5f,0.5f));
					cached[domain].Add(path, spr);
				}
			}
			Sprite spri;
			cached[domain].TryGetValue(path, out spri);
			return spri;                                          
		}
		/// <summary>
		/// Destroys each sprite created for the domain, then drops the domain. Sprites already
		/// handed out become destroyed objects. A domain that is not in the cache is ignored.
		/// </summary>
		public static void ClearDomain(string domain)
		{
			if(cached.ContainsKey(domain))
			{
				foreach (KeyValuePair<string, Sprite> i in cached[domain])
				{
					UnityEngine.Object.Destroy(i.Value);
				}
				cached.Remove(domain);
			}
		}
	}
    /// <summary>
    /// Singleton that loads one sprite set at Init and maps abstract joystick buttons to sprite
    /// names for the last active input device.
    /// </summary>
    public class JoystickAltas : SimpleSingleton<JoystickAltas>
    {
        /// <summary>
        /// Holds every sprite found at the Resources path loaded in LoadAltas. Lookups scan it by
        /// exact name, so Init must have run before any GetSprite call.
        /// </summary>
        Sprite[] altas;

        Sprite[] altasNX;

        public override void Init()
        {
            base.Init();
            LoadAltas();
        }

        void LoadAltas()
        {
            altas = Resources.LoadAll<Sprite>("Icon/JoystickIcon/PC_Button");
        }

        /// <summary>
        /// Applies the JoystickPreference A/B swap first, then resolves a name and returns the
        /// first sprite with exactly that name, or null. exculdePC forces controller names even
        /// while keyboard or mouse was last used. Example: ButtonB with no swap on a PlayStation
        /// pad looks up PS4_Button_3.
        /// </summary>
        public Sprite GetSprite(JoystickIcon code, bool exculdePC = false)
        {
            code = JoystickPreference.Wrap(code);
            string spriteName = GetSpriteNameByCode(code, exculdePC);
            for(int i = 0; i < altas.Length; i++)
            {
                if (altas[i].name.Equals(spriteName))
                {
                    return altas[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up a sprite by exact name with no swap and no device mapping, so the caller must
        /// supply the final name.
        /// </summary>
        public Sprite GetSprite(string code)
        {
            for (int i = 0; i < altas.Length; i++)
            {
                if (altas[i].name.Equals(code))
                {
                    return altas[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Keyboard and mouse both map to PC_ names unless exculdePC is set. Otherwise
        /// IsPlaystationJoystick chooses between the PS4_ and Xbox_ prefixes. The suffix is fixed
        /// per button: X is 0, A is 1, Y is 2 and B is 3. Any other JoystickIcon returns
        /// string.Empty.
        /// </summary>
        string GetSpriteNameByCode(JoystickIcon code, bool exculdePC = false)
        {
            bool cualDeviceIsKeyboard = BipedInputControl.GetInstance().lastActiveControllerType == Rewired.ControllerType.Keyboard || BipedInputControl.GetInstance().lastActiveControllerType == Rewired.ControllerType.Mouse;
            cualDeviceIsKeyboard = exculdePC ? false : cualDeviceIsKeyboard;

            bool isPlaystationJoystick = BipedInputControl.GetInstance().IsPlaystationJoystick();
            // Every PlayStation device gets this one prefix.
            var playstationVersion = "PS4";
            switch (code)
            {
                // bottom XYBA
                case (JoystickIcon.ButtonA):
                    if (cualDeviceIsKeyboard)
                    {
                        return "PC_Button_1";
                    }
                    else
                    {
                        if (!isPlaystationJoystick)
                        {
                            return "Xbox_Button_1";
                        }
                        else
                        {
                            return playstationVersion + "_Button_1";
                        }
                    }

                case (JoystickIcon.ButtonB):
                    if (cualDeviceIsKeyboard)
                    {
                        return "PC_Button_3";
                    }
                    else
                    {
                        if (!isPlaystationJoystick)
                        {
                            return "Xbox_Button_3";
                        }
                        else
                        {
                            return playstationVersion + "_Button_3";
                        }
                    }

                case (JoystickIcon.ButtonX):
                    if (cualDeviceIsKeyboard)
                    {
                        return "PC_Button_0";
                    }
                    else
                    {
                        if (!isPlaystationJoystick)
                        {
                            return "Xbox_Button_0";
                        }
                        else
                        {
                            return playstationVersion + "_Button_0";
                        }
                    }

                case (JoystickIcon.ButtonY):
                    if (cualDeviceIsKeyboard)
                    {
                        return "PC_Button_2";
                    }
                    else
                    {
                        if (!isPlaystationJoystick)
                        {
                            return "Xbox_Button_2";
                        }
                        else
                        {
                            return playstationVersion + "_Button_2";
                        }
                    }
            }

            return string.Empty;

        }

    }
    /// <summary>
    /// Joystick hint.
    /// </summary>
    public class JoystickHint : MonoBehaviour
    {
        /// <summary>
        /// True to disable hint when mouse is clicked
        /// </summary>
        public bool autoHideMouseConfirm = true;

        /// <summary>
        /// RightToLeft lays the items out leftward from the anchor, with the icon before the text. Any
        /// other value lays them out rightward, with the text before the icon.
        /// </summary>
        public JoystickAlign align;

        /// <summary>
        /// labels[i] is a localization key paired with icons[i]. RefreshIcon reads icons[i] for
        /// each label index, so labels must not outnumber icons.
        /// </summary>
        public List<string> labels = new List<string>();

        /// <summary>
        /// Besides choosing the sprites, its count sets how many items RefreshItem keeps active in
        /// joystick mode.
        /// </summary>
        public List<JoystickIcon> icons = new List<JoystickIcon>();

        /// <summary>
        /// Template item; if it is unassigned, Awake looks for a child named Item. It becomes
        /// items[0] and is cloned under the same parent for each extra hint.
        /// </summary>
        public Transform item;

        /// <summary>
        /// Space added after each item before the next one starts.
        /// </summary>
        public int gap = 10;

        /// <summary>
        /// Space between an item's text and its icon.
        /// </summary>
        public int gapInTxtImage = 12;

        /// <summary>
        /// Pool of item transforms that only grows. Surplus entries are deactivated rather than
        /// destroyed.
        /// </summary>
        List<Transform> items = new List<Transform>();

        /// <summary>
        /// Shared by every JoystickHint and created lazily in RefreshIcon to measure the width of
        /// legacy Text.
        /// </summary>
        static TextGenerator textGen;

        /// <summary>
        /// Resolves the template before the first RefreshItem, which needs it to seed the pool.
        /// </summary>
        void Awake()
        {
            if (!item)
            {
                item = transform.Find("Item");
            }
            RefreshItem();
            RefreshIcon();
        }

        /// <summary>
        /// Controller-type change callback. The pool is resized before the layout runs because
        /// hints are shown only for joysticks.
        /// </summary>
        void ChangeMode(object ev)
        {
            RefreshItem();
            RefreshIcon();
        }

        /// <summary>
        /// This registration is paired with the removal in OnDisable, so a disabled hint receives
        /// no controller events. The coroutine reruns only the layout, once more at the end of the
        /// frame.
        /// </summary>
        void OnEnable()
        {
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EControllerTypeChange, ChangeMode);
            RefreshItem();
            RefreshIcon();
            StartCoroutine(CheckFontLoad());
        }

        void OnDisable()
        {
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EControllerTypeChange, ChangeMode);
        }

        // 由于是异步加载的TMP字体，所以这里暂时强制刷新
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        /// <summary>
        /// Waits for the end of the current frame, then lays the items out again. The single
        /// WaitForEndOfFrame instance is reused on every run.
        /// </summary>
        IEnumerator CheckFontLoad()
        {
            yield return wait;
            RefreshIcon();
        }

        /// <summary>
        /// Replaces both lists with copies of the arrays, so later changes to the arrays do not
        /// affect the hint. A null array throws from the List constructor.
        /// </summary>
        public void SetHint(string[] label, JoystickIcon[] icon)
        {
            icons = new List<JoystickIcon>(icon);
            labels = new List<string>(label);
            RefreshItem();
            RefreshIcon();
        }

        /// <summary>
        /// True when icon appears anywhere in icons.
        /// </summary>
        public bool HasHint(JoystickIcon icon)
        {
            return !(icons.IndexOf(icon) == -1);
        }

        /// <summary>
        /// Index of the first match in icons, or -1 when icon is absent; with duplicates, only the
        /// first counts.
        /// </summary>
        public int GetHintIndex(JoystickIcon icon)
        {
            return icons.IndexOf(icon);
        }

        /// <summary>
        /// Makes exactly icons.Count items active when the last active controller is a joystick,
        /// cloning the template as needed. For any other device enableCount stays 0 and every
        /// pooled item is hidden. Example: with 3 icons and a pool of 1, item 0 is activated and
        /// two clones are added; a later call with 1 icon hides items 1 and 2.
        /// </summary>
        public void RefreshItem()
        {
            // Seeds the pool with the template once. While the pool is empty and no template
            // exists, an error is logged on each call.
            if (items.Count==0)
            {
                if (!item)
                {
                    Debug.LogError("Can't Find Item Under JoystickHint");
                }
                else
                {
                    items.Add(item);
                }
            }
            int enableCount=0;
            if(BipedInputControl.GetInstance().lastActiveControllerType == Rewired.ControllerType.Joystick)
            {
                for (; enableCount < icons.Count; enableCount++)
                {
                    if (enableCount < items.Count)
                    {
                        items[enableCount].gameObject.SetActive(true);
                    }
                    else
                    {
                        // The template, as items[0], was activated earlier in this loop, so each
                        // clone copies an active object and is placed under the template's parent.
                        Transform tmpItem = Instantiate<Transform>(item, item.parent);
                        items.Add(tmpItem);
                    }
                }
            }
            for (int i = enableCount; i < items.Count; i++)
            {
                items[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Lays out the first labels.Count items by accumulating a horizontal offset in anchorX.
        /// Items beyond labels.Count keep their old text, sprite and position. Like RefreshItem, it
        /// does nothing unless the last active controller is a joystick.
        /// </summary>
        public void RefreshIcon()
        {
            if (BipedInputControl.GetInstance().lastActiveControllerType != Rewired.ControllerType.Joystick){
                return;
            }

            if (textGen == null)
            {
                textGen = new TextGenerator();
            }
            // Assumes a layout that is 1920 wide. At a screen width of 1280 the scale is 1.5. Only
            // the RightToLeft branch applies this scale to the legacy Text width.
            float vertexScale = 1920f / Screen.width;

            float anchorX = 0f;
            for (int i = 0; i < items.Count; i++)
            {
                // Each item must contain an Image, because it is used without a null check. When
                // an item holds both a Text and a TextMeshProUGUI, only the Text gets the label.
                Text txt= items[i].GetComponentInChildren<Text>();
                Image icon = items[i].GetComponentInChildren<Image>();
                TMPro.TextMeshProUGUI txtMeshPro = items[i].GetComponentInChildren<TMPro.TextMeshProUGUI>();
                if (i < labels.Count)
                {
                    if(txt)
                    {
                        txt.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(labels[i]);
                    }
                    else if(txtMeshPro)
                    {
                        txtMeshPro.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(labels[i]);
                    }
                    icon.sprite = SimpleSingleton<JoystickAltas>.GetInstance().GetSprite(icons[i]);
                    // Right to left: the item is placed at -anchorX, then the offset grows by the
                    // icon width, gapInTxtImage, the text width and gap. Example: icon 40,
                    // gapInTxtImage 12, text 100 and gap 10 put the next item at -162.
                    if (align == JoystickAlign.RightToLeft)
                    {
                        items[i].GetComponent<RectTransform>().anchoredPosition=new Vector2(-anchorX, items[i].GetComponent<RectTransform>().anchoredPosition.y);
                        anchorX += icon.GetComponent<RectTransform>().rect.width;
                        anchorX += gapInTxtImage;
                        float txtWidth=0;
                        if(txt)
                        {
                            TextGenerationSettings settings = txt.GetGenerationSettings(txt.rectTransform.rect.size);
                            txtWidth = textGen.GetPreferredWidth(txt.text, settings);
                            txtWidth *= vertexScale;
                        }
                        else if(txtMeshPro)
                        {
                            // ForceMeshUpdate makes textBounds reflect the text assigned earlier
                            // in this same call.
                            txtMeshPro.ForceMeshUpdate();
                            txtWidth = txtMeshPro.textBounds.size.x;
                        }
                        anchorX += txtWidth;
                        anchorX += gap;
                    }
                    else
                    {
                        // Left to right: the text starts at the item's origin, and the icon is
                        // moved to the text width plus gapInTxtImage inside the item. Example:
                        // text 100 and gapInTxtImage 12 put the icon at 112. With icon width 40
                        // and gap 10, the next item starts 162 further right.
                        items[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(anchorX, items[i].GetComponent<RectTransform>().anchoredPosition.y);
                        float txtWidth=0;
                        if (txt)
                        {
                            TextGenerationSettings settings = txt.GetGenerationSettings(txt.rectTransform.rect.size);
                            txtWidth = textGen.GetPreferredWidth(txt.text, settings);
                        }
                        else if (txtMeshPro)
                        {
                            txtMeshPro.ForceMeshUpdate();
                            txtWidth = txtMeshPro.textBounds.size.x;
                        }
                        txtWidth += gapInTxtImage;
                        icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(txtWidth, icon.GetComponent<RectTransform>().anchoredPosition.y);
                        anchorX += txtWidth;
                        anchorX += icon.GetComponent<RectTransform>().rect.width;
                        anchorX += gap;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows icon according to current input device
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class JoystickImage : MonoBehaviour
    {
        /// <summary>
        /// Abstract button to show; it is resolved to a sprite through JoystickAltas on every
        /// Refresh.
        /// </summary>
        public JoystickIcon icon;

        Image image;

        void Awake()
        {
            // RequireComponent ensures an Image is present to cache here.
            image = GetComponent<Image>();
        }

        /// <summary>
        /// Refreshes at once so the sprite matches the device at enable time, then follows
        /// controller changes until OnDisable removes the handler.
        /// </summary>
        void OnEnable()
        {
            Refresh();
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EControllerTypeChange, Refresh);
        }

        void OnDisable()
        {
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EControllerTypeChange, Refresh);
        }

        /// <summary>
        /// The optional sender lets this method serve both as the event callback and as a direct
        /// call. Because exculdePC is not passed, keyboard or mouse use shows PC_ sprites.
        /// </summary>
        public void Refresh(object sender = null)
        {
            image.sprite = SimpleSingleton<JoystickAltas>.GetInstance().GetSprite(icon);
        }
    }
    /// <summary>
    ///  数值不变，仅显示图标替换
    /// </summary>
    public class JoystickPreference
    {
        /// <summary>
        /// Controls every swap below: while it is false, both Wrap overloads return their input
        /// unchanged.
        /// </summary>
        static bool asianDebug = false;

        public static bool IsWraped()
        {
            if(asianDebug)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// String form of the swap: only Button_1 becomes Button_3, and Button_3 is left as it is,
        /// unlike the enum form, which swaps A and B both ways. Example: PS4_Button_1 becomes
        /// PS4_Button_3.
        /// </summary>
        public static string Wrap(string value)
        {
            if (IsWraped())
            {
                return value.Replace("Button_1", "Button_3");
            }
            return value;
        }

        /// <summary>
        /// Rewrites PS4_ sprite names for the current device: a non-PlayStation joystick gets
        /// Xbox_, a PlayStation joystick keeps PS4_, and any non-joystick device gets PC_. Example:
        /// after keyboard input, PS4_Button_0 becomes PC_Button_0. Strings without PS4_ pass
        /// through unchanged.
        /// </summary>
        public static string Platform_Wrap(string value)
        {
            if (BipedInputControl.GetInstance().lastActiveControllerType==Rewired.ControllerType.Joystick)
            {
            if (!BipedInputControl.GetInstance().IsPlaystationJoystick())
            {
                    return value.Replace("PS4_", "Xbox_");
                }
                return value;
            }
            else
            {
                return value.Replace("PS4_", "PC_");
            }
        }

        /// <summary>
        /// JoystickAltas.GetSprite applies this before the name lookup, so with the swap on,
        /// ButtonA shows the B sprite and ButtonB the A sprite.
        /// </summary>
        public static JoystickIcon Wrap(JoystickIcon icon)
        {
            if (IsWraped())
            {
                return GetWrapedIcon(icon);
            }
            return icon;
        }

        /// <summary>
        /// Swaps only A and B; X, Y and every other value come back unchanged.
        /// </summary>
        static JoystickIcon GetWrapedIcon(JoystickIcon icon)
        {
            if (icon == JoystickIcon.ButtonA)
                return JoystickIcon.ButtonB;

            if (icon == JoystickIcon.ButtonB)
                return JoystickIcon.ButtonA;
            
            return icon;
        }
    }
}
