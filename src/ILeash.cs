using UnityEngine;

/// <summary>
/// A leash between two creatures as the curve drawers read it: both ends as shown (avatar) and
/// as simulated (physics), the pull direction at each end, and the point the leash bends through.
/// </summary>
public interface ILeash
{
    Vector3[] GetAvatarPos();
    Vector3[] GetPhysicsPos();
    Vector3[] GetForceDir();
    Vector3 GetLeashPoint();
    bool IsActivated();
}
