/*
 * Keeps a belt's visuals in step with the ConveyorBelt on the same object. Each frame it compares
 * the belt's direction and speed with last frame's values. On a change, it shows either the
 * forward or the backward object set and refreshes the material. Scroll speed goes through a
 * property block, while the texture's Y scale sets the scroll's sign.
 */
using UnityEngine;

namespace Biped
{
    public class ConveyorBeltEffect : MonoBehaviour
    {
        public GameObject[] forwardObjs;

        public GameObject[] backwardObjs;

        public MeshRenderer render;

        [System.NonSerialized]
        public ConveyorBelt conveyorBelt = null;

        [System.NonSerialized]
        public int directionRecord = 0;

        [System.NonSerialized]
        public float speedRecord = 0.0f;

        MaterialPropertyBlock props;

        void Awake()
        {
            conveyorBelt = GetComponent<ConveyorBelt>();

            props = new MaterialPropertyBlock();

            // Seeds the record away from the live direction so the first MaterialUpdate sets the
            // texture scale, then syncs it so later flips only run after a real direction change.
            directionRecord = conveyorBelt.direction + 1;

            MaterialUpdate();

            directionRecord = conveyorBelt.direction;
        }

        void MaterialUpdate()
        {
            // The shader gets only the size of the speed; the sign is carried by mainTextureScale
            // below.
            props.SetFloat("_UVSpeedY", Mathf.Abs(conveyorBelt.speed) * 1.0f);

            render.SetPropertyBlock(props);

            if (directionRecord != conveyorBelt.direction)
            {
                var scale = render.material.mainTextureScale;

                var offset = render.material.mainTextureOffset;

                // Mathf.Sign returns 1 for zero, so direction -1 with speed 2 gives scale (1, -1),
                // and direction 1 with speed 0 gives (1, 1). This runs only when direction differs
                // from the record, so a change in speed sign alone does not flip it.
                float scaleValue = Mathf.Sign(conveyorBelt.direction) * Mathf.Sign(conveyorBelt.speed);

                scale = new Vector2(1.0f, scaleValue);

                render.material.mainTextureScale = scale;
            }
        }

        void Update()
        {
            // AnimationUpdate must run before RecordUpdate, since it compares against the previous
            // frame's values.
            AnimationUpdate();
            RecordUpdate();
        }

        void AnimationUpdate()
        {
            if (directionRecord == conveyorBelt.direction && speedRecord == conveyorBelt.speed)
                return;

            // Only exactly 1 counts as forward; any other direction, including 0, shows the
            // backward set.
            if (conveyorBelt.direction == 1)
            {
                for (int i = 0; i < forwardObjs.Length; i++)
                {
                    forwardObjs[i].SetActive(true);
                }

                for (int i = 0; i < backwardObjs.Length; i++)
                {
                    backwardObjs[i].SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < forwardObjs.Length; i++)
                {
                    forwardObjs[i].SetActive(false);
                }

                for (int i = 0; i < backwardObjs.Length; i++)
                {
                    backwardObjs[i].SetActive(true);
                }
            }

            MaterialUpdate();
        }

        void RecordUpdate()
        {
            if (!conveyorBelt)
                return;

            directionRecord = conveyorBelt.direction;
            speedRecord = conveyorBelt.speed;
        }
    }
}
