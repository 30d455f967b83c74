/*
 * Behavior-tree action that, on start, connects the joint found on jointTrans to the rigidbody on
 * bodyTrans. It then stuns the creature that owns that rigidbody and makes a Balloon on the
 * joint's object leak. It succeeds whenever both components were found.
 */
namespace Biped
{
    /// <summary>
    /// BT动作:角色关节设置连接刚体
    /// </summary>
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Biped Action/GameplayObjects")]
    public class BTActionCreatureAttachJointSetConnectedBody : BehaviorDesigner.Runtime.Tasks.Action
    {
        public BehaviorDesigner.Runtime.SharedTransform jointTrans;
        public BehaviorDesigner.Runtime.SharedTransform bodyTrans;

        [System.NonSerialized]
        public CreatureAttachJoint joint;
        
        [System.NonSerialized]
        public UnityEngine.Rigidbody rig;

        [System.NonSerialized]
        public int creatureEnterStunFrame = 360;

        /// <summary>
        /// This field is not serialized, so it keeps 600 unless code assigns it, and it is passed
        /// straight to Balloon.Leak.
        /// </summary>
        [System.NonSerialized]
        public int balloonEnterLeakFrame = 600;
        
        public override void OnStart()
        {
            base.OnStart();
            
            joint = jointTrans.Value.GetComponent<CreatureAttachJoint>();
            rig   = bodyTrans.Value.GetComponent<UnityEngine.Rigidbody>();
            
            // Both components are required. If either is missing, nothing is changed and OnUpdate
            // reports Failure.
            if (joint && rig)
            {
                joint.SetConnectedBody(rig);

                // Unity searches the rigidbody's own object and then its ancestors, so a body on a
                // child of the creature still finds its CreatureStatus.
                var creatureStatus = rig.GetComponentInParent<CreatureStatus>();

                if (creatureStatus)
                {
                    creatureStatus.Stun(360);
                }

                // The Balloon is looked up on the joint's object, not on the body.
                var balloon = joint.GetComponent<Balloon>();

                if (balloon)
                {
                    balloon.Leak(balloonEnterLeakFrame);
                }
            }
        }
        
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if (joint && rig)
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
        
        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
