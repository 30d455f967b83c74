using UnityEngine;

/// <summary>
/// Behaviour left empty; it currently does nothing.
/// </summary>
public class StepPlatform : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }
}
