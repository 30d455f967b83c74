using UnityEngine;

[ExecuteInEditMode]
public class PrintDraw : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // This runs in edit mode too, so it logs every frame even while the game is not playing.
        Debug.Log("Print:" + transform.position.ToString());
    }
}
