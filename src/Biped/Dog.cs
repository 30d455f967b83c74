/*
 * Makes a dog creature spray water missiles from its core after it has spent a while moving on a
 * single limb. Tick reads LastMotionMode from the motion component on the same object. It counts
 * down peeTime in fixed 1/60 steps while exactly one limb moves and resets the countdown
 * otherwise. Once the countdown is below zero, each tick calls Pee, which launches one missile and
 * then waits out peeAtomlaunchTime before the next.
 */
using UnityEngine;

namespace Biped
{
    /// <summary>
     /// 狗的匹配类；
     /// 用于计时尿尿效果
     /// </summary>
    public class Dog : CreatureComponent
    {

        /// <summary>
        /// 狗的运动组件
        /// </summary>
        private CreatureUniversalMotion motion;
        //尿尿时间
        public float peeTime = 0.2f;
        /// <summary>
        /// Countdown copy of peeTime. With the default 0.2 it drops below zero after about 13
        /// single-limb ticks.
        /// </summary>
        public float peeTimeRuntime = 0.2f;
        //尿尿发射原子间隔
        public float peeAtomlaunchTime = 0.2f;
        //尿尿发射速度
        public float peeSpeed = 10f;
        //Pee预制体
        public GameObject missilePrefab;
        //尿尿发射原子时间
        public float peeAtomlaunchTimeRuntime = 0.0f;
        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_Dog; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            motion = GetComponent<CreatureUniversalMotion>();
            peeTimeRuntime = peeTime;
        }
        public override void Tick(int tickID)
        {
            //<--- 单肢运动时计时
            if (motion.LastMotionMode != MotionMode.MM_ZERO && motion.LastMotionMode != MotionMode.MM_TWO_LIMB)
            {
                peeTimeRuntime -= 1.0f / 60.0f;
            }
            else
            {
                peeTimeRuntime = peeTime;
            }
            //<--- 超时后尿尿
            if (peeTimeRuntime < 0.0f)
            {
                Pee();
            }
        }

        /// <summary>
        /// 尿尿方法
        /// </summary>
        public void Pee()
        {
            // The launch timer starts at 0, so the first call fires at once. After that, a 0.2
            // interval means one missile about every 13 calls. This timer is not reset when
            // single-limb movement stops.
            if (peeAtomlaunchTimeRuntime <= 0)
            {
                var rigTr = creature.localRagdoll.GetPart(Creature.ID_CORE).rigidbody.transform;
                Quaternion rotation = rigTr.rotation;
                // Spawned 0.2 units below the core along the core's local up, with the core's
                // rotation. The launch along -missile.up therefore points down in the core's
                // frame.
                var missile = GameObject.Instantiate(missilePrefab, rigTr.position - rigTr.up* 0.2f, rotation);
                missile.GetComponent<WaterspoutEffect>().Launch(peeSpeed * -missile.transform.up);
                peeAtomlaunchTimeRuntime = peeAtomlaunchTime;
            }
            else
            {
                peeAtomlaunchTimeRuntime -= 1.0f / 60.0f;
            }
        }

    }
}
