using UnityEngine;

public class FallDestory : MonoBehaviour
{
    public float DestoryY = -20f;
    // Update is called once per frame
    public void Update ()
    {
        // Removes the object for good once it falls below the given height.
        if(gameObject.transform.position.y < DestoryY)
              Destroy(gameObject);
    }
}
