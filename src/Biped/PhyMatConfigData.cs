/*
 * Holds an ordered list of name-fragment rules. Query returns the state of the first rule whose
 * non-empty fragment appears in the physics material's name, or ALL when none match or the
 * material is null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class PhyMatConfigData : MonoBehaviour
    {
        public string voiceAbbreviate = "Voice";

        // 静态配置

        public List<PhycisMaterialConfigDescription> config
            = new List<PhycisMaterialConfigDescription>();


        public BipedMaterialState Query(PhysicMaterial phyMat)
        {
            if (phyMat)
            {
                // Order matters: with rules "Ice" then "IceRock", a material named "IceRock_01"
                // matches "Ice" first.
                for (var i = 0; i < config.Count; i++)
                {
                    // Empty fragments are skipped so that they cannot match every name.
                    if (config[i].abbreviate != "" &&
                        phyMat.name.Contains(config[i].abbreviate))
                    {
                        return config[i].state;
                    }
                }
            }

            return BipedMaterialState.ALL;
        }
    }
}
