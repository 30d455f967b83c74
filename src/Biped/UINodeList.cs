/*
 * Lays out a scrollable list of UI items under a ScrollRect's content node, computing one
 * rectangle per index and placing pooled copies of an item template at those rectangles. Init runs
 * once from Awake: it finds the ScrollRect, scroll bar and template, anchors the content to the
 * top-left, then calls SetElementAmount, which recycles all live items, rebuilds layout through
 * ProcessElements and LayoutElement, and resizes the content. Each Update keeps only visible items
 * shown: either by reparenting between content and a hidden pool parent, or in optimized mode by
 * recycling off-screen items and creating visible ones from m_elementsRect. Update then switches
 * the ScrollRect on or off and reports scroll changes. Selection is kept as a current and previous
 * index, and scroll helpers move the content toward positions derived from item rectangles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Item rectangles use content-local coordinates: x grows rightward from 0, while top and
    /// bottom are 0 or negative going down. The content's anchoredPosition.y grows positive as the
    /// list scrolls up.
    /// </summary>
    public class UINodeList : UnityEngine.MonoBehaviour
    {
        #region local data structure

        #endregion

        #region sequenced field

        /// <summary>
        /// List类型
        /// </summary>
        public enUIListType m_listType;
        /// <summary>
        /// 元素数量(如果不同的元素大小不同，可以根据情况调整)
        /// </summary>
        public int m_elementAmount;
        /// <summary>
        /// 元素之间的间距
        /// </summary>
        public UnityEngine.Vector2 m_elementSpacing;
        /// <summary>
        /// 首个元素布局的偏移量
        /// </summary>
        public float m_elementLayoutOffset;
        /// <summary>
        /// 自动让元素展示在中间
        /// 会自动调整content的大小以适应元素的布局变化
        /// ListType = enUIListType.Horizontal-若元素的总宽度在ScrollRect可视区域宽度内，则自动适应
        /// ListType = enUIListType.Vertical-若元素的总高度在ScrollRect可视区域高度内，则自动适应
        /// ListType = enUIListType.VerticalGrid-若元素的总宽度在ScrollRect可视区域宽度减去一个元素的宽度内，则自动适应
        /// </summary>
        public bool m_autoCenteredElements;
        /// <summary>
        /// 没有项的提示
        /// </summary>
        public UnityEngine.GameObject m_ZeroTipsObj;
        /// <summary>
        /// 选中项相同时是否仍需要派发改变的事件
        /// </summary>
        public bool m_alwaysDispatchSelectedChangeEvent;

        /// <summary>
        /// Invoked with the current selected index whenever a selection dispatch happens.
        /// </summary>
        public System.Action<int> onListSelectChanged;
        /// <summary>
        /// Invoked from DetectScroll whenever the content moves. It receives the selected index,
        /// not the scroll value; read GetScrollValue for the value.
        /// </summary>
        public System.Action<int> onListScrollChanged;

        #endregion

        #region data field

        /// <summary>
        /// -1 means nothing is selected. BaseSelectElement does not bound-check the upper end; an
        /// out-of-range index is stored but resolves to no item.
        /// </summary>
        protected int m_selectedElementIndex = -1;
        /// <summary>
        /// Copied from m_selectedElementIndex on every select call, including when the same index
        /// is selected again.
        /// </summary>
        protected int m_lastSelectedElementIndex = -1;

        /// <summary>
        /// Live items. In non-optimized mode this holds one item per index in index order. In
        /// optimized mode it holds only visible items, in no fixed order.
        /// </summary>
        protected List<UINodeListItem> m_elementScripts;          //元素脚本
        /// <summary>
        /// Pool consumed from the front by CreateElement and appended to by both RecycleElement
        /// overloads.
        /// </summary>
        protected List<UINodeListItem> m_unUsedElementScripts;    //未使用的元素
        /// <summary>
        /// Either the scene child found under this object or the prefab loaded from Resources;
        /// CreateElement clones it.
        /// </summary>
        protected UnityEngine.GameObject m_elementTemplate;       //元素模板
        protected string m_elementName;                           //元素名
        protected UnityEngine.Vector2 m_elementDefaultSize;       //元素默认大小
        /// <summary>
        /// Per-index sizes passed to SetElementAmount, or null to use m_elementDefaultSize for
        /// every item.
        /// </summary>
        protected List<UnityEngine.Vector2> m_elementsSize;       //元素大小列表

        /// <summary>
        /// Layout table indexed by element index. It is overwritten in place and grown, never
        /// shrunk, so entries past m_elementAmount can remain from a longer earlier list; readers
        /// bound their loops by m_elementAmount.
        /// </summary>
        protected List<stRect> m_elementsRect;                    //所有元素的布局信息

        /// <summary>
        /// Target content coordinate on the scroll axis, computed by GetContentTargetPosition in
        /// SelectElementAndScrollToElement.
        /// </summary>
        protected float m_contentFixScrollTargetPosition;         //内容修正滚动的目标位置
        /// <summary>
        /// Per-step distance: the remaining distance divided by m_fixScrollTime * 60.
        /// </summary>
        protected float m_fixScrollSpeed;                         //内容修正滚动速度
        public float m_fixScrollTime = 0.3f;                       //定位时间
        /// <summary>
        /// Set by SelectElementAndScrollToElement when the step is too large to jump at once.
        /// </summary>
        protected bool m_fixingScroll;                            //是否在修正中
        protected bool m_scrollRectIsDragged;                     //手动拖拽

        /// <summary>
        /// Viewport coordinate that GetContentTargetPosition tries to align the selected element's
        /// center with.
        /// </summary>
        protected float m_stepListCenter;                         //翻页时列表滚动区域的中心位置
        /// <summary>
        /// When true, GetContentTargetPosition clamps its result between (scroll area - content
        /// size) and 0.
        /// </summary>
        public bool m_isLimitEdge = true;

        //脚本管理下的ScrollRect与数据，不由编辑器处理
        [UnityEngine.HideInInspector]
        public UnityEngine.UI.ScrollRect m_scrollRect;     //scrollrect
        /// <summary>
        /// Viewport size read from the ScrollRect's rect in Init. ResizeContent may overwrite it
        /// when m_autoAdjustScrollAreaSize is set.
        /// </summary>
        [UnityEngine.HideInInspector]
        public UnityEngine.Vector2 m_scrollAreaSize;       //可滚动的区域

        /// <summary>
        /// Parent for every visible item and, when present, for the extra content's parent object.
        /// </summary>
        protected UnityEngine.GameObject m_content;               //内容节点
        protected UnityEngine.RectTransform m_contentRectTransform;
        /// <summary>
        /// Extent of all laid-out items (plus extra content). ResizeContent raises it to at least
        /// the scroll area in both axes.
        /// </summary>
        protected UnityEngine.Vector2 m_contentSize;              //内容的大小
        protected UnityEngine.UI.Scrollbar m_scrollBar;    //滚动条

        /// <summary>
        /// Normalized scroll value last computed by DetectScroll; only one axis is non-zero.
        /// </summary>
        protected UnityEngine.Vector2 m_scrollValue;              //滚动区域滚动
        /// <summary>
        /// Last content position seen by DetectScroll; comparing against it is how content movement
        /// is detected.
        /// </summary>
        protected UnityEngine.Vector2 m_lastContentPosition;      //坐标

        //优化相关
        /// <summary>
        /// 是否启用优化，启用优化后会控制列表上显示的元素数量
        /// 降低性能消耗
        /// </summary>
        public bool m_useOptimized;
        /// <summary>
        /// When set, Init loads the template from Resources at m_externalElementPrefabPath instead
        /// of using a child item.
        /// </summary>
        [UnityEngine.HideInInspector]
        public bool m_useExternalElement;
        [UnityEngine.HideInInspector]
        public string m_externalElementPrefabPath;
        /// <summary>
        /// When set, ResizeContent makes the scroll area follow the content size, capped by
        /// m_scrollRectAreaMaxSize, and skips auto-centering.
        /// </summary>
        [UnityEngine.HideInInspector]
        public bool m_autoAdjustScrollAreaSize;
        [UnityEngine.HideInInspector]
        public UnityEngine.Vector2 m_scrollRectAreaMaxSize = new UnityEngine.Vector2(100, 100);
        /// <summary>
        /// Duration, in seconds, of the LeanTween animation started by MoveElement when
        /// moveImmediately is false.
        /// </summary>
        public float m_fSpeed = .2f;
        /// <summary>
        /// When true, Update leaves the ScrollRect's enabled state alone and skips DetectScroll, so
        /// scroll events stop firing.
        /// </summary>
        public bool m_scrollExternal = false;
        #endregion

        #region API field
        /// <summary>
        /// Optional object placed right after the last item by ProcessExtraContent; hidden when the
        /// list is empty.
        /// </summary>
        public UnityEngine.GameObject m_extraContent;
        #endregion

        #region runtime field
        /// <summary>
        /// Inactive object under this list. Parking an item here hides it without changing the
        /// item's own active state.
        /// </summary>
        private UnityEngine.Transform m_poolParent; //根节点
        /// <summary>
        /// Makes Init run once, whether it is called from Awake or earlier by a caller.
        /// </summary>
        private bool m_isInitialized = false;
        #endregion

        #region inherit method
        public void Awake()
        {
            // Awake initializes eagerly, so a caller can use the list in the same frame it is
            // instantiated.
            Init();
        }

        /// <summary>
        /// Order matters: the pool parent must exist before the template is moved into it. The
        /// content must be anchored before SetElementAmount lays out and creates items at the end.
        /// </summary>
        public void Init()
        {
            if (m_isInitialized)
            {
                return;
            }
            m_isInitialized = true;

            if (m_elementsRect == null)
            {
                m_elementsRect = new List<stRect>();
            }

            // Created inactive, so the template and recycled items parked under it render nothing.
            UnityEngine.GameObject t_UIListElmentPool = new UnityEngine.GameObject("UIListElmentPool");
            var t_transform = t_UIListElmentPool.transform;
            t_transform.SetParent(transform);
            m_poolParent = t_transform;
            t_UIListElmentPool.SetActive(false);

            m_selectedElementIndex = -1;
            m_lastSelectedElementIndex = -1;

            // The ScrollRect starts disabled; Update enables it only once the content exceeds the
            // scroll area.
            m_scrollRect = GetComponentInChildren<UnityEngine.UI.ScrollRect>(gameObject);
            if (m_scrollRect != null)
            {
                m_scrollRect.enabled = false;
                var t_scrollAreaSize = m_scrollRect.transform as UnityEngine.RectTransform;
                m_scrollAreaSize = new Vector2(t_scrollAreaSize.rect.width, t_scrollAreaSize.rect.height);

                m_content = m_scrollRect.content.gameObject;
            }

            //获取滚动条
            m_scrollBar = GetComponentInChildren<UnityEngine.UI.Scrollbar>(gameObject);
            if (m_scrollBar != null)
            {
                m_scrollBar.gameObject.SetActive(false);
            }

            #region 滚动区关联滚动条
            // Locks scrolling to the list's main axis: both vertical types scroll vertically, and
            // both horizontal types scroll horizontally. The single scroll bar is wired to that
            // axis.
            if (m_listType == enUIListType.Vertical || m_listType == enUIListType.VerticalGrid)
            {
                if (m_scrollBar != null)
                {
                    m_scrollBar.direction = UnityEngine.UI.Scrollbar.Direction.TopToBottom;
                }

                if (m_scrollRect != null)
                {
                    m_scrollRect.horizontal = false;
                    m_scrollRect.vertical = true;
                    m_scrollRect.horizontalScrollbar = null;
                    m_scrollRect.verticalScrollbar = m_scrollBar;
                    m_scrollRect.verticalScrollbarVisibility = UnityEngine.UI.ScrollRect.ScrollbarVisibility.AutoHide;
                }
            }
            else if (m_listType == enUIListType.Horizontal || m_listType == enUIListType.HorizontalGrid)
            {
                if (m_scrollBar != null)
                {
                    m_scrollBar.direction = UnityEngine.UI.Scrollbar.Direction.LeftToRight;
                }

                if (m_scrollRect != null)
                {
                    m_scrollRect.horizontal = true;
                    m_scrollRect.vertical = false;
                    m_scrollRect.horizontalScrollbar = m_scrollBar;
                    m_scrollRect.verticalScrollbar = null;
                    m_scrollRect.horizontalScrollbarVisibility = UnityEngine.UI.ScrollRect.ScrollbarVisibility.AutoHide;
                }
            }
            #endregion

            m_elementScripts  = new List<UINodeListItem>();
            m_unUsedElementScripts = new List<UINodeListItem>();

            UINodeListItem t_elementTemplate = null;
            // An external template is a prefab asset, so it is not renamed or reparented. It is
            // initialized against this list directly.
            if (m_useExternalElement)
            {
                var t_elementTemplateGo = UnityEngine.Resources.Load(m_externalElementPrefabPath, typeof(UnityEngine.GameObject)) as UnityEngine.GameObject;
                t_elementTemplate = t_elementTemplateGo.GetComponent<UINodeListItem>();
                if (t_elementTemplate != null)
                {
                    t_elementTemplate.Initialize(this);

                    m_elementTemplate = t_elementTemplateGo;
                    m_elementName = t_elementTemplateGo.name;
                    m_elementDefaultSize = t_elementTemplate.m_defaultSize;
                }
            }
            else
            {
                //获取元素模板
                t_elementTemplate = GetComponentInChildren<UINodeListItem>(gameObject);
                if (t_elementTemplate != null)
                {
                    t_elementTemplate.Initialize(this);

                    m_elementTemplate = t_elementTemplate.gameObject;
                    m_elementName = t_elementTemplate.gameObject.name;
                    m_elementDefaultSize = t_elementTemplate.m_defaultSize;

                    if (m_elementTemplate != null)
                    {
                        m_elementTemplate.name = m_elementName + "_Template";
                        m_elementTemplate.transform.SetParent(m_poolParent);
                    }
                }
            }

            if (m_elementTemplate != null)
            {
                var t_elementTemplateLinData = m_elementTemplate.GetComponent<UINodeListItem>();
                // Templates that use SetActive for display are deactivated. The others stay active
                // but get an invisible, raycast-ignoring CanvasGroup, which clones copy from
                // Instantiate.
                if (t_elementTemplateLinData != null && t_elementTemplateLinData.m_useSetActiveForDisplay)
                {
                    m_elementTemplate.SetActive(false);
                }
                else
                {
                    if (!m_elementTemplate.activeSelf)
                    {
                        m_elementTemplate.SetActive(true);
                    }

                    UnityEngine.CanvasGroup t_elementTemplateCanvasGroup = m_elementTemplate.GetComponent<UnityEngine.CanvasGroup>();
                    if (t_elementTemplateCanvasGroup == null)
                    {
                        t_elementTemplateCanvasGroup = m_elementTemplate.AddComponent<UnityEngine.CanvasGroup>();
                    }
                    t_elementTemplateCanvasGroup.alpha = 0f;
                    t_elementTemplateCanvasGroup.blocksRaycasts = false;
                }
            }
            
            if (m_content != null)
            {
                m_contentRectTransform = m_content.transform as UnityEngine.RectTransform;
                // Top-left pivot and anchors make anchoredPosition (0,0) align the content's
                // top-left with the viewport's top-left. IsRectInScrollArea and the scroll clamps
                // rely on that.
                m_contentRectTransform.pivot = new UnityEngine.Vector2(0, 1.0f);
                m_contentRectTransform.anchorMin = new UnityEngine.Vector2(0, 1.0f);
                m_contentRectTransform.anchorMax = new UnityEngine.Vector2(0, 1.0f);
                m_contentRectTransform.anchoredPosition = Vector2.zero;
                m_contentRectTransform.localRotation = UnityEngine.Quaternion.identity;
                m_contentRectTransform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                m_lastContentPosition = m_contentRectTransform.anchoredPosition;
            }

            if (m_extraContent != null)
            {
                var t_rectTransform = m_extraContent.transform as UnityEngine.RectTransform;
                t_rectTransform.pivot = new UnityEngine.Vector2(0, 1.0f);
                t_rectTransform.anchorMin = new UnityEngine.Vector2(0, 1.0f);
                t_rectTransform.anchorMax = new UnityEngine.Vector2(0, 1.0f);
                t_rectTransform.anchoredPosition = Vector2.zero;
                t_rectTransform.localRotation = UnityEngine.Quaternion.identity;
                t_rectTransform.localScale = Vector3.one;
                if (m_elementTemplate != null)
                {
                    var t_elementRectTransform = m_elementTemplate.transform as RectTransform;
                    // The extra content takes the template's width and keeps its own height.
                    t_rectTransform.sizeDelta = new Vector2(t_elementRectTransform.rect.width, t_rectTransform.sizeDelta.y);
                }
                if (t_rectTransform.parent != null && m_content != null)
                {
                    // The extra content's parent object, not the extra content itself, is moved
                    // under the content node.
                    t_rectTransform.parent.SetParent(m_content.transform);
                }

                m_extraContent.SetActive(false);
            }

            //根据m_elementAmount构建列表
            SetElementAmount(m_elementAmount);
        }

        private void OnDestroy()
        {
            // Stops any content tween from MoveElement on this object. The guard avoids touching
            // LeanTween before it is set up.
            if (LeanTween.IsInitialised())
            {
                LeanTween.cancel(gameObject);
            }
        }

        private void Update()
        {
            // m_contentRectTransform is null when no ScrollRect with content was found in Init;
            // then nothing is updated.
            if (m_contentRectTransform == null)
            {
                return;
            }

            // Item visibility is refreshed before the ScrollRect toggle, so items reflect the
            // position left by last frame's scrolling.
            UpdateElementsScroll();

            #region 根据需求是否开启滚动区域
            if (m_scrollRect != null && !m_scrollExternal)
            {
                // Scrolling is needed as soon as content exceeds the viewport on either axis.
                if (m_contentSize.x > m_scrollAreaSize.x || m_contentSize.y > m_scrollAreaSize.y)
                {
                    if (!m_scrollRect.enabled)
                    {
                        m_scrollRect.enabled = true;
                        if (m_scrollRect.verticalScrollbar)
                        {
                            m_scrollRect.verticalScrollbar.gameObject.SetActive(true);
                        }
                        if (m_scrollRect.horizontalScrollbar)
                        {
                            m_scrollRect.horizontalScrollbar.gameObject.SetActive(true);
                        }
                    }
                }
                else
                {
                    // Disabling waits until the content is back at the origin (within 0.001 on
                    // both axes). A list that shrank while scrolled stays scrollable until it
                    // returns home.
                    if (IntMathExf.Abs(m_contentRectTransform.anchoredPosition.x) < 0.001 && IntMathExf.Abs(m_contentRectTransform.anchoredPosition.y) < 0.001 && m_scrollRect.enabled)
                    {
                        m_scrollRect.enabled = false;
                        if (m_scrollRect.verticalScrollbar)
                        {
                            m_scrollRect.verticalScrollbar.gameObject.SetActive(false);
                        }
                        if (m_scrollRect.horizontalScrollbar)
                        {
                            m_scrollRect.horizontalScrollbar.gameObject.SetActive(false);
                        }
                    }
                }

                DetectScroll();
            }
            #endregion
        }
        #endregion

        #region method

        protected void DetectScroll()
        {
            // The normalized value is position / (content - area), or 0 when the two sizes are
            // equal. For example, content 1000 wide, area 400 and x at -300 give -0.5. Horizontal
            // values are zero or negative when scrolled; vertical values are zero or positive.
            if (m_contentRectTransform.anchoredPosition != m_lastContentPosition)
            {
                if (m_listType == enUIListType.Horizontal || m_listType == enUIListType.HorizontalGrid)
                {
                    float t_horizontalValue = m_contentSize.x == m_scrollAreaSize.x ? 0 : m_contentRectTransform.anchoredPosition.x / (m_contentSize.x - m_scrollAreaSize.x);
                    OnScrollValueChanged(new UnityEngine.Vector2(t_horizontalValue, 0));
                }
                else if (m_listType == enUIListType.Vertical || m_listType == enUIListType.VerticalGrid)
                {
                    float t_verticalValue = m_contentSize.y == m_scrollAreaSize.y ? 0 : m_contentRectTransform.anchoredPosition.y / (m_contentSize.y - m_scrollAreaSize.y);
                    OnScrollValueChanged(new UnityEngine.Vector2(0, t_verticalValue));
                }

                // This also updates what GetContentPosition returns.
                m_lastContentPosition = m_contentRectTransform.anchoredPosition;
            }
        }

        protected void OnScrollValueChanged(UnityEngine.Vector2 value)
        {
            m_scrollValue = value;

            DispatchScrollChangedEvent();
        }

        public void SetElementAmount(int amount)
        {
            SetElementAmount(amount, null);
        }
        /// <summary>
        /// 设置元素数量
        /// </summary>
        /// <param name="amount"></param>
        public virtual void SetElementAmount(int amount, List<UnityEngine.Vector2> elementsSize)
        {
            if (amount < 0)
            {
                amount = 0;
            }

            if (elementsSize != null && amount != elementsSize.Count)
            {
                UnityEngine.Debug.LogError("List element amount is not equal to the count of elementsSize!!!");
                return;
            }

            // Every live item goes to the pool without Disable, so CreateElement can reuse them in
            // their previous order during the rebuild.
            RecycleElement(false);

            m_elementAmount = amount;
            m_elementsSize = elementsSize;
            ProcessElements();

            // Only items that the rebuild did not take back out of the pool are disabled.
            ProcessUnUsedElement();

            if (m_ZeroTipsObj != null)
            {
                // The zero-items tip is shown exactly when the list is empty.
                if (amount > 0)
                {
                    m_ZeroTipsObj.SetActive(false);
                }
                else
                {
                    m_ZeroTipsObj.SetActive(true);
                }
            }
        }

        /// <summary>
        /// 选中一项
        /// 如果希望自动滚动到选中的元素，请使用SelectElementAndScrollToElement
        /// </summary>
        /// <param name="index"></param>
        public virtual void SelectElement(int index, bool isDispatchSelectedChangeEvent = true)
        {
            BaseSelectElement(index, isDispatchSelectedChangeEvent);
        }

        /// <summary>
        /// Reselecting the same index redisplays the item as selected and dispatches if either flag
        /// allows, but does not call onSelected. A new index deselects the old item, selects the
        /// new one and fires its onSelected. That path dispatches only when
        /// isDispatchSelectedChangeEvent is true.
        /// </summary>
        private void BaseSelectElement(int index, bool isDispatchSelectedChangeEvent = true)
        {
            m_lastSelectedElementIndex = m_selectedElementIndex;
            m_selectedElementIndex = index;

            //选中项一样
            if (m_lastSelectedElementIndex == m_selectedElementIndex)
            {
                if (m_alwaysDispatchSelectedChangeEvent || isDispatchSelectedChangeEvent)
                {
                    DispatchElementSelectChangedEvent();
                }

                var t_item = GetElemenet(m_lastSelectedElementIndex);
                if (t_item != null)
                {
                    t_item.ChangeDisplay(true);
                }
                return;
            }

            // Passing -1 clears the visual selection without selecting anything new.
            if (m_lastSelectedElementIndex >= 0)
            {
                var t_item = GetElemenet(m_lastSelectedElementIndex);
                if (t_item != null)
                {
                    t_item.ChangeDisplay(false);
                }
            }

            if (m_selectedElementIndex >= 0)
            {
                var t_item = GetElemenet(m_selectedElementIndex);
                if (t_item != null)
                {
                    t_item.ChangeDisplay(true);

                    if (t_item.onSelected != null)
                    {
                        t_item.onSelected();
                    }
                }
            }

            if (isDispatchSelectedChangeEvent)
            {
                DispatchElementSelectChangedEvent();
            }
        }

        /// <summary>
        /// 选中一项并滚动到选中项
        /// 会修正滚动的位置，某项不在可滚动区域
        /// </summary>
        /// <param name="index"></param>
        public void SelectElementAndScrollToElement(int index, bool isDispatchSelectedChangeEvent = true)
        {
            BaseSelectElement(index, isDispatchSelectedChangeEvent);

            if (index < 0 || index >= m_elementAmount)
            {
                return;
            }

            m_contentFixScrollTargetPosition = GetContentTargetPosition(index);

            if (m_listType == enUIListType.Horizontal || m_listType == enUIListType.HorizontalGrid)
            {
                if (m_contentRectTransform.anchoredPosition.x != m_contentFixScrollTargetPosition)
                {
                    if (m_scrollRect != null)
                    {
                        // Stops ScrollRect inertia so it does not fight the correction.
                        m_scrollRect.StopMovement();
                    }

                    // For example, target -300 from x = 0 with m_fixScrollTime 0.3 gives -300 / 18
                    // ≈ -16.7 per step. Steps smaller than 0.001 in magnitude jump straight to the
                    // target instead.
                    m_fixScrollSpeed = (m_contentFixScrollTargetPosition - m_contentRectTransform.anchoredPosition.x) / (m_fixScrollTime * 60);
                    if (IntMathExf.Abs(m_fixScrollSpeed) < 0.001f)
                    {
                        m_contentRectTransform.anchoredPosition = new UnityEngine.Vector2(m_contentFixScrollTargetPosition, m_contentRectTransform.anchoredPosition.y);
                    }
                    else
                    {
                        m_fixingScroll = true;
                    }
                    m_scrollRectIsDragged = false;
                }
            }
            else
            {
                if (m_contentRectTransform.anchoredPosition.y != m_contentFixScrollTargetPosition)
                {
                    if (m_scrollRect != null)
                    {
                        m_scrollRect.StopMovement();
                    }

                    // The vertical step is taken as current minus target, the reverse of the
                    // horizontal formula.
                    m_fixScrollSpeed = (m_contentRectTransform.anchoredPosition.y - m_contentFixScrollTargetPosition) / (m_fixScrollTime * 60);
                    if (IntMathExf.Abs(m_fixScrollSpeed) < 0.001f)
                    {
                        m_contentRectTransform.anchoredPosition = new UnityEngine.Vector2(m_contentRectTransform.anchoredPosition.x, m_contentFixScrollTargetPosition);
                    }
                    else
                    {
                        m_fixingScroll = true;
                    }
                    m_scrollRectIsDragged = false;
                }
            }
        }

        /// <summary>
        /// 获取元素数量
        /// </summary>
        /// <returns></returns>
        public int GetElementAmount()
        {
            return m_elementAmount;
        }

        /// <summary>
        /// Only live items are searched. An item that is not found returns 0, the same as the first
        /// index.
        /// </summary>
        public int GetElementIndex(UnityEngine.GameObject item)
        {
            for (int i = 0; i < m_elementScripts.Count; i++)
            {
                if (m_elementScripts[i].gameObject == item)
                {
                    return m_elementScripts[i].m_index;
                }
            }
            return 0;
        }

        /// <summary>
        /// 获取元素
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public UINodeListItem GetElemenet(int index)
        {
            if (index < 0 || index >= m_elementAmount)
            {
                return null;
            }

            if (m_useOptimized)
            {
                // Optimized mode needs a linear search, because live items are only the visible
                // subset and are kept in creation order.
                for (int i = 0; i < m_elementScripts.Count; i++)
                {
                    if (m_elementScripts[i].m_index == index)
                    {
                        return m_elementScripts[i];
                    }
                }
                return null;
            }
            else
            {
                if (index < 0 || index >= m_elementScripts.Count)
                {
                    return null;
                }
                // Non-optimized mode creates every index in order and never removes items during
                // scrolling, so the list position equals the index.
                return m_elementScripts[index];
            }
        }

        /// <summary>
        /// 获取选中的元素
        /// </summary>
        /// <returns></returns>
        public UINodeListItem GetSelectedElement()
        {
            return GetElemenet(m_selectedElementIndex);
        }
        /// <summary>
        /// 获取最近选中的元素
        /// </summary>
        /// <returns></returns>
        public UINodeListItem GetLastSelectedElement()
        {
            return GetElemenet(m_lastSelectedElementIndex);
        }

        /// <summary>
        /// 获取选中的索引
        /// </summary>
        /// <returns></returns>
        public int GetSelectedIndex()
        {
            return m_selectedElementIndex;
        }

        /// <summary>
        /// 获取最近选中的索引
        /// </summary>
        /// <returns></returns>
        public int GetLastSelectedIndex()
        {
            return m_lastSelectedElementIndex;
        }

        /// <summary>
        /// True when the element's rectangle overlaps the viewport at the current content position.
        /// The rectangle comes from the layout table in optimized mode, or from the live item
        /// otherwise.
        /// </summary>
        public bool IsElementInScrollArea(int index)
        {
            if (index < 0 || index >= m_elementAmount)
            {
                return false;
            }

            if (m_useOptimized)
            {
                if (m_elementsRect == null || index >= m_elementsRect.Count)
                {
                    return false;
                }
                var t_ElementRect = m_elementsRect[index];
                return IsRectInScrollArea(ref t_ElementRect);
            }
            else
            {
                if (m_elementScripts == null || index >= m_elementScripts.Count)
                {
                    return false;
                }
                var t_elementRect = m_elementScripts[index].m_rect;
                return IsRectInScrollArea(ref t_elementRect);
            }
        }

        /// <summary>
        /// Items not in the live list are rejected, including pooled items that still carry an old
        /// index.
        /// </summary>
        public bool IsElementInScrollArea(UINodeListItem elem)
        {
            if (elem == null || elem.m_index < 0 || elem.m_index >= m_elementAmount || !m_elementScripts.Contains(elem))
            {
                return false;
            }

            if (m_useOptimized)
            {
                if (m_elementsRect == null || elem.m_index >= m_elementsRect.Count)
                {
                    return false;
                }

                var t_ElementRect = m_elementsRect[elem.m_index];
                return IsRectInScrollArea(ref t_ElementRect);
            }
            else
            {
                var t_elementRect = elem.m_rect;
                return IsRectInScrollArea(ref t_elementRect);
            }
        }

        public UnityEngine.Vector2 GetScrollValue()
        {
            return m_scrollValue;
        }

        public void ResetContentPosition()
        {
            if (LeanTween.IsInitialised())
            {
                LeanTween.cancel(gameObject);
            }

            if (m_contentRectTransform != null)
            {
                m_contentRectTransform.anchoredPosition = UnityEngine.Vector2.zero;
            }
        }

        /// <summary>
        /// The locate callback returns a delta for the content position that brings the element
        /// fully into view along each axis, or zero if it already fits. For example, area width
        /// 400, content x -100, left 450 and width 100 give point 350. The right edge 450 exceeds
        /// 400, so the delta x is -50.
        /// </summary>
        public void MoveElementInScrollArea(int index, bool moveImmediately)
        {
            MoveElement(index, moveImmediately, delegate (stRect rect)
            {
                var t_elemPoint = Vector2.zero;
                t_elemPoint.x = m_contentRectTransform.anchoredPosition.x + rect.m_left;
                t_elemPoint.y = m_contentRectTransform.anchoredPosition.y + rect.m_top;

                var t_newContentPosition = Vector2.zero;

                if (t_elemPoint.x < 0)
                {
                    t_newContentPosition.x = -t_elemPoint.x;
                }
                else if (t_elemPoint.x + rect.m_width > m_scrollAreaSize.x)
                {
                    t_newContentPosition.x = m_scrollAreaSize.x - (t_elemPoint.x + rect.m_width);
                }

                // A point above 0 means the item's top is above the viewport's top edge, so the
                // content moves down by that amount.
                if (t_elemPoint.y > 0)
                {
                    t_newContentPosition.y = -t_elemPoint.y;
                }
                else if (t_elemPoint.y - rect.m_height < -m_scrollAreaSize.y)
                {
                    t_newContentPosition.y = -m_scrollAreaSize.y - (t_elemPoint.y - rect.m_height);
                }

                return t_newContentPosition;
            });
        }

        /// <summary>
        /// Moves the element's top-left to the viewport origin, capped at the furthest scroll. For
        /// example, area height 400, content 1000, content y 0 and item top -700 give min(700, 600)
        /// = 600, the last scrollable position.
        /// </summary>
        public void MoveElementToTop(int index, bool moveImmediately)
        {
            MoveElement(index, moveImmediately, delegate (stRect rect)
            {
                var t_elemPoint = Vector2.zero;
                t_elemPoint.x = m_contentRectTransform.anchoredPosition.x + rect.m_left;
                t_elemPoint.y = m_contentRectTransform.anchoredPosition.y + rect.m_top;

                var t_newContentPosition = Vector2.zero;
                t_newContentPosition.x = UnityEngine.Mathf.Min(-t_elemPoint.x, m_contentSize.x - m_scrollAreaSize.x);
                t_newContentPosition.y = UnityEngine.Mathf.Min(-t_elemPoint.y, m_contentSize.y - m_scrollAreaSize.y);

                return t_newContentPosition;
            });
        }

        /// <summary>
        /// Reads the rectangle from the layout table in optimized mode, or from the live item
        /// otherwise, and returns silently if none exists. Animated moves cancel any running tween
        /// first, so only the latest move drives the content.
        /// </summary>
        private void MoveElement(int index, bool moveImmediately, Func<stRect, UnityEngine.Vector2> locate)
        {
            if (index < 0 || index >= m_elementAmount)
            {
                return;
            }

            stRect t_elementRect;
            if (m_useOptimized)
            {
                if (index >= m_elementsRect.Count)
                {
                    return;
                }
                t_elementRect = m_elementsRect[index];
            }
            else
            {
                if (index >= m_elementScripts.Count)
                {
                    return;
                }
                t_elementRect = m_elementScripts[index].m_rect;
            }

            var t_newContentPosition = locate(t_elementRect);
            if (moveImmediately)
            {
                // The delta is added to the current position rather than assigned.
                m_contentRectTransform.anchoredPosition += t_newContentPosition;
            }
            else
            {
                var t_endPos = m_contentRectTransform.anchoredPosition + t_newContentPosition;
                LeanTween.cancel(this.gameObject);
                LeanTween.value(gameObject, (UnityEngine.Vector2 pos) => 
                {
                    m_contentRectTransform.anchoredPosition = pos;
                }, 
                    m_contentRectTransform.anchoredPosition, 
                    t_endPos, m_fSpeed);
            }
        }

        /// <summary>
        /// 是否是当前选中的索引
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual bool IsSelectedIndex(int index)
        {
            return m_selectedElementIndex == index;
        }

        /// <summary>
        /// ProcessElements shows the extra content again on the next rebuild with a non-empty list,
        /// regardless of a prior HideExtraContent.
        /// </summary>
        public void ShowExtraContent()
        {
            if (m_extraContent != null)
            {
                m_extraContent.SetActive(true);
            }
        }

        public void HideExtraContent()
        {
            if (m_extraContent != null)
            {
                m_extraContent.SetActive(false);
            }
        }
        #endregion
        #region dispatch event
        protected void DispatchElementSelectChangedEvent()
        {
            if (onListSelectChanged != null)
            {
                onListSelectChanged(m_selectedElementIndex);
            }
        }
        #endregion

        #region dynamic operation interface

        /// <summary>
        /// Clamps x to [area - content, 0] and y to [0, content - area], each only when the offset
        /// has a component on that axis. For example, content 1000 tall, area 400, y 550 and offset
        /// +100 give 650, which is clamped to 600.
        /// </summary>
        public void MoveContent(UnityEngine.Vector2 offset)
        {
            if (m_contentRectTransform != null)
            {
                var t_posOfContainer = (m_content.transform as UnityEngine.RectTransform).anchoredPosition;
                t_posOfContainer += offset;
                if (offset.x != 0)
                {
                    if (t_posOfContainer.x > 0)
                    {
                        t_posOfContainer.x = 0;
                    }
                    else if (t_posOfContainer.x + m_contentSize.x < m_scrollAreaSize.x)
                    {
                        t_posOfContainer.x = m_scrollAreaSize.x - m_contentSize.x;
                    }
                }

                if (offset.y != 0)
                {
                    if (t_posOfContainer.y < 0)
                    {
                        t_posOfContainer.y = 0;
                    }
                    else if (m_contentSize.y - t_posOfContainer.y < m_scrollAreaSize.y)
                    {
                        t_posOfContainer.y = m_contentSize.y - m_scrollAreaSize.y;
                    }
                }
                m_contentRectTransform.anchoredPosition = t_posOfContainer;
            }
        }
        #endregion

        #region getter and setter
        public UnityEngine.Vector2 GetEelementDefaultSize()
        {
            return m_elementDefaultSize;
        }

        /// <summary>
        /// Affects only later layouts; call SetElementAmount to relayout with the new size.
        /// </summary>
        public void SetEelementDefaultSize(UnityEngine.Vector2 vec)
        {
            m_elementDefaultSize = vec;
        }

        public UnityEngine.Vector2 GetContentSize()
        {
            return m_contentSize;
        }

        public UnityEngine.Vector2 GetScrollAreaSize()
        {
            return m_scrollAreaSize;
        }

        /// <summary>
        /// 获取Content的位置
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Vector2 GetContentPosition()
        {
            // Returns the position recorded by Init or DetectScroll, not the live transform. It
            // lags behind while m_scrollExternal is set.
            return m_lastContentPosition;
        }


        #endregion

        #region dispatch event

        /// <summary>
        /// The argument is the selected index; listeners that need the scroll amount must call
        /// GetScrollValue.
        /// </summary>
        protected void DispatchScrollChangedEvent()
        {
            if (onListScrollChanged != null)
            {
                onListScrollChanged(m_selectedElementIndex);
            }
        }
        #endregion

        /// <summary>
        /// The same test Update uses to decide whether to enable the ScrollRect.
        /// </summary>
        public bool IsNeedScroll()
        {
            return m_contentSize.x > m_scrollAreaSize.x || m_contentSize.y > m_scrollAreaSize.y;
        }

        #region private method
        /// <summary>
        /// m_elementLayoutOffset shifts the first element along the main axis only. In optimized
        /// mode visibility is judged against the content's current position, so after a rebuild
        /// only items overlapping the viewport at that position are created.
        /// </summary>
        protected virtual void ProcessElements()
        {
            m_contentSize = UnityEngine.Vector2.zero;

            var t_posFirstElement = UnityEngine.Vector2.zero;
            if (m_listType == enUIListType.Vertical || m_listType == enUIListType.VerticalGrid)
            {
                t_posFirstElement.y += m_elementLayoutOffset;
            }
            else
            {
                t_posFirstElement.x += m_elementLayoutOffset;
            }

            //计算元素的布局信息
            for (int i = 0; i < m_elementAmount; i++)
            {
                // LayoutElement advances t_posFirstElement, so after the loop it holds where the
                // next element would go. The extra content is placed there.
                var rect = LayoutElement(i, ref m_contentSize, ref t_posFirstElement);
                if (i < m_elementsRect.Count)
                {
                    m_elementsRect[i] = rect;
                }
                else
                {
                    m_elementsRect.Add(rect);
                }

                if (m_useOptimized)
                {
                    if (IsRectInScrollArea(ref rect))
                    {
                        CreateElement(i, ref rect);
                    }
                }
                else
                {
                    CreateElement(i, ref rect);
                }
            }

            //新增额外的content
            if (m_extraContent != null)
            {
                if (m_elementAmount > 0)
                {
                    ProcessExtraContent(ref m_contentSize, t_posFirstElement);
                }
                else
                {
                    m_extraContent.SetActive(false);
                }
            }

            //调整content的大小
            ResizeContent(ref m_contentSize, false);
        }

        /// <summary>
        /// Extra content sits at the next layout slot. The content grows along the main axis by its
        /// size plus one spacing.
        /// </summary>
        private void ProcessExtraContent(ref UnityEngine.Vector2 contentSize, UnityEngine.Vector2 offset)
        {
            var t_extraContentRT = m_extraContent.transform as UnityEngine.RectTransform;

            t_extraContentRT.anchoredPosition = offset;
            m_extraContent.SetActive(true);

            if (m_listType == enUIListType.Horizontal || m_listType == enUIListType.HorizontalGrid)
            {
                contentSize.x += t_extraContentRT.rect.width + m_elementSpacing.x;
            }
            else
            {
                contentSize.y += t_extraContentRT.rect.height + m_elementSpacing.y;
            }
        }

        /// <summary>
        /// The first pass removes off-screen items and advances i only when nothing was removed,
        /// because removal shifts the list. The second pass creates any visible index with no live
        /// item. Recycled items are not disabled; the inactive pool parent hides them.
        /// </summary>
        protected void UpdateElementsCrollWithRecyle()
        {
            // 回收不显示的item
            int i = 0;
            while (i < m_elementScripts.Count)
            {

                if (!IsRectInScrollArea(ref m_elementScripts[i].m_rect))
                {
                    RecycleElement(m_elementScripts[i], false);
                }
                else
                {
                    i++;
                }
            }

            // 加载新的元素
            for (var j = 0; j < m_elementAmount && j < m_elementsRect.Count; ++j)
            {
                var t_rect = m_elementsRect[j];
                if (IsRectInScrollArea(ref t_rect))
                {
                    var t_isExist = false;
                    for (i = 0; i < m_elementScripts.Count; i++)
                    {
                        if (m_elementScripts[i].m_index == j)
                        {
                            t_isExist = true;
                            break;
                        }
                    }
                    if (!t_isExist)
                    {
                        CreateElement(j, ref t_rect);
                    }
                }
            }
        }

        /// <summary>
        /// Items are never removed here. Off-screen items are parked under the inactive pool
        /// parent, and items coming back are reparented, relocated and rescaled to one. SetParent
        /// keeps the world transform, which would otherwise alter their local scale.
        /// </summary>
        private void UpdateElementsScrollNormal()
        {
            for (int j = 0; j < m_elementScripts.Count; j++)
            {
                if (IsRectInScrollArea(ref m_elementScripts[j].m_rect))
                {
                    if (m_elementScripts[j].transform.parent != m_content.transform)
                    {
                        m_elementScripts[j].transform.SetParent(m_content.transform);
                        m_elementScripts[j].ReLocation();
                        m_elementScripts[j].transform.localScale = UnityEngine.Vector3.one;
                    }
                }
                else
                {
                    if (m_elementScripts[j].transform.parent != m_poolParent)
                    {
                        m_elementScripts[j].transform.SetParent(m_poolParent);
                    }
                }
            }
        }

        protected void UpdateElementsScroll()
        {
            if (m_useOptimized)
            {
                UpdateElementsCrollWithRecyle();
                return;
            }

            UpdateElementsScrollNormal();
        }

        /// <summary>
        /// Per-element sizes apply only to width in Horizontal lists and height in Vertical lists;
        /// grids always use the default size. Coordinates are truncated to int, and the content
        /// grows to the largest right edge and deepest bottom.
        /// </summary>
        protected stRect LayoutElement(int index, ref UnityEngine.Vector2 contentSize, ref UnityEngine.Vector2 offset)
        {
            var itemRect = new stRect();
            itemRect.m_width = (int)(m_elementsSize == null || m_listType == enUIListType.Vertical || m_listType == enUIListType.VerticalGrid || m_listType == enUIListType.HorizontalGrid ? m_elementDefaultSize.x : m_elementsSize[index].x);
            itemRect.m_height = (int)(m_elementsSize == null || m_listType == enUIListType.Horizontal || m_listType == enUIListType.VerticalGrid || m_listType == enUIListType.HorizontalGrid ? m_elementDefaultSize.y : m_elementsSize[index].y);
            itemRect.m_left = (int)offset.x;
            itemRect.m_top = (int)offset.y;
            itemRect.m_right = itemRect.m_left + itemRect.m_width;
            itemRect.m_bottom = itemRect.m_top - itemRect.m_height;
            itemRect.m_center = new UnityEngine.Vector2(itemRect.m_left + itemRect.m_width * 0.5f, itemRect.m_top - itemRect.m_height * 0.5f);

            if (itemRect.m_right > contentSize.x)
            {
                contentSize.x = itemRect.m_right;
            }

            if (-itemRect.m_bottom > contentSize.y)
            {
                contentSize.y = -itemRect.m_bottom;
            }

            switch (m_listType)
            {
                case enUIListType.Vertical:
                    offset.y -= (itemRect.m_height + m_elementSpacing.y);
                    break;
                case enUIListType.Horizontal:
                    offset.x += (itemRect.m_width + m_elementSpacing.x);
                    break;
                // A row wraps when the next item would overflow the area width. For example, width
                // 100, spacing 10 and area 350 place items at x 0, 110 and 220; the next x 330 +
                // 100 > 350 wraps to x 0 on a new row. Wrapping resets to 0, not to the layout
                // offset.
                case enUIListType.VerticalGrid:
                    offset.x += (itemRect.m_width + m_elementSpacing.x);

                    if (offset.x + itemRect.m_width > m_scrollAreaSize.x)
                    {
                        offset.x = 0;
                        offset.y -= (itemRect.m_height + m_elementSpacing.y);
                    }
                    break;
                // The column analogue: y steps down and resets to 0 in the next column once -y +
                // height exceeds the area height.
                case enUIListType.HorizontalGrid:
                    offset.y -= (itemRect.m_height + m_elementSpacing.y);
                    if (-offset.y + itemRect.m_height > m_scrollAreaSize.y)
                    {
                        offset.y = 0;
                        offset.x += (itemRect.m_width + m_elementSpacing.x);
                    }
                    break;
            }

            return itemRect;
        }

        /// <summary>
        /// Auto-adjust and auto-centering are exclusive, with auto-adjust winning. The content is
        /// then raised to at least the scroll area in both axes. Centering offsets are applied
        /// after any position reset, so they take precedence.
        /// </summary>
        protected virtual void ResizeContent(ref UnityEngine.Vector2 size, bool resetPosition)
        {
            var t_deltaHorizontal = 0f;
            var t_deltaVertical = 0f;

            if (m_autoAdjustScrollAreaSize)
            {
                var t_scrollAreaSize = m_scrollAreaSize;
                m_scrollAreaSize = size;

                if (m_scrollAreaSize.x > m_scrollRectAreaMaxSize.x)
                {
                    m_scrollAreaSize.x = m_scrollRectAreaMaxSize.x;
                }

                if (m_scrollAreaSize.y > m_scrollRectAreaMaxSize.y)
                {
                    m_scrollAreaSize.y = m_scrollRectAreaMaxSize.y;
                }

                var t_deltaScrollAreaSize = m_scrollAreaSize - t_scrollAreaSize;
                if (t_deltaScrollAreaSize != UnityEngine.Vector2.zero)
                {
                    var t_scrollArea = gameObject.transform as UnityEngine.RectTransform;
                    // The list's own rect is resized only when it is not stretched, meaning both
                    // anchors coincide.
                    if (t_scrollArea.anchorMin == t_scrollArea.anchorMax)
                    {
                        t_scrollArea.sizeDelta += t_deltaScrollAreaSize;
                    }
                }
            }
            else if (m_autoCenteredElements)
            {
                if (m_listType == enUIListType.Vertical && size.y < m_scrollAreaSize.y)
                {
                    // For example, area 500, size 300 and spacing 10 give (300 - 10 - 500) / 2 =
                    // -105, which moves the content down by 105.
                    t_deltaVertical = (size.y - m_elementSpacing.y - m_scrollAreaSize.y) / 2;
                }
                else if (m_listType == enUIListType.Horizontal && size.x < m_scrollAreaSize.x)
                {
                    t_deltaHorizontal = (m_scrollAreaSize.x - (size.x - m_elementSpacing.x)) / 2;
                }
                else if (m_listType == enUIListType.VerticalGrid && size.x < m_scrollAreaSize.x)
                {
                    // Widens size to a full row of default-size items before centering. For
                    // example, size 210, item 100, spacing 10 and area 500 grow to 320, then 430;
                    // 540 does not fit, so the offset is (500 - 420) / 2 = 40.
                    while (true)
                    {
                        var t_newSizeX = size.x + m_elementDefaultSize.x + m_elementSpacing.x;
                        if (t_newSizeX > m_scrollAreaSize.x)
                        {
                            break;
                        }
                        size.x = t_newSizeX;
                    }
                    t_deltaHorizontal = (m_scrollAreaSize.x - (size.x - m_elementSpacing.x)) / 2;
                }
            }

            if (size.x < m_scrollAreaSize.x)
            {
                size.x = m_scrollAreaSize.x;
            }

            if (size.y < m_scrollAreaSize.y)
            {
                size.y = m_scrollAreaSize.y;
            }

            if (m_contentRectTransform != null)
            {
                m_contentRectTransform.sizeDelta = size;

                if (resetPosition)
                {
                    m_contentRectTransform.anchoredPosition = UnityEngine.Vector2.zero;
                }

                if (m_autoCenteredElements)
                {
                    if (t_deltaHorizontal != 0)
                    {
                        m_contentRectTransform.anchoredPosition = new UnityEngine.Vector2(t_deltaHorizontal, m_contentRectTransform.anchoredPosition.y);
                    }
                    if (t_deltaVertical != 0)
                    {
                        m_contentRectTransform.anchoredPosition = new UnityEngine.Vector2(m_contentRectTransform.anchoredPosition.x, t_deltaVertical);
                    }
                }
            }
        }
        /// <summary>
        /// Returns 0 for out-of-range indices. Horizontally, the result places the element's center
        /// at m_stepListCenter. For example, center 200 and element center x 650 give -450, which
        /// stays inside the clamp range [-600, 0] for area 400 and content 1000.
        /// </summary>
        protected float GetContentTargetPosition(int selectedIndex)
        {
            if (selectedIndex < 0 || selectedIndex >= m_elementAmount)
            {
                return 0;
            }

            var t_contentTargetPosition = 0f;
            if (m_listType == enUIListType.Horizontal || m_listType == enUIListType.HorizontalGrid)
            {
                t_contentTargetPosition = m_stepListCenter - m_elementsRect[selectedIndex].m_center.x;

                if (m_isLimitEdge)
                {
                    if (t_contentTargetPosition > 0)
                    {
                        t_contentTargetPosition = 0;
                    }
                    else if (t_contentTargetPosition < (m_scrollAreaSize.x - m_contentSize.x))
                    {
                        t_contentTargetPosition = m_scrollAreaSize.x - m_contentSize.x;
                    }
                }
            }
            else
            {
                // Vertically, the result is the element center's y minus m_stepListCenter, with
                // the same [area - content, 0] clamp.
                t_contentTargetPosition = m_elementsRect[selectedIndex].m_center.y - m_stepListCenter;

                if (m_isLimitEdge)
                {
                    if (t_contentTargetPosition > 0)
                    {
                        t_contentTargetPosition = 0;
                    }
                    else if (t_contentTargetPosition < (m_scrollAreaSize.y - m_contentSize.y))
                    {
                        t_contentTargetPosition = m_scrollAreaSize.y - m_contentSize.y;
                    }
                }
            }

            return t_contentTargetPosition;
        }

        /// <summary>
        /// Converts the rectangle to viewport coordinates and tests for overlap. Touching edges
        /// count as visible. For example, area width 400, content x -500, left 450 and width 100
        /// give point -50, and its right edge at 50 ≥ 0 is visible.
        /// </summary>
        protected bool IsRectInScrollArea(ref stRect rect)
        {
            var t_elemPoint = UnityEngine.Vector2.zero;
            t_elemPoint.x = m_contentRectTransform.anchoredPosition.x + rect.m_left;
            t_elemPoint.y = m_contentRectTransform.anchoredPosition.y + rect.m_top;

            if (t_elemPoint.x + rect.m_width < 0 || t_elemPoint.x > m_scrollAreaSize.x || t_elemPoint.y - rect.m_height > 0 || t_elemPoint.y < -m_scrollAreaSize.y)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Drains from the front, so the pool receives the items in their list order. Each item
        /// optionally receives Disable and is moved under the hidden pool parent.
        /// </summary>
        protected void RecycleElement(bool disableElement)
        {
            if (m_elementScripts == null)
            {
                return;
            }
            while(m_elementScripts.Count > 0)
            {
                var element = m_elementScripts[0];
                m_elementScripts.RemoveAt(0);
                if(disableElement)
                {
                    element.Disable();
                }
                m_unUsedElementScripts.Add(element);
                element.transform.SetParent(m_poolParent);
            }
        }

        /// <summary>
        /// Removal is by reference. Callers iterating m_elementScripts must account for the list
        /// shrinking.
        /// </summary>
        protected void RecycleElement(UINodeListItem elementScript, bool disableElement)
        {
            if (disableElement)
            {
                elementScript.Disable();
            }
            m_elementScripts.Remove(elementScript);
            elementScript.transform.SetParent(m_poolParent);
            m_unUsedElementScripts.Add(elementScript);
        }
        /// <summary>
        /// Reuses the first pooled item if any, otherwise clones the template under the content and
        /// initializes it. With an empty pool and no template it returns null and adds nothing. The
        /// new item is appended, so creation order is list order.
        /// </summary>
        protected UINodeListItem CreateElement(int index, ref stRect rect)
        {
            UINodeListItem script = null;

            if (m_unUsedElementScripts != null
                && m_unUsedElementScripts.Count > 0)
            {
                script = m_unUsedElementScripts[0];
                script.transform.SetParent(m_content.transform);
                m_unUsedElementScripts.RemoveAt(0);
            }
            else
            {
                if (m_elementTemplate != null)
                {
                    UnityEngine.GameObject t_item = UnityEngine.Object.Instantiate(m_elementTemplate);
                    if (t_item != null)
                    {
                        t_item.transform.SetParent(m_content.transform);
                        t_item.transform.localScale = UnityEngine.Vector3.one;
                        script = t_item.GetComponent<UINodeListItem>();
                        script.Initialize(this);
                    }
                }
            }

            if (script != null)
            {
                // Enable receives the layout rectangle and whether this index is currently
                // selected.
                script.Enable(this, index, m_elementName, ref rect, IsSelectedIndex(index));
                m_elementScripts.Add(script);
            }

            return script;
        }

        /// <summary>
        /// Runs after a rebuild, so it disables only the items that the rebuild did not reuse.
        /// </summary>
        protected void ProcessUnUsedElement()
        {
            if (m_unUsedElementScripts != null
                && m_unUsedElementScripts.Count > 0)
            {
                for (int i = 0; i < m_unUsedElementScripts.Count; ++i)
                {
                    m_unUsedElementScripts[i].Disable();
                }
            }
        }
        #endregion
    }
}
