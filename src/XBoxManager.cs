/*
 * An empty Unity component that adds nothing to MonoBehaviour.
 */
using UnityEngine;

public class XBoxManager : MonoBehaviour
{
}
