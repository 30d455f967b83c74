/*
 * A Unity component holding references to an Image and a TextMeshPro text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class XBoxUserUI : MonoBehaviour
{
    public Image m_Avatar;
    public TMP_Text m_Gamertag;
}
