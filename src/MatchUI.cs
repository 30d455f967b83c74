/*
 * Component exposing an EndMatch handler with an empty body.
 */
using UnityEngine;
using UnityEngine.UI;
public class MatchUI : MonoBehaviour
{
    public void EndMatch()
    {
    }
}
