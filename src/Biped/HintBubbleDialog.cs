/*
 * Shows hint text in a bubble that pops in character by character. DisplayText sets the text,
 * sizes the text box and bubble, and sets shader parameters on the text and sprite materials. Each
 * update then advances displayTime, which counts visible characters and feeds _TimeProgress.
 * Placeholders such as {Hint_Left} become sprite tags chosen from each local player's last active
 * controller. RecordUpdate re-substitutes them when a player switches devices, so the icons follow
 * the current input. Show clears the text, DisplayText only works during APPEAR or SHOW, and Hide
 * only works from SHOW.
 */
using System;
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Biped {
public class HintBubbleDialog : Bubble {
    public TMP_SpriteAsset spriteAssetSwitch;
    [NonSerialized]
    public Image bubbleImage;
    [NonSerialized]
    public Animator bubbleAnimator;
    [NonSerialized]
    public Material bubbleMaterial;

    [NonSerialized]
    public TextMeshProUGUI tmpText;
    [NonSerialized]
    public float charAlphaStep = 0.1f;
    [NonSerialized]
    public float charDisplayInterval = 0.0001f;
    [NonSerialized]
    public string displayText = "";
    [NonSerialized]
    public Color displayTextColor = Color.white;
    [NonSerialized]
    public Color displayBubbleColor = new Color(0.25f, 0.25f, 0.25f, 1);
    [NonSerialized]
    public Color displayButtonColor = Color.white;

    [NonSerialized]
    public Material tmpTextMat;
    [NonSerialized]
    public TMP_SubMeshUI tmpTextSprite;
    [NonSerialized]
    public Material tmpTextSpriteMat;

    [NonSerialized]
    public float displayTime;
    [NonSerialized]
    public bool displayShakeTag;
    [NonSerialized]
    public bool displayAutoFinishTag;
    [NonSerialized]
    public float displayAlpha;
    [NonSerialized]
    public int displayTextCount;
    [NonSerialized]
    public int displayTextCountRecord;
    [NonSerialized]
    public bool displayButtonTag;
    /// <summary>
    /// The text box is reset to 1000 by 60 on every DisplayText call before the width-fitting loop
    /// runs.
    /// </summary>
    int defaultTxtHeight = 60;
    int defaultTxtWidth = 1000;

    public const float SHAKE_INTENSITY = 6.4f;
    /// <summary>
    /// Text containing this prefix goes through placeholder substitution and sprite-material setup.
    /// </summary>
    string spriteTag = "{Hint_";
    /// <summary>
    /// Holds one last-active controller type per local player, so RecordUpdate can notice a device
    /// switch.
    /// </summary>
    List<ControllerType> controllerType = new List<ControllerType>();

    public override void Init()
    {
        base.Init();
        Transform trans = transform.Find("Bubble");
        bubbleImage = trans.GetComponent<Image>();
        bubbleAnimator = trans.GetComponent<Animator>();
        // A copy of the image's material, so changes to it affect only this bubble.
        bubbleMaterial = new Material(bubbleImage.material);
        bubbleImage.material = bubbleMaterial;
        Transform txt = trans.Find("Text");
        tmpText = txt.GetComponent<TextMeshProUGUI>();
        // An empty list makes the first RecordUpdate take a fresh snapshot.
        controllerType.Clear();
    }

    private void Start() {
    }
    #region DialogsUpdate
    public override void OnUpdate() {
        base.OnUpdate();
        BubbleUpdate();
        TextUpdate();
    }

    /// <summary>
    /// Plays an animation only when state differs from stateRecord, restarting the clip at time 0.
    /// </summary>
    void BubbleUpdate() {
        if(state==BubbleDialogState.APPEAR) {
            if (stateRecord != state) {
                bubbleAnimator.Play("hintdialog_appear",0,0f);
            }
        }
        else if(state==BubbleDialogState.DISAPPEAR) {
            if (stateRecord != state) {
                bubbleAnimator.Play("hintdialog_disappear",0,0f);
            }
        }
    }
    void TextUpdate() {
        if (state == BubbleDialogState.SHOW) {
            displayTime += Time.deltaTime;
            // The visible count is floor(displayTime / interval), clamped to the laid-out
            // characters. With interval 0.02 and displayTime 0.1, 5 characters are counted.
            displayTextCount = Mathf.Clamp(Mathf.FloorToInt(displayTime / charDisplayInterval), 0, tmpText.textInfo.characterCount);
            tmpTextMat.SetFloat("_TimeProgress", displayTime);
            if (tmpTextSpriteMat != null) {
                tmpTextSpriteMat.SetFloat("_TimeProgress", displayTime);
            }
        }
    }
    /// <summary>
    /// Records the character count, then checks the controller types against the snapshot. The text
    /// is rebuilt when a device changed or when the shown text no longer contains the filtered
    /// text.
    /// </summary>
    protected override void RecordUpdate() {
        base.RecordUpdate();
        displayTextCountRecord = displayTextCount;

        CreatureRegisterSystem creatureService = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
        // Takes the snapshot only while the list is empty, one entry per local player.
        if (creatureService != null && controllerType.Count == 0) {
            for (int i = 0; i < creatureService.register.localPlayers.Count; ++i) {
                controllerType.Add(creatureService.register.localPlayers[i].input.inputDevice.lastActiveControllerType);
            }
        }
        bool shouldUpdateInfo = false;
        //creature reseted
        if (creatureService != null && controllerType.Count == creatureService.register.localPlayers.Count) {
            //controller switched
            for (int i = 0; i < creatureService.register.localPlayers.Count; ++i) {
                if (controllerType[i] != creatureService.register.localPlayers[i].input.inputDevice.lastActiveControllerType) {
                    shouldUpdateInfo = true;
                }
                controllerType[i] = creatureService.register.localPlayers[i].input.inputDevice.lastActiveControllerType;
            }
        }
        string txt = FilterText(displayText);
        // Passing true to SetText tells TextMeshPro to treat the string as rich text, so the
        // sprite tags are parsed.
        if (shouldUpdateInfo || !tmpText.text.Contains(txt)) {
            tmpText.SetText(txt, true);
        }
    }

    #endregion
    /// <summary>
    /// Builds one sprite tag per local player. A joystick maps to a PS4_ or Xbox_ sprite depending
    /// on IsPlaystationJoystick, and anything else maps to PC_. For "Left" with a keyboard player
    /// and an Xbox player, the result is a PC_Left tag followed by an Xbox_Left tag.
    /// </summary>
    private string buildSprite(string direction)
    {
        string buildResult = "";
        CreatureRegisterSystem creatureService = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
        // With no local players, an error is logged and a single PC sprite is returned.
        if (creatureService.register.localPlayers.Count == 0) {
            Debug.LogError("CreatureRegisterSystem has no localPlayers!!!");
            return "<sprite name=\"PC_" + direction + "\">";
        }  
        for (int i = 0; i < creatureService.register.localPlayers.Count; ++i) {
            if (creatureService.register.localPlayers[i].input.inputDevice.lastActiveControllerType == ControllerType.Joystick) {
                //PS controller
                if (MonoSingleton<BipedInputControl>.GetInstance().IsPlaystationJoystick(creatureService.register.localPlayers[i].input.inputDevice.joystickID)) {
                    buildResult += "<sprite name=\"PS4_" + direction + "\">";
                }
                else {//XBOX controller
                    buildResult += "<sprite name=\"Xbox_" + direction + "\">";
                }
            }
            else {
                buildResult = buildResult + "<sprite name=\"PC_" + direction + "\">";
            }
        }
        return buildResult;
    }
    //action => sprite 
    private string FilterText(string targetText) {
        string ret = "";
        if (targetText.Contains(spriteTag)) {
            if (targetText.Contains("{Hint_Left}")) {
                ret = targetText.Replace("{Hint_Left}", buildSprite("Left"));
                targetText = ret;
            }
            if (targetText.Contains("{Hint_Right}")) {
                ret = targetText.Replace("{Hint_Right}", buildSprite("Right"));
                targetText = ret;
            }
            if (targetText.Contains("{Hint_Both}")) {
                ret = targetText.Replace("{Hint_Both}", buildSprite("Both"));
            }
        }
        else {
            ret = targetText;
        }
        return ret;
    }
    public void DisplayText(string targetText, float targetCharDisplayInterval = 0.02f, bool targetShakeTag = false, bool targetAutoFinishTag = false) {
        // Repeating the current text is ignored, so the pop-in animation does not restart.
        if (state != BubbleDialogState.APPEAR && state != BubbleDialogState.SHOW) { return; }
        if (displayText == targetText) {
            return;
        }
        displayTime = 0;
        displayText = targetText;
        // The floor keeps the division in TextUpdate away from zero. The shader parameters below
        // get the caller's unclamped interval.
        charDisplayInterval = Mathf.Max(targetCharDisplayInterval, 0.0001f);
        displayShakeTag = targetShakeTag;
        displayAutoFinishTag = targetAutoFinishTag;
        tmpTextMat = tmpText.fontMaterial;

        RectTransform rt = tmpText.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(defaultTxtWidth, defaultTxtHeight);
        tmpText.SetText(FilterText(targetText), true);
        // Each ForceMeshUpdate regenerates the mesh so textBounds and rect reflect the current
        // width before the next check.
        tmpText.ForceMeshUpdate();
        // Widens the text box 10 units at a time until it fits on a line 60 tall or is as wide as
        // its longest line; the bubble is 120 wider, with a minimum width of 1000.
        float fitWidth = tmpText.preferredWidth;
        while (tmpText.textBounds.size.y > defaultTxtHeight && rt.rect.width < fitWidth) {
            rt.sizeDelta = new Vector2(rt.sizeDelta.x + 10, defaultTxtHeight);
            tmpText.ForceMeshUpdate();
        }
        // For a 1000-wide text box the bubble becomes max(1000, 1120) = 1120 wide, with a fixed
        // height of 121.
        bubbleImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Max(defaultTxtWidth, rt.sizeDelta.x + 120), 121);
        tmpTextMat.SetFloat("_TimeProgress", 0);
        tmpTextMat.SetFloat("_PopInterval", targetCharDisplayInterval);
        tmpTextMat.SetFloat("_ShakeIntensity", targetShakeTag ? SHAKE_INTENSITY : 0);
        tmpTextMat.SetFloat("_PopScaleMultiplier", 0);
        tmpTextMat.SetFloat("_PopScaleOffsetX", 0);
        tmpTextMat.SetFloat("_PopScaleOffsetY", 0);

        // Sprite glyphs are drawn by a TMP_SubMeshUI child with its own material. That material
        // gets the same progress, interval and shake values as the text so both pop in together.
        if (targetText.Contains(spriteTag)) {
            tmpTextSprite = tmpText.GetComponentInChildren<TMP_SubMeshUI>();
            tmpTextSpriteMat = tmpTextSprite.sharedMaterial;
            tmpTextSprite.material = tmpTextSpriteMat;
        }
        else {
            tmpTextSpriteMat = null;
        }

        if (tmpTextSpriteMat != null) {
            tmpTextSpriteMat.SetFloat("_TimeProgress", 0);
            tmpTextSpriteMat.SetFloat("_PopInterval", targetCharDisplayInterval);
            tmpTextSpriteMat.SetFloat("_ShakeIntensity", targetShakeTag ? SHAKE_INTENSITY : 0);
        }
    }
    /// <summary>
    /// Clearing displayText means the next DisplayText call is never skipped as a repeat of the old
    /// text.
    /// </summary>
    public void Show() {
        if (state != BubbleDialogState.HIDE) { return; }
        state = BubbleDialogState.APPEAR;
        displayText = "";
        tmpText.SetText("", true);
    }

    public void Hide() {
        // A bubble still in APPEAR ignores Hide.
        if (state != BubbleDialogState.SHOW) { return; }
        state = BubbleDialogState.DISAPPEAR;
    }

    public bool IsShowing() {
        return state == BubbleDialogState.SHOW;
    }

    public bool IsHiding() {
        return state == BubbleDialogState.HIDE;
    }

    public bool IsDisplayFinished() {
        if(state != BubbleDialogState.SHOW) { return false; }

        // Becomes true once the time-based counter reaches the laid-out character count.
        return displayTextCount == (tmpText.textInfo.characterCount);
    }
}
}
