/*
 * Destroys its own GameObject fifteen seconds after Start runs.
 */
using UnityEngine;

public class RockDestruction : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject, 15f);
    }
}
