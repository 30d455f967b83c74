/*
 * Animates a pair of letterbox bars in and out with DOTween, then hands control back to the gaming
 * menus. Start parks the bars at plus and minus cinematicStart. Update then steps a state machine:
 * it tweens the bars to plus and minus cinematicEnd over fadeTime, waits stayTime, tweens them
 * back, and finally sets the node state to finish or idle depending on level completion. Elapsed
 * time is tracked in escTime with Time.deltaTime so it matches the tween lengths. SetStayTime and
 * StartCinematicFadeOut let callers hold the bars or end the hold early.
 */
using UnityEngine;
using DG.Tweening;

namespace Biped
{
    public class CinematicUINode : MonoBehaviour
    {
        [Header("Cinematic")]
        public GameObject cinematicUpBar;
        public GameObject cinematicDownBar;
        public bool lastCinematicMode = false;

        public float cinematicStart = 410f;
        public float cinematicEnd = 310f;

        public float fadeTime = 5;
        public float stayTime = 5;

        /// <summary>
        /// Reused for both bars: x and z stay 0, and only y is overwritten for each bar.
        /// </summary>
        Vector3 vecInitPos = Vector3.zero;
        private float escTime;
        private CinemaNodeState cinemaFadeState;

        /// <summary>
        /// Order matters: Update treats any value above Cinema_None as active.
        /// </summary>
        private enum CinemaNodeState
        {
            Cinema_None,
            Cinema_StartFadeIn,
            Cinema_FadeIn,
            Cinema_Stay,
            Cinema_StartFadeOut,
            Cinema_FadeOut,
            Cinema_End
        }

        public void Start()
        {
            cinemaFadeState = CinemaNodeState.Cinema_StartFadeIn;

            escTime = 0;
            if (cinematicUpBar != null)
            {
                vecInitPos.y = cinematicStart;
                cinematicUpBar.transform.localPosition = vecInitPos;
            }
            if (cinematicDownBar != null)
            {
                // The down bar mirrors the up bar below the centre, so 410 becomes -410 by
                // default.
                vecInitPos.y = -cinematicStart;
                cinematicDownBar.transform.localPosition = vecInitPos;
            }
        }
        public void SetFadeTime(float fTime)
        {
            fadeTime = fTime;
        }

        public void SetStayTime(float fTime)
        {
            // -1 means hold until StartCinematicFadeOut: it becomes float.MaxValue / 2, which
            // escTime will not exceed. Other negative values become 0.
            if (Mathf.Approximately(fTime, -1))
            {
                fTime = float.MaxValue / 2;
            }
            stayTime = fTime >= 0 ? fTime : 0;
        }
        /// <summary>
        /// Jumps to fade-out from any state, for example to end a held Stay early. escTime is reset
        /// here because the StartFadeOut branch does not reset it.
        /// </summary>
        public void StartCinematicFadeOut()
        {
            cinemaFadeState = CinemaNodeState.Cinema_StartFadeOut;
            escTime = 0;
        }

        private void Update()
        {
            if (cinemaFadeState > CinemaNodeState.Cinema_None)
            {
                if (cinemaFadeState == CinemaNodeState.Cinema_StartFadeIn)
                {
                    // StartFadeIn lasts a single frame: it launches both tweens and moves to
                    // FadeIn, which only waits.
                    cinemaFadeState = CinemaNodeState.Cinema_FadeIn;
                    cinematicUpBar.transform.DOLocalMoveY(cinematicEnd, fadeTime);
                    cinematicDownBar.transform.DOLocalMoveY(-cinematicEnd, fadeTime);
                    escTime = 0;
                }
                else if (cinemaFadeState == CinemaNodeState.Cinema_FadeIn)
                {
                    escTime += Time.deltaTime;
                    // With fadeTime 5, the state changes on the first frame escTime passes 5
                    // seconds, by which point the tween of the same length has run out.
                    if (escTime > fadeTime)
                    {
                        cinemaFadeState = CinemaNodeState.Cinema_Stay;
                        escTime = 0;
                    }
                }
                else if (cinemaFadeState == CinemaNodeState.Cinema_Stay)
                {
                    escTime += Time.deltaTime;
                    if (escTime > stayTime)
                    {
                        cinemaFadeState = CinemaNodeState.Cinema_StartFadeOut;
                        escTime = 0;
                    }
                }
                else if (cinemaFadeState == CinemaNodeState.Cinema_StartFadeOut)
                {
                    cinemaFadeState = CinemaNodeState.Cinema_FadeOut;
                    cinematicUpBar.transform.DOLocalMoveY(cinematicStart, fadeTime);
                    cinematicDownBar.transform.DOLocalMoveY(-cinematicStart, fadeTime);
                }
                else if (cinemaFadeState == CinemaNodeState.Cinema_FadeOut)
                {
                    escTime += Time.deltaTime;
                    if (escTime > fadeTime)
                    {
                        // Both branches end in Cinema_End, which no branch handles, so Update does
                        // nothing further after this point.
                        if (GameUIDataUtil.GetInstance().IsLevelCompleteOrToBeComplete())
                        {
                            cinemaFadeState = CinemaNodeState.Cinema_End;
                            escTime = 0;
                            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Gaming_Finish);
                        }
                        else
                        {
                            cinemaFadeState = CinemaNodeState.Cinema_End;
                            escTime = 0;
                            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Gaming_Idle);
                        }
                    }
                }
            }
            else
            {
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Gaming_Idle);
            }
        }
    }
}
