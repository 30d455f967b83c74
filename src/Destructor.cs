/*
 * Destroys its own GameObject twenty seconds after Start runs.
 */
using UnityEngine;

public class Destructor : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject,20f);
    }
}
