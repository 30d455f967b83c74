/*
 * Positions and fades a hint bubble whose arrow and icon point from a pivot transform toward the
 * bubble's anchor on screen, and picks an input-device sprite for the icon. Each OnUpdate runs the
 * base update, then maps the inherited bubble state to the canvas alpha, then, when a pivot is
 * set, places the arrow and icon on the line from the pivot's screen point toward the anchor's.
 * Init must run before any update, because it captures the authored offsets of arrow and icon that
 * serve as their radii at every angle. Show and Hide only request the APPEAR or DISAPPEAR phase,
 * and the fade values come from the base class ratios.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class LimbHintBubbleDialog : AnchorBubble
    {
        /// <summary>
        /// Selects which sprite family SetAlignment uses: Off picks the gamepad or PC left/right
        /// pair, and the others pick single-stick sprites.
        /// </summary>
        public enum TypeVisualOneStick
        {
            Off,
            OneStick,
            OneStickNotAlignment,
            OneStickSlSr
        }
         
        public CanvasGroup bubbleCanvas;
        public RectTransform icon;
        public RectTransform arrow;

        /// <summary>
        /// Screen position of pivotTrans, recomputed each BubbleUpdate; the arrow direction runs
        /// from it toward anchorScreenPoint.
        /// </summary>
        Vector3 pivotScreenPoint;
        Transform pivotTrans;
        /// <summary>
        /// Distances of the arrow and icon from the bubble centre, captured once in Init and reused
        /// as fixed radii.
        /// </summary>
        float arrowGap;
        float iconGap;

        public override void Init()
        {
            base.Init();
            // Only x is read, so the authored layout must place both along the positive x axis; an
            // arrow authored at (40, 0) stays 40 units from the centre at any angle.
            arrowGap = arrow.anchoredPosition.x;
            iconGap = icon.anchoredPosition.x;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            AlphaUpdate();
            BubbleUpdate();
        }

        public void AlphaUpdate()
        {
            // APPEAR follows the appear ratio and DISAPPEAR inverts the disappear ratio, so the
            // fade runs from 0 to 1 and from 1 to 0; HIDE and SHOW snap to the end values.
            if (state == BubbleDialogState.APPEAR)
            {
                bubbleCanvas.alpha = GetAppearRatio();
            }
            else if (state == BubbleDialogState.DISAPPEAR)
            {
                bubbleCanvas.alpha = 1 - GetDisAppearRatio();
            }
            else if (state == BubbleDialogState.HIDE)
            {
                bubbleCanvas.alpha = 0.0f;
            }
            else if (state == BubbleDialogState.SHOW)
            {
                bubbleCanvas.alpha = 1.0f;
            }
        }

        public void Show()
        {
            // Calling Show while already appearing or shown leaves the state alone, so repeated
            // calls do not restart the fade.
            if (state != BubbleDialogState.APPEAR && state != BubbleDialogState.SHOW)
            {
                state = BubbleDialogState.APPEAR;
            }
        }

        public void Hide()
        {
            // Likewise, repeated Hide calls do not restart a fade-out that is already running or
            // finished.
            if (state != BubbleDialogState.DISAPPEAR && state != BubbleDialogState.HIDE)
            {
                state = BubbleDialogState.DISAPPEAR;
            }
        }

        public void BubbleUpdate()
        {
            if(pivotTrans != null)
            {
                // Camera.main is only the fallback; the first camera in the global CameraConfig
                // takes precedence when an ECS world exists and lists at least one camera.
                Camera cameraMain = Camera.main;

                if (ECS.Current != null)
                {
                    var cameraConfig = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
                    if (cameraConfig.cameras.Count > 0)
                    {
                        cameraMain = cameraConfig.cameras[0].thisCamera;
                    }
                }

                if (cameraMain == null)
                    return;

                var canvasScaler = GetComponentInParent<CanvasScaler>();

                pivotScreenPoint = cameraMain.WorldToScreenPoint(pivotTrans.position);
                // Direction from the pivot to the anchor in screen space; if both points coincide,
                // normalized gives a zero vector and the arrow and icon collapse onto the centre.
                var normalVector = (anchorScreenPoint - pivotScreenPoint).normalized;
                arrow.anchoredPosition = normalVector * arrowGap;
                icon.anchoredPosition = normalVector * iconGap;
                // Atan2 gives the direction's angle from the +x axis, so a direction of (0, 1)
                // yields 90 degrees and turns an arrow drawn pointing right so that it points up.
                arrow.localEulerAngles = new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan2(normalVector.y, normalVector.x));
            }
        }

        public void SetAlignment(LimbHintAlignment alignment,bool joystick, TypeVisualOneStick typeVisualOneStick)
        {
            // Assumes the icon object carries an Image component.
            var iconImage = icon.GetComponent<Image>();
            Sprite targetSprite = null;
            switch (typeVisualOneStick)
            {
                case TypeVisualOneStick.OneStick:
                    targetSprite = (alignment == LimbHintAlignment.Left) ? 
                        SimpleSingleton<JoystickAltas>.GetInstance().GetSprite("SingleStick_Left") :
                        SimpleSingleton<JoystickAltas>.GetInstance().GetSprite("SingleStick_Right");
                    break;
                case TypeVisualOneStick.OneStickNotAlignment:
                    targetSprite = SimpleSingleton<JoystickAltas>.GetInstance().GetSprite("OneStick");
                    break;
                case TypeVisualOneStick.OneStickSlSr:
                    targetSprite = SimpleSingleton<JoystickAltas>.GetInstance().GetSprite("OneStickSlSr");
                    break;
                case TypeVisualOneStick.Off:
                    targetSprite = joystick ? SimpleSingleton<JoystickAltas>.GetInstance()
                        .GetSprite(alignment == LimbHintAlignment.Left ? "PS4_Left" : "PS4_Right") :
                        SimpleSingleton<JoystickAltas>.GetInstance()
                            .GetSprite(alignment == LimbHintAlignment.Left
                                ? "PC_Left"
                                : "PC_Right");
                    break;
            }

            // Keeps the icon's current height and derives its width from the sprite's aspect: a
            // 200×100 sprite on a 50-high icon becomes 100×50. When no sprite results, the
            // previous sprite and size stay.
            if (targetSprite != null)
            {
                float height = iconImage.rectTransform.sizeDelta.y;
                float aspect = targetSprite.rect.size.x / targetSprite.rect.size.y;
                iconImage.sprite = targetSprite;
                iconImage.rectTransform.sizeDelta = new Vector2(height * aspect, height);
            }
        }

        /// <summary>
        /// Without a pivot, BubbleUpdate does nothing, and the arrow and icon keep their last
        /// placement.
        /// </summary>
        public void SetPivotTransform(Transform targetPivotTrans)
        {
            pivotTrans = targetPivotTrans;
        }
    }

}
