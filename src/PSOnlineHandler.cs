using UnityEngine;





using BehaviorDesigner.Runtime.Tasks;
using Biped;


/// <summary>
/// Holds only a static instance field.
/// </summary>
public class PSOnlineHandler : MonoBehaviour
{
    /// <summary>
    /// Nothing shown here assigns this field, so it stays null unless set elsewhere.
    /// </summary>
    public static PSOnlineHandler Instance;
}
