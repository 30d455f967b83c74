/*
 * Starts at 1, so NUM is 4 and zero is unnamed.
 */
using UnityEngine;
using UnityEngine.Events;


namespace Biped
{
    public enum ReactorType
    {
        ROTATE = 1,
        TRANSLATION,
        ACTIVATE,
        NUM,
    }
}
