/*
 * Applies a scene's skybox material, ambient colours and directional light colour, and puts
 * defaults back when it is destroyed. On Awake it finds the light tagged DirectionalLight and the
 * main camera's Skybox, adding a Skybox if the camera has none. If a SkyBoxesController is in the
 * scene, it registers there; otherwise it applies its settings at once. OnDestroy unregisters it,
 * and when no ChangeSkyBox is found it restores the default skybox and colours.
 */
using UnityEngine;

public class ChangeSkyBox : MonoBehaviour
{
    [SerializeField] private Material m_SkyBox;
    [SerializeField, ColorUsageAttribute(true)] private Color m_AmbientSkyColor;
    [SerializeField, ColorUsageAttribute(true)] private Color m_AmbientEquatorColor;
    [SerializeField, ColorUsageAttribute(true)] private Color m_AmbientGroundColor;
    [SerializeField] private Color m_DirectionalLigthColor;

    [Header("Default Configuration")]
    [SerializeField] private Material m_DefaultSkyBox;
    [SerializeField, ColorUsageAttribute(true)] private Color m_AmbientDefaultColor;
    [SerializeField, ColorUsageAttribute(true)] private Color m_AmbientEquatorDefaultColor;
    [SerializeField, ColorUsageAttribute(true)] private Color m_AmbientGroundDefaultColor;
    [SerializeField] private Color m_DirectionalLigthDefaultColor;
    
    private SkyBoxesController mController;
    private Skybox mCameraSkyBox;
    private Light mDirectionalLight;


    private void Awake()
    {
        mDirectionalLight = GameObject.FindGameObjectWithTag("DirectionalLight").GetComponent<Light>();

        mCameraSkyBox = Camera.main.GetComponent<Skybox>();

        // A newly added Skybox gets no material here; the material is set when SetSkyBox runs.
        if (mCameraSkyBox == null)
        {
            Camera.main.gameObject.AddComponent<Skybox>();
            mCameraSkyBox = Camera.main.GetComponent<Skybox>();
        }        
        else
        {
            mCameraSkyBox.material = m_SkyBox;
        }

        mController = FindObjectOfType<SkyBoxesController>();

        if (mController != null)
        {
            mController.AddSkyBox(this);
        }
        else
        {
            // Si no hay un controlador, cambiamos directamente el skybox
            SetLightning();
            SetSkyBox();
        }
    }

    /// <summary>
    /// Sets the material on both the camera's Skybox component and RenderSettings, so the two stay
    /// in step.
    /// </summary>
    public void SetSkyBox()
    {
        mCameraSkyBox.material = m_SkyBox;
        RenderSettings.skybox = m_SkyBox;
    }

    public void SetLightning()
    {
        RenderSettings.ambientSkyColor = m_AmbientSkyColor;
        RenderSettings.ambientEquatorColor = m_AmbientEquatorColor;
        RenderSettings.ambientGroundColor = m_AmbientGroundColor;

        if (mDirectionalLight != null)
        {
            mDirectionalLight.color = m_DirectionalLigthColor;
        }
    }


    private void OnDestroy()
    {
        // Objects whose name contains "Clone", as Unity names instantiated copies, skip the
        // unregister and restore steps entirely.
        if (!name.Contains("Clone"))
        {
            ChangeSkyBox[] skyBoxes = FindObjectsOfType<ChangeSkyBox>();

            if (mController != null)
            {
                mController.RemoveSkyBox(this);
            }

            // Defaults are restored only when the search finds no ChangeSkyBox in the scene.
            if (skyBoxes.Length == 0)
            {
                RenderSettings.skybox = m_DefaultSkyBox;

                if (mCameraSkyBox != null)
                {
                    mCameraSkyBox.material = m_DefaultSkyBox;
                }

                RenderSettings.ambientSkyColor = m_AmbientDefaultColor;
                RenderSettings.ambientEquatorColor = m_AmbientEquatorDefaultColor;
                RenderSettings.ambientGroundColor = m_AmbientGroundDefaultColor;

                if (mDirectionalLight != null)
                {
                    mDirectionalLight.color = m_DirectionalLigthDefaultColor;
                }
            }
        }
    }
}
