/*
 * Drives a Bezier component from an ILeash. Update sets the avatar-side curve from the leash's
 * avatar positions, and FixedUpdate moves the aerial point and sets the physics-side control
 * points. leashType is written in FixedUpdate and read in Update, where it decides whether the
 * avatar curve bends through the leash point. While no leash is active, Update moves the avatar
 * endpoints to the origin.
 */
using UnityEngine;

[RequireComponent(typeof(Bezier))]
public class BezierManager : MonoBehaviour
{
    public Biped.GameObjectMatcher matcher;
    [ReadOnly] public LeashType leashType;
    private Bezier bezier;

    public float offset = 0.2f;
    [ReadOnly] public Vector3 aerialPoint = Vector3.zero;
    public Transform aerialPointView;

    /// <summary>
    /// Distance that Update pushes each avatar endpoint along its force direction.
    /// </summary>
    public float headLeashOffset = 0.3f;

    public Biped.SingleLeash singleash;
    public LeashController doubleLeash;
    public ILeash leash;

    private void Start()
    {
        bezier = GetComponent<Bezier>();
        // The single leash wins when both fields are set. If neither is set, leash stays null and
        // the curve never follows a leash.
        if (singleash)
        {
            leash = singleash;
        } else if (doubleLeash)
        {
            leash = doubleLeash;
        }
    }

    public void Update()
    {
        if (leash != null && leash.IsActivated())
        {
            Vector3[] avatarPos = leash.GetAvatarPos();
            Vector3[] forceDir = leash.GetForceDir();

            bezier.avatarPoints.point1.position = avatarPos[0] + forceDir[0] * headLeashOffset;
            bezier.avatarPoints.point2.position = avatarPos[1] + forceDir[1] * headLeashOffset;
            // Control points are crossed: controlPoint1 sits on the second avatar and
            // controlPoint2 on the first, unless CURVE mode moves both.
            bezier.avatarPoints.controlPoint1.position = avatarPos[1];
            bezier.avatarPoints.controlPoint2.position = avatarPos[0];
            if (leashType == LeashType.CURVE)
            {
                bezier.avatarPoints.controlPoint1.position = leash.GetLeashPoint();
                bezier.avatarPoints.controlPoint2.position = leash.GetLeashPoint();
            }
        } else
        {
            bezier.avatarPoints.point1.position = Vector3.zero;
            bezier.avatarPoints.point2.position = Vector3.zero;
        }
    }

    private void FixedUpdate()
    {
        if (leash != null && leash.IsActivated())
        {
            CorrectAerialPoint();
            BezierUpdate();
        }
    }

    private void CorrectAerialPoint()
    {
        Vector3[] physicsPos = leash.GetPhysicsPos();

        aerialPoint = leash.GetLeashPoint();

        Vector3 headPivot = Vector3.zero;
        Vector3 tail = Vector3.zero;
        // The higher physics point is the tail, and headPivot is the horizontal offset from the
        // leash point to it.
        if (physicsPos[0].y > physicsPos[1].y)
        {
            headPivot = physicsPos[0] - aerialPoint;
            tail = physicsPos[0];
        } else
        {
            headPivot = physicsPos[1] - aerialPoint;
            tail = physicsPos[1];
        }
        headPivot.y = 0;
        float prevDistance = Vector3.Distance(aerialPoint, tail);

        Vector3 nextAerialPoint = aerialPoint + headPivot;
        float nextDistance = Vector3.Distance(nextAerialPoint, tail);
        // Example: aerial point (0,0,0) and tail (2,3,0) give headPivot (2,0,0), so the distance
        // falls from about 3.61 to 3 and the point moves under the tail.
        if (nextDistance < prevDistance)
        {
            aerialPoint = nextAerialPoint;
        }

        aerialPointView.transform.position = aerialPoint;
        aerialPointView.gameObject.SetActive(false);
    }

    private void BezierUpdate()
    {
        Vector3[] physicsPos = leash.GetPhysicsPos();

        // Only the double leash can bend the curve. With a single leash, the control points sit on
        // the physics positions and the type is LINE.
        if (doubleLeash && doubleLeash.IsLeashCure)
        {
            leashType = LeashType.CURVE;
            bezier.controlPoints.controlPoint1.position = leash.GetLeashPoint();
            bezier.controlPoints.controlPoint2.position = leash.GetLeashPoint();
        } else {
            bezier.controlPoints.controlPoint1.position = physicsPos[0];
            bezier.controlPoints.controlPoint2.position = physicsPos[1];
            leashType = LeashType.LINE;
        }
    }

    private Vector3 CalculationAerialPoint()
    {
        Vector3[] physicsPos = leash.GetPhysicsPos();
        Vector3 pos1 = physicsPos[0];
        Vector3 pos2 = physicsPos[1];

        Vector3 newPos = pos1;
        if (pos2 != pos1)
        {
            float distance = Vector3.Distance(pos1, pos2);
            Vector3 forwardDir = (pos2 - pos1).normalized;
            forwardDir.y = 0;
            float heightDifference = Mathf.Abs(pos2.y - pos1.y);
            // Steps from pos1 toward pos2 in 50 steps of distance/50, which end up shorter because
            // y is dropped after normalizing. At the first step with no Default-layer hit within
            // heightDifference below, it takes one more step and stops.
            for (int i = 0; i < 50; i++)
            {
                newPos += forwardDir * (distance / 50);

                if (!Physics.Linecast(newPos, newPos + heightDifference * Vector3.down, 1 << LayerMask.NameToLayer("Default"), QueryTriggerInteraction.Ignore))
                {
                    newPos += forwardDir * (distance / 50);
                    break;
                }
            }
            
            // Lowers the point in slices of one twentieth of the height difference until the line
            // back to pos1 is blocked, then undoes that slice.
            for (int i = 0; i < 20f; i++)
            {
                newPos.y -= Mathf.Abs(pos2.y - pos1.y) / 20f;

                if (Physics.Linecast(newPos, pos1, 1 << LayerMask.NameToLayer("Default"), QueryTriggerInteraction.Ignore))
                {
                    newPos.y += Mathf.Abs(pos2.y - pos1.y) / 20f;
                    break;
                }
            }
        }
        
        return newPos;
    }

    private bool CheckObjectBetweenCreatures()
    {
        Vector3[] physicsPos = leash.GetPhysicsPos();
        return Physics.Linecast(physicsPos[0], physicsPos[1], 1 << LayerMask.NameToLayer("Default"), QueryTriggerInteraction.Ignore);
    }
}
