/*
 * Drives the warning flash and the force zones of a crumbling magnet pile. Awake collects every
 * child ForceZone and, when blinkObject is set, prepares a property block. Update then writes
 * color, alpha included, to _TintColor every frame. StartBlink and StopBlink switch a FixedUpdate
 * fade cycle on and off and fire sound events, while DoRespwan and CloseForceZone turn the zones
 * on or off. isShowMagnet is shared state: it is both the zones' state and the current blink
 * phase.
 */
using UnityEngine;

namespace Biped
{
    public class CrumbleMagnetPile : MonoBehaviour
    {
        ForceZone[] magnetZoneList;

        private static int TintColorID = Shader.PropertyToID("_TintColor");
        public GameObject blinkObject;
        public string blinkSoundEv = "Play_obj_cliff_board_redalert";
        public string stopBlinkSoundEv = "Stop_obj_cliff_board_redalert";
        public Color color;

        private MeshRenderer renderer;
        private MaterialPropertyBlock block;

        public int blinkMaterialsIndx = 2;

        private bool isBlink;
        private int blinkFrame;
        private int blinkShowFrame = 25;
        private int blinkHideFrame = 10;
        private bool isShowMagnet=true;
        public void Awake()
        {
            magnetZoneList = gameObject.GetComponentsInChildren<ForceZone>();
            if (blinkObject)
            {
                renderer = blinkObject.GetComponent<MeshRenderer>();
                block = new MaterialPropertyBlock();
                // Alpha starts at 0, so the tint stays invisible until a blink or CloseForceZone
                // raises it.
                color.a = 0f;
            }
        }

        void Update()
        {
            // Without a blinkObject, renderer stays null and nothing is written; the alpha changes
            // below are guarded the same way.
            if (renderer == null)
            {
                return;
            }
            block.SetVector(TintColorID, color);
            renderer.SetPropertyBlock(block);
        }
        public void StartBlink()
        {
            isBlink = true;
            // Blinking starts in the show phase at full alpha, so the first steps fade the tint
            // out.
            isShowMagnet = true;
         
            if ((blinkObject != null) && (renderer != null))
            {
                color.a = 1;
            }
            if (!string.IsNullOrEmpty(blinkSoundEv))
            {
                SoundManager.Instance.PlaySoundEffect(blinkSoundEv, gameObject);
            }
        }
        public void StopBlink()
        {
            isBlink = false;
       
            if ((blinkObject != null) && (renderer != null))
            {
                color.a = 1;
            }
            if (!string.IsNullOrEmpty(stopBlinkSoundEv))
            {
                SoundManager.Instance.PlaySoundEffect(stopBlinkSoundEv, gameObject);
            }
        }
        public void ResetColor()
        {
            if ((blinkObject != null) && (renderer != null))
            {
                color.a = 0f;
            }
        }
        public void FixedUpdate()
        {
            if (isBlink)
            {
                if (blinkObject && renderer!=null)
                {
                    blinkFrame++;
                    // Both phases step alpha by 1/blinkHideFrame, which is 0.1 with the defaults.
                    // The show phase fades alpha to about 0.1 and holds it there for the rest of
                    // its 25 steps. The hide phase then raises it toward 0.9 over its 10 steps,
                    // and the cycle repeats.
                    if (isShowMagnet)
                    {
                        if (color.a > 1.0f / blinkHideFrame)
                        {
                            color.a -= 1.0f / blinkHideFrame;
                        }
                    }
                    else
                    {                 
                        if (color.a < 1.0f - 1.0f / blinkHideFrame)
                        {
                            color.a += 1.0f / blinkHideFrame;
                        }
                    }
                    if (blinkFrame >= blinkShowFrame && isShowMagnet)
                    {
                        isShowMagnet = false;
                        blinkFrame = 0;
                    }
                    else if (blinkFrame >= blinkHideFrame && !isShowMagnet)
                    {
                        isShowMagnet = true;
                        blinkFrame = 0;
                    }
                }
            }
        }

        public void DoRespwan()
        {
            isShowMagnet = true;
            foreach (var obj in magnetZoneList)
            {
                obj.gameObject.SetActive(isShowMagnet);
            }
            if (blinkObject && renderer != null)
            {               
                color.a = 0;
            }
        }

        public void CloseForceZone()
        {
            // Setting isShowMagnet false here also moves a running blink into its hide phase.
            isShowMagnet = false;
            foreach (var obj in magnetZoneList)
            {
                obj.gameObject.SetActive(isShowMagnet);
            }
            if (blinkObject && renderer != null)
            {
                color.a = 1;
            }
        }
    }
}
