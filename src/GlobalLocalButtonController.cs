/*
 * Flips between global and local modes and shows the matching sprite; Awake shows the global
 * sprite to match the starting state.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalLocalButtonController : MonoBehaviour
{
    [SerializeField] Sprite localSprite;
    [SerializeField] Sprite globalSprite;
    [SerializeField] Image image;
    /// <summary>
    /// Starts true, so the first Toggle returns false and shows the local sprite.
    /// </summary>
    bool m_global = true;

    private void Awake()
    {
        image.sprite = globalSprite;
    }

    public bool Toggle()
    {
        m_global = !m_global;

        if (m_global)
        {
            image.sprite = globalSprite;
        }
        else
        {
            image.sprite = localSprite;
        }

        return m_global;
    }
    
}
