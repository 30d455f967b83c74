using UnityEngine;

namespace Biped {
    /// <summary>
    /// 双人索玩家信息
    /// </summary>
    public class SimpleDoubleLeashInfo {
        /// <summary> 角色 </summary>
        public Creature creature;

        /// <summary> 状态 </summary>
        public CreatureStatus status;
        /// <summary> 运动 </summary>
        public CreatureGoodMotion motion;
        /// <summary> 附着 </summary>
        public CreatureGoodAttach attach;

        /// <summary> 绳索端点 </summary>
        public SimpleRopeEnd end;

        /// <summary> 索上玩家序号 </summary>
        public int limbIndex = -1;
        /// <summary> 落地标记 </summary>
        public bool landTag = false;
        /// <summary> 移动标记 </summary>
        public bool motionTag = false;
        /// <summary> 附着标记 </summary>
        public bool attachTag = false;
        /// <summary> 玩家状态 </summary>
        public SimpleDoubleLeashMode mode = SimpleDoubleLeashMode.PASSIVE;
        /// <summary> 摇杆偏移积累比率 </summary>
        public float stickShiftAccumulationRatio = 0f;
        /// <summary> 重力缩放目标 </summary>
        public float massScaleTarget = 1f;
        /// <summary> 重力缩放实际 </summary>
        public float massScaleRuntime = 1f;
        /// <summary> 摆动重力行为比率 </summary>
        public float swingActorGravityRatio = 0f;
        /// <summary> 摆动重力支撑比率 </summary>
        public float swingSupporterGravityRatio = 0f;
        /// <summary> 摆动绳长比率 </summary>
        public float swingExtendRatio = 0f;
        /// <summary> 摆动高度比率 </summary>
        public float swingHeightRatio = 0f;
        /// <summary> 摆动输入抑制比目标 </summary>
        public float swingInputRatioTarget = 0f;
        /// <summary> 摆动输入抑制比 </summary>
        public float swingInputRatio = 0f;
        /// <summary> 摆动标记 </summary>
        public bool swingTag = false;
        /// <summary> 摆动水平切向符号 </summary>
        public float swingHorizontalSign = 0f;
        /// <summary> 摆动水平切向翻转帧 </summary>
        public int swingHorizontalSignChangeTick = 0;
        /// <summary> 摆动偏移 </summary>
        public Vector3 swingGap = Vector3.zero;
        /// <summary> 摆动速度 </summary>
        public Vector3 swingVelocity = Vector3.zero;
        /// <summary> 摆动接触速度 </summary>
        public Vector3 swingContactVelocity = Vector3.zero;
        /// <summary> 摆动水平切向方向 </summary>
        public Vector3 swingHorizontalDirection = Vector3.zero;
        /// <summary> 摆动水平切向力 </summary>
        public Vector3 swingHorizontalForce = Vector3.zero;
        /// <summary> 摆动切向期望位置 </summary>
        public Vector3 swingTangentPositionTarget = Vector3.zero;
        /// <summary> 摆动切向位置偏移 </summary>
        public Vector3 swingTangentPositionGap = Vector3.zero;
        /// <summary> 摆动切向方向 </summary>
        public Vector3 swingTangentDirection = Vector3.zero;
        /// <summary> 摆动切向力 </summary>
        public Vector3 swingTangentStringForce = Vector3.zero;
        /// <summary> 摆动切向速度目标 </summary>
        public Vector3 swingTangentVelocityTarget = Vector3.zero;
        /// <summary> 摆动切向速度偏差 </summary>
        public Vector3 swingTangentVelocityGap = Vector3.zero;
        /// <summary> 摆动切向阻尼力 </summary>
        public Vector3 swingTangentDampForce = Vector3.zero;
        /// <summary> 摆动同步标记 </summary>
        public bool syncSwingTag = false;
        /// <summary> 摆动同步绳长比率 </summary>
        public float syncSwingExtendRatio = 0f;
        /// <summary> 摆动同步重力行为比率 </summary>
        public float syncSwingActorGravityRatio = 0f;
        /// <summary> 摆动同步速度 </summary>
        public Vector3 syncSwingVelocity = Vector3.zero;
        /// <summary> 摆动同步切向方向 </summary>
        public Vector3 syncSwingTangentDirection = Vector3.zero;
    }
}
