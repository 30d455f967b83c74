/*
 * Serializable records used by the physics material config. One pairs a name fragment with a
 * material state. The other two pair a BitMask-marked state, which can hold several flags, with a
 * sound trigger name or a VFX prefab, and each of those has a constructor that sets both fields.
 */
using UnityEngine;

namespace Biped
{
    [System.Serializable]
    public class PhycisMaterialConfigDescription
    {
        public BipedMaterialState state;
        /// <summary>
        /// Matched against physics material names by substring; an empty value is skipped by
        /// PhyMatConfigData.Query.
        /// </summary>
        public string            abbreviate;
    }

    [System.Serializable]
    public class PhycisMaterialSoundDescription
    {
        [BitMask(typeof(BipedMaterialState))]
        public BipedMaterialState state;
        public string             trigger;


        public PhycisMaterialSoundDescription(BipedMaterialState s,
                                              string             t)
        {
            state   = s;
            trigger = t;
        }
    }

    [System.Serializable]
    public class PhycisMaterialVFXDescription
    {
        [BitMask(typeof(BipedMaterialState))]
        public BipedMaterialState state;
        public GameObject         vfxPrefab;


        public PhycisMaterialVFXDescription(BipedMaterialState s,
                                            GameObject         t)
        {
            state     = s;
            vfxPrefab = t;
        }
    }
}
