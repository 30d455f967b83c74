// Stand-in for Unity Standard Assets, namespace UnityStandardAssets.ImageEffects: PostEffectsBase, the base
// component of image effects. The game's subclass uses none of its members; no effect is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
    }
}
