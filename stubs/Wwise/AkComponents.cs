// Stand-in for the Audiokinetic Wwise Unity integration (global namespace): the scene components AkGameObj,
// AkEnvironment, AkAudioListener and AkBank, and AkGameObjEnvironmentData. AkGameObj keeps its environment data
// in the private field m_envData, which the game reads by reflection; the data holds the environments added.
using System.Collections.Generic;
using UnityEngine;

public class AkGameObjEnvironmentData
{
    public readonly List<Collider> environments = new List<Collider>();

    public void AddAkEnvironment(Collider environmentCollider, Collider gameObjectCollider)
    {
        if (environmentCollider != null && !environments.Contains(environmentCollider))
        {
            environments.Add(environmentCollider);
        }
    }
}

public class AkGameObj : MonoBehaviour
{
    public bool isEnvironmentAware = true;

    private AkGameObjEnvironmentData m_envData = new AkGameObjEnvironmentData();
}

public class AkEnvironment : MonoBehaviour
{
}

public class AkAudioListener : MonoBehaviour
{
}

public class AkBank : MonoBehaviour
{
    public bool loaded;

    public void HandleEvent(GameObject in_gameObject)
    {
        loaded = true;
    }
}
