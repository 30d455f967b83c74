/*
 * Drives an anchored bubble that shows a current and a required limb count. The background and
 * optional down image are colored match, require or conflict from comparing the two counts. Show
 * and Hide are guarded so repeated calls do not refire the bubble animator's triggers.
 */
using System;
using System.CodeDom.Compiler;
using UnityEngine.UI;
using TMPro;
using Rewired;
using DG.Tweening;
using UnityEngine;

namespace Biped {
public class LimbCountBubbleDialog : AnchorBubble
{
    [NonSerialized]
    public Animator bubbleAnimator;
    [NonSerialized]
    public string expressionKeyString="";
    [NonSerialized]
    public string targetExpressionKeyString="";

    public TextMeshProUGUI text;
    public Image bg;
    public Color matchColor;
    public Color conflictColor;
    public Color requireColor;
    public Color matchTextColor;
    public Color conflictTextColor;
    public Color requireTextColor;
    public Image down;
    public  TextMeshProUGUI currentLimbCountText;
    public  TextMeshProUGUI requireLimbCountText;

    public override void Init()
    {
        base.Init();
        Transform bubbleTrans = this.transform.Find("Bubble");
        bubbleAnimator = bubbleTrans.GetComponent<Animator>();
        // Overrides the base bubble's disappearTime with 1 once base.Init has run.
        this.disappearTime = 1;
    }

    public void Show(){
        // Calls while appearing or shown are ignored.
        if(state == BubbleDialogState.APPEAR || state == BubbleDialogState.SHOW) { return; }
        state = BubbleDialogState.APPEAR;
        bubbleAnimator.SetTrigger("Show");
        AnchorUpdate();
    }

    public void Hide(){
        // Calls while disappearing or hidden are ignored.
        if(state==BubbleDialogState.DISAPPEAR || state==BubbleDialogState.HIDE) return;
        state=BubbleDialogState.DISAPPEAR;
        bubbleAnimator.SetTrigger("Hide");
    }

    public void Match(){
        bg.color = matchColor;
        // The down image is optional. Unity's null test skips it when it is not assigned.
        if(down) {
            down.color=matchColor;
        }
    }

    /// <summary>
    /// Equal counts give the match color. Otherwise a current count of 0 gives the require color,
    /// and any other count the conflict color. For a requirement of 4: 4 → match, 0 → require, 2 →
    /// conflict. With a requirement of 0, a current count of 0 is a match.
    /// </summary>
    public void SetLimbCount(int limbCount, int requireLimbCount) {
        currentLimbCountText.text = limbCount.ToString();
        requireLimbCountText.text = requireLimbCount.ToString();
        if(limbCount == requireLimbCount) {
            Match();
        }else{
            if(limbCount == 0){
                Require();
            }else{
                Conflict();
            }
        }
    }

    public void Conflict(){
        bg.color = conflictColor;
        if(down) {
            down.color=conflictColor;
        }
    }

    public void Require(){
        bg.color = requireColor;
        if(down) {
            down.color=requireColor;
        }
    }

    /// <summary>
    /// The content type argument is not read. Both key strings are set to s, which is then shown as
    /// given, without localization.
    /// </summary>
    public void SetExpression(PopChatContentType t,string s){
        targetExpressionKeyString=s;
        expressionKeyString = s;
        LoadExpression();
    }

    protected void LoadExpression()
    {
        text.text =expressionKeyString;
        text.gameObject.SetActive(true);
    }

}
}
