/*
 * Once Show is called, the GoodCoin children drop in a staggered rain. At Init each coin gets a
 * random delay of 0–299 ticks. While shown, a coin that is still inactive is activated once its
 * delay has passed, lifted to dropDistance + groudHeight and left to fall under gravity with
 * horizontal motion frozen. Init hides all coins when hideTag is set, and Hide deactivates them
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class ItemAreaGroup : EntityLogicComponent
    {
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_ItemAreaGroup;
            }
        }

        public float GetCollectedPercent()
        {
            return 0f;
        }
        private List<GoodCoin> items;
        private List<int> frames;
        public bool hideTag = true;
        private float groudHeight = 0.4f;
        private int circleFrame = 90;
        private int dropDistance = 6;
        private int startFrame;
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            // Children are gathered once at Init, so coins added later are not tracked.
            items = new List<GoodCoin>(GetComponentsInChildren<GoodCoin>());
            frames = new List<int>();

            for (int i = 0; i < items.Count; i++)
            {
                // The integer overload excludes its upper bound, so delays run from 0 to 299
                // ticks.
                frames.Add(UnityEngine.Random.Range(0, 300));
            }
            if(hideTag == true)
            {
                Hide();
            }
        }

        public void Show()
        {
            this.hideTag = false;
            // Delays are measured from the last tick at the time Show is called.
            startFrame = TimeCounter.LastTick;
        }

        public void Hide()
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].gameObject.SetActive(false);
            }
            this.hideTag = true;
        }

        public override void Tick(int tickID)
        {
            if (this.hideTag == false)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    // Any coin found inactive while shown is dropped again, including one
                    // deactivated after it had already fallen.
                    if (items[i].gameObject.activeInHierarchy == false)
                    {
                        // Strictly greater: a delay of 50 with Show at tick 1000 activates the
                        // coin at tick 1051.
                        if (tickID - frames[i] - startFrame > 0)
                        {
                            items[i].gameObject.SetActive(true);
                            items[i].SetPhysicsTag(true);
                            // Sets an absolute world height of 6.4, whatever the group's own
                            // height; x and z are kept.
                            items[i].transform.position = new Vector3(items[i].transform.position.x, dropDistance + groudHeight, items[i].transform.position.z);
                            Rigidbody r = items[i].GetComponentInChildren<Rigidbody>();
                            r.useGravity = true;
                            r.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
                        }
                    }
                }
            }
        }
    }
}
