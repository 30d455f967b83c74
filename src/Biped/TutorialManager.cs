/*
 * Runs a tutorial as a sequence of steps read from the tutorial data table and shows each one in a
 * TutorialUINode. StartTutorial collects the rows of one group, pauses the level and pushes the
 * tutorial menu state. SetupUINode supplies the view and draws the current step. Step advances
 * and, after the last step, calls EndTutorial, which undoes the pause and the menu state.
 * StartTutorial must run before Step or EndTutorial, since steps is null until then.
 */
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Biped
{
public class TutorialManager : SimpleSingleton<TutorialManager>
{
    List<TutorialStep> steps = null;
    int currnetStep = 0;
    TutorialUINode uiNode;

    public void StartTutorial(int id)
    {
        steps = new List<TutorialStep>();
        currnetStep = 0;
        TutorialDataTableReader reader = ExcelDataManager.GetInstance().GetTutorialDataTableReader();
        for (int i = 0; i < reader.GetSheetDataLength(); i++)
        {
            TutorialDataTableItem item = reader.GetSheetRecord(i);
            if (item.nTutorialGroup != id)
                continue;
            TutorialStep step = new TutorialStep();
            step.pivot = item.strBubbleInfo;
            step.frame = item.strFrameInfo;
            step.tutorialTxt = item.strTxt;
            steps.Add(step);
        }
        // When the group has no rows, nothing is paused and the menu is not shown.
        if (steps.Count > 0)
        {
            if (Level.CurLevel)
            {
                Level.CurLevel.DisableInput(false);
                GameUIDataUtil.GetInstance().PauseGame();
            }
            // Pushes the state only when it is not already on top.
            if (GameMenuManager.GetInstance().GetTopNodeState() != MenuUINodeState.Game_NodeState_Tutorial)
                GameMenuManager.GetInstance().AddMenuNodeState(MenuUINodeState.Game_NodeState_Tutorial);

            GameMenuManager.GetInstance().SetFocusUINode(GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Tutorial));            
        }
    }

    public void EndTutorial()
    {
        steps.Clear();        
        GameMenuManager.GetInstance().RemoveNodeState(MenuUINodeState.Game_NodeState_Tutorial);
        GameMenuManager.GetInstance().ResetFocusUINode();        

        if (Level.CurLevel)
        {
            Level.CurLevel.EnableInput();
            GameUIDataUtil.GetInstance().RecoverGame();
        }
        uiNode = null;
    }

    public void SetupUINode(TutorialUINode node)
    {
        uiNode = node;
        Render();
    }

    public void Step()
    {
        currnetStep++;
        // With three steps, successive calls move the index from 0 to 1 to 2 with a render each;
        // the third call reaches 3 and ends the tutorial.
        if (currnetStep == steps.Count)
        {
            EndTutorial();
            return;
        }
        Render();
    }

    public void Render()
    {
        if (currnetStep >= steps.Count || !uiNode)
            return;

        const float FrameWidth = 140;

        uiNode.txtLabel.alignment = TextAlignmentOptions.Center;        
        uiNode.txtLabel.text = LocalizationManager.GetInstance().GetLocalizedString(steps[currnetStep].tutorialTxt);
        uiNode.txtLabel.ForceMeshUpdate();
        // Uses the bounds refreshed by ForceMeshUpdate and pads them by 140 on each axis, so text
        // of 300 by 60 gives a 440 by 200 bubble.
        uiNode.bubbleFrame.sizeDelta = new Vector2(uiNode.txtLabel.textBounds.size.x + FrameWidth, uiNode.txtLabel.textBounds.size.y + FrameWidth);
        uiNode.txtLabel.GetComponent<RectTransform>().sizeDelta = uiNode.txtLabel.textBounds.size;
        uiNode.txtLabel.alignment = TextAlignmentOptions.Left;
        // The bubble string holds x|y parsed with the invariant culture, e.g. 120.5|-40. Fewer
        // fields leave the position unchanged, and a non-numeric field makes float.Parse throw.
        string[] values = steps[currnetStep].pivot.Split('|');
        if (values.Length >= 2)
        {
            float x = float.Parse(values[0], CultureInfo.InvariantCulture);
            float y = float.Parse(values[1], CultureInfo.InvariantCulture);
            uiNode.bubbleFrame.anchoredPosition = new Vector2(x, y);
        }

        values = steps[currnetStep].frame.Split('|');
        if (values.Length >= 4)
        {
            float x = float.Parse(values[0], CultureInfo.InvariantCulture);
            float y = float.Parse(values[1], CultureInfo.InvariantCulture);
            float w = float.Parse(values[2], CultureInfo.InvariantCulture);
            float h = float.Parse(values[3], CultureInfo.InvariantCulture);
            uiNode.frame.anchoredPosition = new Vector2(x, y);
            uiNode.frame.sizeDelta = new Vector2(w, h);
        }
    }
}
}
