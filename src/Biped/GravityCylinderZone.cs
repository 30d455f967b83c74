using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Gravity toward a capped cylinder along local up, with rounded edges.
    /// </summary>
    public class GravityCylinderZone : GravityZone
    {
        public float radius = 1f;
        public float height = 1f;

        public override Vector3 CalculateGravity(Vector3 point)
        {
            float defaultG = Physics.gravity.magnitude;
            Vector3 diff = point - transform.position;


            Vector3 pProjPos = Vector3.Dot(diff, transform.up) * transform.up; //원기둥의 중심축에 붙음
            Vector3 pProjNor = pProjPos.normalized; //법선 벡터
            float pProjMag = pProjPos.magnitude;

            Vector3 pOrthoPos = diff - pProjPos; //원기둥 측면에 존재하는 점을 찾기 위한 벡터
            Vector3 pOrthoNor = pOrthoPos.normalized;
            float pOrthoMag = pOrthoPos.magnitude;

            // Within half the height, gravity points toward the axis.
            if (pProjMag < height * 0.5f) //원기둥의 내부: height의 절반보다 작다면 pOrtho에서 도출됨
            {
                return (-pOrthoNor * defaultG) * inverseDirection;
            }
            else if (pOrthoMag < radius) //축 위에 존재해야한다면 pProj에서 도출됨
            {
                // Above a cap and inside the radius, gravity points along the axis toward the cap.
                return (-pProjNor * defaultG) * inverseDirection;
            }
            else //모서리, pProj에서도 멀고 pOrtho에서도 멀다면 파생되는 구에서 찾아냄
            {
                // For corners, pull toward the nearest rim point. Example: height 1, radius 1
                // gives a point 0.5 up and 1 out.
                Vector3 p = transform.position + (pProjNor * 0.5f * height + pOrthoNor * radius);
                Vector3 pNor = (point - p).normalized;

                return (-pNor * defaultG) * inverseDirection;
            }
        }
    }
}
