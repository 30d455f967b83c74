/*
 * Members start at 1, so zero matches neither condition.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    [Serializable]
    public enum CreatureLimbCliffCondType
    {
        CLC_CONTACT = 1,
        CLC_PENETRATION = 2,
    }
}
