/*
 * Sends a vibration to every creature the checker currently lists by looking up each creature's
 * InputVibration component through the ECS, and skips creatures that lack one.
 * AttachVirbrationParam holds frame counts and intensities for attach and detach vibration.
 */
using UnityEngine;
using Biped;

public class CreatureAreaVibration : MonoBehaviour
{
    public CreatureCountChecker checker;
    public float virbrationLevel = 1;
    public int virbrationFrame = 5;

    public void Virbration()
    {
        if (checker)
        {
            for (int i = 0; i < checker.creatureList.Count; i++)
            {
                InputVibration vibration = ECS.Current.GetEntityComponent(checker.creatureList[i].entityID, EntityComponentType.ECT_InputVibration) as InputVibration;
                if (vibration)
                {
                    vibration.Vibrate(virbrationFrame, virbrationLevel, virbrationFrame, virbrationLevel, VibrationPriority.MEDIUM);
                }
            }
        }
    }
}

public class AttachVirbrationParam
{
    /// <summary>
    /// NonSerialized keeps these fields out of Unity serialization, so the initializer values are
    /// the ones used.
    /// </summary>
    [System.NonSerialized]
    public int attachMotorFrame = 10;
    [System.NonSerialized]
    public float attachVirbrationIntensity = 0.6f;
    [System.NonSerialized]
    public int deattachMotorFrame = 4;
    [System.NonSerialized]
    public float deattachVirbrationIntensity = 0.08f;
}
