using UnityEngine;

/// <summary>
/// Holds only empty Unity callbacks.
/// </summary>
public class CutsceneManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
