/*
 * Keeps at most one active skybox object: adding a new one destroys all tracked ones, then applies
 * its skybox and lighting. Removal only updates the tree view's entries.
 */
using System.Collections.Generic;

using UnityEngine;
using Battlehub.UIControls;
using Biped;
using UnityEngine.Networking;

public class SkyBoxesController : MonoBehaviour
{
    public List<ChangeSkyBox> m_CurrentSkyboxes;
    
    TreeViewController m_TreeViewController;
    // Start is called before the first frame update
    void Start()
    {   
        m_TreeViewController = GameObject.FindObjectOfType<TreeViewController>();
        m_CurrentSkyboxes = new List<ChangeSkyBox>();
    }

    public void AddSkyBox(ChangeSkyBox skybox) 
    {
        // Every tracked skybox that still exists is destroyed immediately; null entries are
        // skipped, and the list is then cleared.
        for(int i = 0; i < m_CurrentSkyboxes.Count; i++)
        {
            if(m_CurrentSkyboxes[i] != null)
            GameObject.DestroyImmediate(m_CurrentSkyboxes[i].gameObject);
        }
        
        m_CurrentSkyboxes.Clear();

        m_CurrentSkyboxes.Add(skybox);

        skybox.SetSkyBox();
        skybox.SetLightning();
    }

    public void RemoveSkyBox(ChangeSkyBox skybox) 
    {
        if(m_TreeViewController != null)
        {
            // Removes the entry named after the skybox's GameObject, then the entry named
            // "deleted". This happens only if a TreeViewController was found at start.
            m_TreeViewController.RemoveFromList(skybox.gameObject.name);
            m_TreeViewController.RemoveFromList("deleted");
        }
    }
}
