using UnityEngine;

public class RenderUtility : MonoBehaviour
{
    public bool disableCastShadow = true;
    public bool disableReceiveShadow = true;

    // Start is called before the first frame update
    void Start()
    {
        if (disableCastShadow)
        {
            // Runs once at Start and skips inactive children, so renderers added or activated
            // later still cast shadows.
            MeshRenderer[] mr = GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < mr.Length; ++i)
            {
                mr[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
           
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
