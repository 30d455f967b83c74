/*
 * Spawns one copy of objPrefab at this object's position and rotation on each frame that Space
 * goes down.
 */
using UnityEngine;

public class RockGenerator : MonoBehaviour
{
    public int maxCount = 1;
    public Rigidbody objPrefab;
    private int currenNum = 0;
    private float timer = 0;

    void Start ()
    {

    }

    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Instantiate(objPrefab,transform.position,transform.rotation);
        }
    }
}
