/*
 * Drives an anchored bubble that shows an icon, a fill-based progress image and an optional
 * localized label. Show and Hide set the base bubble state and fire animator triggers. The setters
 * change the icon sprite and its size, the layout side, the fill amount and the label directly,
 * whatever the current state.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Biped {
public class IconBubbleDialog : AnchorBubble {
    #region editor referenced fields
    [Header("Image")]
    public Sprite[] bubbleImageSprites = new Sprite[4];
    public Image iconImage;
    public Animator iconAnimator;
    public Animator layoutAnimator;
    public Image progressImage;
    public Image txtImage;
    public Image txtArrow;
    public TextMeshProUGUI txtLabel;
    #endregion
    #region runtime
    [NonSerialized]
    public CanvasGroup bubbleImage;
    [NonSerialized]
    public Animator bubbleAnimator;
    [NonSerialized]
    public float displayAlphaStep = 0.12f;
    [NonSerialized]
    public IconBubbleDialogImage displayIconImage;
    [NonSerialized]
    public float charDisplayInterval = 0.01f;
    [NonSerialized]
    public Color displayBubbleColor = new Color(0.25f, 0.25f, 0.25f, 1);
    [NonSerialized]
    public Color displayIconColor = Color.white;
    [NonSerialized]
    public bool displayIconTag;
    [NonSerialized]
    public float displayAlpha;
    #endregion

    public override void Init()
    {
        base.Init();
        Transform trans = transform.Find("Bubble");
        bubbleImage= trans.GetComponent<CanvasGroup>();
        bubbleAnimator = trans.GetComponent<Animator>();
    }

#region IconBubbleDialogUpdate
    public override void OnUpdate() {
        base.OnUpdate();
    }
#endregion
/// <summary>
/// Fires the icon's Show or Hide trigger only when SHOW begins or ends, tracked by displayIconTag,
/// so each transition triggers once.
/// </summary>
void IconUpdate()
{
    bool targetDisplayTag=false;
    if(state==BubbleDialogState.SHOW)
    {
        targetDisplayTag=true;
    }

    if(targetDisplayTag)
    {
        if(displayIconTag==false)
        {
            displayIconTag=true;
            iconAnimator.SetTrigger("Show");
        }


    }else
    {
        if(displayIconTag==true)
        {
            displayIconTag=false;
            iconAnimator.SetTrigger("Hide");

        }
    }

}
public void Show()
{
    // Unlike Hide, this has no state guard, so calling it while already showing sets APPEAR again
    // and refires both triggers.
    state=BubbleDialogState.APPEAR;
     bubbleAnimator.SetTrigger("Show");
    iconAnimator.SetTrigger("Show");
    AnchorUpdate();
}

public void SetAlignment(IconBubbleAlignment align)
{
    if(align==IconBubbleAlignment.Left)
    {
        layoutAnimator.SetTrigger("Left");
    }else
    {
        layoutAnimator.SetTrigger("Right");
    }
}

public void SetImage(IconBubbleDialogImage targetImage)
{
    // The value is clamped to 0..Length. An index equal to Length is never used, because the
    // branch below hides the icon for such values.
    int index = Mathf.Clamp((int)targetImage, 0, bubbleImageSprites.Length);
    if (targetImage >= (IconBubbleDialogImage)bubbleImageSprites.Length)
    {
        iconAnimator.gameObject.SetActive(false);
    }
    else
    {
        iconAnimator.gameObject.SetActive(true);
        if (iconImage.sprite != bubbleImageSprites[index])
        {
            //instant setting
            float size=bubbleImageSprites[index].rect.width *40 /256;
            iconImage.GetComponent<RectTransform>().sizeDelta=new Vector2(Mathf.RoundToInt(size),Mathf.RoundToInt(size)) ;
            iconImage.sprite = bubbleImageSprites[index];
        }
    }
}
public void SetProgress(float p)
{
    // Input is clamped to 0..1, so 1.5 gives a full fill and -0.2 gives an empty one.
    progressImage.fillAmount=Mathf.Clamp01(p);
}

public void SetText(string s)
{
    // A null or empty string hides the label background and arrow, as well as clearing the text.
    if(s==null||s=="")
    {
        txtImage.gameObject.SetActive(false);
        txtArrow.gameObject.SetActive(false);
        txtLabel.text="";
        return;
    }
    txtImage.gameObject.SetActive(true);
    txtArrow.gameObject.SetActive(true);
    txtLabel.text=SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(s);

}

/// <summary>
/// This has no state guard, unlike the other bubbles' Hide.
/// </summary>
public void Hide(){
    state=BubbleDialogState.DISAPPEAR;
}

public bool IsShowing()
{
    return state==BubbleDialogState.SHOW;
}

public bool IsHiding()
{
    return state==BubbleDialogState.HIDE;
}

public bool IsDisplayFinished()
{
    // Equivalent to IsShowing, because there is no timed text reveal to wait for.
    if(state!=BubbleDialogState.SHOW) return false;
    return true;
}

}
}
