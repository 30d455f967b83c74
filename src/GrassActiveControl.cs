using UnityEngine;

/// <summary>
/// How the grass fades out at the edge of the view and in the distance; a section trigger sets the
/// values for its area.
/// </summary>
public class GrassActiveControl : MonoBehaviour
{
    public static GrassActiveControl Instance;

    public float fovAttenuation;
    public float farAttenuation;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
