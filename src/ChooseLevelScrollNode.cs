/*
 * Plain data component exposing a Text, an Image and two integer indices.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ChooseLevelScrollNode : MonoBehaviour
{

    public Text LevelName;
    public Image LevelPic;

    public int LevelIndex;
    public int index;

}
