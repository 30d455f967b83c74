/*
 * A single element of a UINodeList. Initialize records the element's default sprite, colour, size
 * and text colour, and pins its RectTransform to a top-left anchor. Enable and Disable show or
 * hide the element either through SetActive or through a CanvasGroup. Enable renames the object by
 * its index, copies the layout rectangle, repositions the element, and then lets ChangeDisplay
 * apply the selected or unselected look. OnSelected passes a UI event back to the owning list. In
 * CanvasGroup mode, Initialize must run before Enable or Disable, because it creates the group.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Biped;

namespace Biped {
/// <summary>
/// ReLocation reads only width, height, left and top. Top is used directly as the y of the anchored
/// position.
/// </summary>
public struct stRect{
	public int m_width, m_height;
	public int m_top, m_bottom, m_left, m_right;
	public Vector2 m_center;
	public static stRect sharedRect = new stRect();
}

public class UINodeListItem : MonoBehaviour {

	#region ElementPropterty 属性

	public GameObject m_seletedBackObj;				// 选中的背景对象
	public GameObject m_selectFrontObj;				// 选中的前景对象
	public Animator m_selectAnimator;				// 选中的动画
	public Sprite m_selectedSprite;					// 选中的图片资源
	[HideInInspector]
	public Sprite m_defaultSprite;					// 默认的图片资源
	public bool m_IsSetDefaultRotation = true;			//是否设置默认的Z轴旋转
	[HideInInspector]
	public Color m_defaultColor;					// 默认的颜色
	[HideInInspector]
	public Color m_defaultTextColor = Color.white;					// 默认的文字颜色

	public Text m_textObj;					// 文字对象
	public Text[] m_textOtherObj = new Text[0];			// 其他的文字对象

	public Color m_selectTextColor = Color.white;		// 选中的文字颜色

	[HideInInspector]
	public Vector2 m_defaultSize;					// 默认的大小

	[HideInInspector]
	public int m_index;							// 此组件的下标编号

	private Image m_image;					// Image组件
	public stRect m_rect;							// 结构体Rect 此为节点相关联的规则
	/// <summary>
	/// When this is false, the object stays active and a CanvasGroup's alpha and raycast blocking
	/// do the showing and hiding instead.
	/// </summary>
	public bool m_useSetActiveForDisplay;					// 表示是否使用setActive来显示/隐藏UI
	/// <summary>
	/// Hidden in Initialize. ChangeDisplay shows it only on the list's last element.
	/// </summary>
	public GameObject m_lastBoundary;						// 最后一个边界
	public float m_delayedFadein;				// 延时淡入
	private bool m_delayedFadePlayed = false;

	public bool m_autoAddUIEventScript = true;			// 自动添加UI事件

	[HideInInspector]
	public UINodeList m_belongedListScript;					// 所属列表脚本

	// 当控件被选中时,触发这个事件
	public delegate void OnSelectedDelegate();
	public OnSelectedDelegate onSelected = null;

	#endregion

	#region PublicMethod
	private CanvasGroup m_canvasGroup;
	private bool m_isInitialized = false;
	/// <summary>
	/// 初始化
	/// </summary>
	public void Initialize(UINodeList formScript) {
		// Repeated calls do nothing, so the defaults captured on the first call are never
		// overwritten by a later selected look.
		if (m_isInitialized) {
			return;
		}
		m_isInitialized = true;

		// 获得组件对象
		this.m_image = this.gameObject.GetComponent<Image> ();
		
		// 存储下默认的图片、颜色
		if (this.m_image != null) {
			this.m_defaultSprite = this.m_image.sprite;	
			this.m_defaultColor = this.m_image.color;
		}

		// A CanvasGroup is needed only in alpha mode. One is added if none exists.
		if (!m_useSetActiveForDisplay) {
			m_canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
			if (m_canvasGroup == null) {
				m_canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
			}
		}

		// The size must be read before InitRectTransform changes the anchors. It is then written
		// back as sizeDelta, which keeps the visible size unchanged.
		m_defaultSize = GetDefaultSize();
		// 初始化RectTransform属性
		InitRectTransform();

		if (m_textObj != null) {
			m_defaultTextColor = m_textObj.color;
			m_textObj.color = m_defaultTextColor;
		}

		if (m_lastBoundary != null)
			m_lastBoundary.SetActive(false);
	}

	/// <summary>
	/// The base version reads the current rect's width and height. Subclasses can return another
	/// base size.
	/// </summary>
	protected virtual Vector2 GetDefaultSize() {
		return new Vector2(((RectTransform)this.gameObject.transform).rect.width, ((RectTransform)this.gameObject.transform).rect.height);
	}

	/// <summary>
	/// 激活组件、改变活动页显示
	/// </summary>
	/// <param name="index">OU中传递过来的下标值</param>
	/// <param name="name">OU中设定的名字</param>
	/// <param name="rect">OU中设定的ARect结构体规则</param>
	/// <param name="selected">用VT组传过来的值决定是否选中组合</param>
	public void Enable(UINodeList belongedList, int index, string name, ref stRect rect, bool selected)
	{
		m_belongedListScript = belongedList;

		this.m_index = index;

		// 修改对象的名字
		this.gameObject.name = name + "_" + index;

		if(this.m_useSetActiveForDisplay){
			this.gameObject.SetActive(true);
		}
		else{
			m_canvasGroup.alpha = 1;
			m_canvasGroup.blocksRaycasts = true;
		}
		
		// 修改其在方块中的位置
		this.SetRect (ref rect);

		DispatchOnEnableEvent();

		// In SetActive mode the object is already active at this point, so the animator's
		// activeInHierarchy check can pass.
		ChangeDisplay (selected);
	}

	/// <summary>
	/// 使组件失效
	/// </summary>
	public void Disable()
	{
		if (this.m_useSetActiveForDisplay) {
			this.gameObject.SetActive(false);
		}
		else {
			m_canvasGroup.alpha = 0;
			m_canvasGroup.blocksRaycasts = false;
		}

		// Disable leaves the selection look as it is. The next Enable reapplies it.
		DispatchOnDisableEvent();
	}

	/// <summary>
	/// The BaseEventData argument lets this method be wired to an event trigger. The argument
	/// itself is ignored, and only m_index is reported to the list.
	/// </summary>
	public void OnSelected(BaseEventData baseEventData) {

		m_belongedListScript.SelectElement(m_index, true);
	}

	#endregion

	#region PublicMethod
	/// <summary>
	/// 改变显示状态
	/// </summary>
	/// <param name="selected">Selectedd可用bool值, true表示选中,false表示非选中</param>
	public virtual void ChangeDisplay(bool selected) {
		// 判断选择取值
		if (this.m_image != null && this.m_selectedSprite != null) {
			if (selected == true) {
				// Selecting keeps the default RGB but replaces the alpha. Deselecting restores the
				// captured colour. The image colour changes only when a selected sprite is
				// assigned.
				m_image.color = new Color( m_defaultColor.r, m_defaultColor.g, m_defaultColor.b, 255);
			} else {
				m_image.color = m_defaultColor;
			}
		}

		// 判断是否有选中的前景
		if (this.m_selectFrontObj != null)
			this.m_selectFrontObj.SetActive(selected);

		// 判断是否有动画运行
		if (this.m_selectAnimator != null && this.m_selectAnimator.gameObject.activeInHierarchy) {

			// Both triggers are cleared first, so a pending trigger for the opposite state cannot
			// fire after this one.
			this.m_selectAnimator.ResetTrigger("Select");
			this.m_selectAnimator.ResetTrigger("UnSelect");

			if (selected) {

				this.m_selectAnimator.SetTrigger("Select");
			} else {

				this.m_selectAnimator.SetTrigger("UnSelect");
			}
		}

		// 判断是否有背景对象
		if (this.m_seletedBackObj != null)
			this.m_seletedBackObj.SetActive(selected);

		// 判断是否有文字对象
		if (this.m_textObj != null) {
			SetSelectedTextStyle(this.m_textObj, selected);
		}

		// 判断是否有其他的文字对象
		for (int i = 0; i < m_textOtherObj.Length; i++) {
			if (m_textOtherObj[i] != null)
				m_textOtherObj[i].color = selected ? m_selectTextColor : m_defaultTextColor;
		}

		if (m_belongedListScript && m_lastBoundary) {
			// For example, in a list of 5 elements only index 4 shows the boundary.
			m_lastBoundary.SetActive(m_index == m_belongedListScript.GetElementAmount()-1);
		}
	}

	private void SetSelectedTextStyle(Text txt, bool bSelected)
	{
		if (txt == null) {
	        return;
	    }

		// The main text turns white when selected, whatever m_selectTextColor is. Only the other
		// texts use m_selectTextColor.
		m_textObj.color = bSelected ? Color.white:m_defaultTextColor;
		if (bSelected) {
	        Outline ol;
			// The Outline is added the first time the text is selected. After that it is only
			// enabled or disabled, never removed.
			if (txt.GetComponent<Outline>() == null)
			{
				ol = txt.gameObject.AddComponent<Outline>();
			}
			else {
				ol = m_textObj.GetComponent<Outline>();
			}
	        ol.enabled = true;
	    }
	    else {
	        if (txt.GetComponent<Outline>() != null)
	            txt.GetComponent<Outline>().enabled = false;
	    }
	}

	public void SetComponentBelongedList( GameObject gameObject )
	{
		
	}

	#endregion

	#region ForInternalUse 供内部使用的函数

	// 更改位置以符合HugePage/Column/Row属性
	public void ReLocation()
	{
		// 转化RectTransform
		RectTransform selfRect = this.gameObject.transform as RectTransform;

		// 设置尺寸
		selfRect.sizeDelta = new Vector2(m_rect.m_width, m_rect.m_height);

		// 设置位置
		selfRect.anchoredPosition = new Vector2(m_rect.m_left, m_rect.m_top);
	}

	public void SetRect(ref stRect rect)
	{
		// The struct is copied here, so later changes to the caller's rect take effect only
		// through another SetRect.
		m_rect = rect;
		ReLocation();
	}

	// 初始化RectTransform属性
	private void InitRectTransform()
	{
		// 转化RectTransform
		RectTransform selfRect = this.gameObject.transform as RectTransform;

		// 修改锚点为左上角(anchorMax与anchorMin都为左上角)
		selfRect.anchorMin = new Vector2(0, 1);
		// With the anchors and pivot at the top-left, anchoredPosition is the offset of the item's
		// top-left corner from its parent's top-left, which is the offset ReLocation sets from
		// m_left and m_top.
		selfRect.anchorMax = new Vector2(0, 1);

		// 修改轴点坐标为左上角
		selfRect.pivot = new Vector2(0, 1);

		// 更改尺寸
		selfRect.sizeDelta = this.m_defaultSize;

		// 更改旋转和缩放
		
		if(m_IsSetDefaultRotation){
			// The rotation reset can be turned off for each item. Scale is always reset to 1.
			selfRect.localRotation = Quaternion.identity;
		}
		selfRect.localScale = new Vector3(1, 1, 1);
	}

	#endregion

	/// <summary>
	/// Empty hooks that Enable and Disable call after the visibility has changed.
	/// </summary>
	protected void DispatchOnEnableEvent()
	{
	}

	protected void DispatchOnDisableEvent()
	{
	}
}
}
