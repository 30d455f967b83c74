/*
 * Declares nothing of its own and inherits the empty Init and Process of CreatureMotionUnit.
 */
using UnityEngine;

namespace Biped
{
    public class IAttachMotionUnit : CreatureMotionUnit {

    }
}
