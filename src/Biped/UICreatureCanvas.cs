/*
 * Ties a canvas to a creature. The base class stores the creature in Initialize. The camera
 * variant then, on every frame, points its canvas at the creature's attached camera.
 */
using Biped;
using UnityEngine;
using UnityEngine.UI;

namespace Biped {
public class UICreatureCameraCanvas : UICreatureCanvas {
    public Canvas canvas;

    public GameObject reloadPanel;
    public Text reloadText;



    public override bool Initialize(Creature c)
    {
        base.Initialize(c);

        return true;
    }
    public void Update()
    {
        // Update relies on Initialize having stored the creature first.
        if (creature.attachedCamera != null)
        {
            canvas.worldCamera = creature.attachedCamera.thisCamera;
            // A plane distance of 0.5 keeps the canvas just in front of the camera.
            canvas.planeDistance = 0.5f;
        }
        else
        {
            return;
        }
    }

}

public class UICreatureCanvas : MonoBehaviour
{
    protected Creature creature;

    public virtual bool Initialize(Creature c)
    {
        creature = c;
        return true;
    }

}
}
