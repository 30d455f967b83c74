/*
 * Declares an icon bubble handler with a prefab path and a dialog field. Its Init, Show, Hide and
 * DisplayImage methods have empty bodies, so calling them has no effect.
 */
using System;
using System.CodeDom.Compiler;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Biped;

namespace Biped {
public class IconBubbleDialogHandler : MonoBehaviour
{
    public const string  DIRECTORY_ICONBUBBLEDIALOG  = "Prefab/UI/Dialog/IconBubbleDialog";
    [NonSerialized]
    public IconBubbleDialog dialog;
    public void Init()
    {

    }

    public void Show(float targetOffsetAngle = 0)
    {

    }

    public void Hide()
    {

    }

    public void DisplayImage(IconBubbleDialogImage targetImage)
    {

    }
}
}
