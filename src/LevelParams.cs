using UnityEngine;

/// <summary>
/// Holds only a flag; no use of it is shown here.
/// </summary>
public class LevelParams : MonoBehaviour
{
	public bool runningCode = true;
}
