/*
 * Maps physics materials to BipedMaterialState values and caches the answers. Awake instantiates
 * the config data prefab from Resources under this object. Query returns a cached state when
 * present; otherwise it asks the config data, stores the result and returns it, and it returns ALL
 * for a null material. ContainVoice checks whether a material's name contains the configured voice
 * abbreviation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class PhyMatConfig : MonoBehaviour
    {
        public static PhyMatConfig                Instance;
        private       PhyMatConfigData            configData;
        /// <summary>
        /// Keyed by material instance, so each material's state is computed once; renaming a
        /// material afterwards does not change its cached state.
        /// </summary>
        private       Dictionary<PhysicMaterial, BipedMaterialState>
                      MaterialCache = new Dictionary<PhysicMaterial,
                          BipedMaterialState>();

        public void Awake()
        {
            // Instantiating with this transform as parent makes the copy a child of this object.
            configData = Instantiate(Resources.Load<PhyMatConfigData>
                                         ("Prefab/Biped_PhyMat_Config"),
                                     transform);

            if (!configData)
            {
                Debug.LogError("Can't find prefab on "
                               + "Resources/Prefab/Biped_PhyMat_Config");
            }
        }

        public bool ContainVoice(PhysicMaterial phyMat)
        {
            // Requires Awake to have loaded configData first.
            return phyMat && phyMat.name.Contains(configData.voiceAbbreviate);
        }

        public BipedMaterialState Query(PhysicMaterial phyMat)
        {
            if (phyMat)
            {
                BipedMaterialState cache;
                if (MaterialCache.TryGetValue(phyMat, out cache))
                {
                    return cache;
                }

                var result = configData.Query(phyMat);
                MaterialCache[phyMat] = result;
                return result;
            }

            return BipedMaterialState.ALL;
        }
    }
}
