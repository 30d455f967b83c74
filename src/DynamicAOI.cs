/*
 * Switches a group of entities and AOI behaviours active or inactive together. UpdateAOI acts only
 * when the requested state differs from aoiActive, then forwards it to each entry whose AOI flag
 * is set. entity and aoi are not serialised and have to be assigned before such a change.
 */
using Biped;
using System.Collections.Generic;
using UnityEngine;

// 动态AOI
public class DynamicAOI : MonoBehaviour
{
    [System.NonSerialized]
    public float sqrRange_;
    public List<Transform> TrackTransform = new List<Transform>();
    public float aoiRange = 25;
    public bool aoiActive = true;
    [System.NonSerialized]
    public Entity[] entity;
    [System.NonSerialized]
    public AOIBehaviour[] aoi;
    public void Awake()
    {
        // Squared once here, so 25 becomes 625; later edits to aoiRange are not reflected.
        sqrRange_ = aoiRange * aoiRange;
    }

    public void UpdateAOI(bool active)
    {
        if (aoiActive != active)
        {
            aoiActive = active;
            for (int i = 0; i < entity.Length; i++)
            {
                if (entity[i].aoiFlag)
                {
                    entity[i].AOIUpdate(active);
                }
            }

            for (int i = 0; i < aoi.Length; i++)
            {
                if (aoi[i].AOIFlag)
                {
                    aoi[i].UpdateAOI(active);
                }
            }
        }

    }
}
