/*
 * Declares an empty MonoBehaviour component that adds no behavior of its own.
 */
using UnityEngine;

public class HidePanel : MonoBehaviour
{
}
