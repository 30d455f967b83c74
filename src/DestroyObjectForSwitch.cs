/*
 * Destroys its own GameObject during Awake whenever the current quality level index is below 2.
 */
using UnityEngine;

public class DestroyObjectForSwitch : MonoBehaviour
{
    void Awake()
    {
        if (QualitySettings.GetQualityLevel() < 2)//low
            Destroy(this.gameObject);
    }
}
