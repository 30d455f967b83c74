/*
 * Holds the mutable state of one landing decal: its limb, projection renderer and parent
 * transform, landing raycast results, and current versus target scale, alpha and color with their
 * fluctuation settings.
 */
using PelbeRa.Decals;
using UnityEngine;

namespace Biped;

public class CreatureLandDecalRuntimeInfo
{
    /// <summary>
    /// Starts at -1, outside the 0 and 1 limb indices used elsewhere, until a limb is assigned.
    /// </summary>
    public int limbIndex = -1;
    public ProjectionRenderer renderer;
    public BipedMaterialState materialState = BipedMaterialState.ALL;
    public BipedMaterialState prevState = BipedMaterialState.ALL;
    public int activateFrame;
    public Transform parentTrans;
    public bool landTag;
    public bool landRaycastHitTag;
    public float landDistance;
    public float landDistanceRatio;
    public Vector3 landDirection = Vector3.up;
    public float scale;
    public float targetScale;
    public float alpha;
    public float targetAlpha;
    public Color color = Color.white;
    public Color targetColor = Color.white;
    public int fluctuationFrame;
    public float scaleFluctuationAmplitude;
    public float alphaFluctuationAmplitude;
}
