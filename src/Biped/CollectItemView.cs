/*
 * Drives the visuals of a collectible item. On the frame the item becomes taken, it vibrates the
 * taking creature's input, plays a sound and plays an effect. It then shrinks and spins the
 * graphics along curves driven by a timer and hides them when the timer finishes. While the item
 * is not taken, the timer is reset and visibility follows the item's enabled flag. Each Update
 * first checks whether a unique moon item was taken before; if so, the item turns into a coin
 * item.
 */
using UnityEngine;

using Biped;

namespace Biped
{
    [RequireComponent(typeof(ItemArea))]
    public class CollectItemView : AOIBehaviour
    {
        ItemArea item;
        public VFXTrigger vfx;

        public AnimationCurve shrinkScaleMultiplier = new AnimationCurve();
        public AnimationCurve shrinkRotateSpeedYMultiplier = new AnimationCurve();
        public float baseScale = 1;
        public float baseRotateSpeedY = 0;
        public FloatTimer takenFrameTimer;
        public int uniqueTakenReplace = 5;

        public string takenSound;

        public int vibrationFrame = 6;
        public float vibrationLevel = 0.4f;
        bool lastTaken = false;

        public Transform graphics;

        public GameObject defUnique;
        public GameObject takenUnique_;

        /// <summary>
        /// Starts false, so an item that is already taken on the first Update fires the vibration,
        /// sound and effect once.
        /// </summary>
        private bool prevTaken = false;

        void UniqueTakenShowUpdate()
        {
            if (item.itemType == ItemType.Item_Type_Moon && item.uniqueID > 0)
            {
                // When the unique id was already taken at init, the item becomes a coin worth
                // uniqueTakenReplace (default 5) and the default unique graphic is hidden by zero
                // scale. Otherwise the taken-variant graphic is hidden. After the swap the item
                // type is coin, so this block no longer runs.
                if (GlobalCollectItem.isUniqueInitTaken((int)item.uniqueID) && uniqueTakenReplace > 0)
                {
                    item.itemType = ItemType.Item_Type_Coin;
                    item.takenCount = uniqueTakenReplace;
                    if (defUnique)
                        defUnique.transform.localScale = Vector3.zero;
                }
                else {
                    if(takenUnique_)
                        takenUnique_.transform.localScale = Vector3.zero;
                }
            }
        }

        void Awake()
        {
            item = GetComponent<ItemArea> ();
            vfx = GetComponent<VFXTrigger>();
        }

        void SetVisible(bool visible) {
            // Visible means unit scale, not baseScale.
            graphics.transform.localScale = visible ? Vector3.one : Vector3.zero;
        }

        void Update()
        {
            float rotateSpeedY = baseRotateSpeedY;
            float scale = baseScale;

            UniqueTakenShowUpdate();

            // Edge detection on IsTaken, so vibration, sound and effect fire once per change to
            // taken and never on later taken frames.
            if (prevTaken != item.IsTaken())
            { // changed
                prevTaken = item.IsTaken();
                if (item.IsTaken())
                { // update change
                    // The entity id comes from takenCreatureIndex. The creature may have no
                    // vibration component, hence the check that follows.
                    var input = ECS.Current
                        .GetEntityComponent(new EntityID((uint)item.takenCreatureIndex), EntityComponentType.ECT_InputVibration)
                        as InputVibration;
                    if (input)
                        input.Vibrate(vibrationFrame, vibrationLevel, vibrationFrame, vibrationLevel, VibrationPriority.MEDIUM);
                    if (!string.IsNullOrEmpty(takenSound))
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(takenSound, base.gameObject);
                    if (vfx)
                    {
                        vfx.PlayEffect();
                    }
                }
            }
            if (item.IsTaken())
            {
                // taken, start timer
                takenFrameTimer.Tick(Time.deltaTime);
                float ratio = takenFrameTimer.Ratio;

                rotateSpeedY *= shrinkRotateSpeedYMultiplier.Evaluate(ratio);
                scale *= shrinkScaleMultiplier.Evaluate(ratio);
                graphics.localScale = Vector3.one * scale;
                // Advances rotation by a fixed sixtieth per frame rather than by deltaTime. A
                // speed of 120 at multiplier 1 turns the graphics 2 degrees every Update.
                graphics.eulerAngles += Vector3.up * rotateSpeedY * TimeUtil.ONE_DIVIDED_BY_SIXTY;

                // update timer
                if (takenFrameTimer.Finish)
                {
                    // SetVisible(false) zeroes the scale set above, so the item stays hidden while
                    // still taken.
                    SetVisible(false);
                }
            }
            else
            {
                // Resetting every untaken frame means the next take starts the shrink curves from
                // the beginning.
                takenFrameTimer.Reset();

                float ratio = takenFrameTimer.Ratio;
                rotateSpeedY *= shrinkRotateSpeedYMultiplier.Evaluate(ratio);
                scale *= shrinkScaleMultiplier.Evaluate(ratio);
                graphics.localScale = Vector3.one * scale;
                SetVisible(item.isEnabled);
            }
        }
    }
}
