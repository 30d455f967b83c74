/*
 * Drives the rhythm-mode in-game HUD. It shows the score, a short-lived beat rating popup above
 * the first local creature, a combo counter in two styles, and a countdown object. InitShowMenu
 * hides every popup and combo display and loads the score from player 0 of the rhythm mode data.
 * After that, callers push updates through ShowBeatEffect, ShowCombo and ShowScore. effectObj is
 * the one piece of state kept between calls: it remembers the last rating popup so that a new
 * rating can hide it before showing its own.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Biped.Util;
using TMPro;

namespace Biped
{
    public class InGameRhythmHudNode : GameUIBaseNode
    {
        public TextChangeEffect txtScore;

        public GameObject perfect;
        public GameObject good;
        public GameObject miss;

        public Animator combo1;
        public Animator combo2;

        public Text txtCombo1;
        public TextMeshProUGUI txtCombo1Glow;

        public Text txtCombo2;
        public TextMeshProUGUI txtCombo2Glow;

        public GameObject countDown;

        /// <summary>
        /// Last rating popup shown; it is hidden at the start of the next ShowBeatEffect so a new
        /// rating replaces the previous one instead of stacking on it.
        /// </summary>
        GameObject effectObj;

        /// <summary>
        /// Screen-space offset added after projecting the creature's position, so the popup sits
        /// 100 pixels above it on screen.
        /// </summary>
        Vector3 uiOffset = new Vector3(0.0f, 100.0f, 0.0f);

        public override GameMenuType menuType { get { return GameMenuType.Game_Menu_Gaming_Idle_Rhythm; } }

        public override void InitShowMenu()
        {
            perfect.SetActive(false);
            good.SetActive(false);
            miss.SetActive(false);
            countDown.SetActive(false);

            combo1.gameObject.SetActive(false);
            combo2.gameObject.SetActive(false);

            var playerinfo = GameUIDataUtil.GetInstance().GetRhythmMode().GetPlayerInfo(0);

            this.txtScore.text = playerinfo.score;

            // All three rating popups start at half scale.
            perfect.transform.localScale = good.transform.localScale = miss.transform.localScale = Vector3.one *  0.5f;
            
        }

        void Update()
        {

        }

        public void ShowCountDown()
        {
            countDown.SetActive(true);
        }

        public void ShowBeatEffect(RhythmBeatEvaluationType type)
        {
            if (effectObj != null && effectObj.activeInHierarchy)
            {
                effectObj.SetActive(false);
            }

            switch (type)
            {
                case RhythmBeatEvaluationType.GREAT:
                    effectObj = perfect;
                    break;
                case RhythmBeatEvaluationType.GOOD:
                    effectObj = good;
                    break;
                case RhythmBeatEvaluationType.POOR:
                    effectObj = miss;
                    break;
                // Any other rating clears effectObj, so nothing is shown and the next call has
                // nothing to hide.
                default:
                    effectObj = null;
                    break;
            }

            if (effectObj != null)
            {
                StartCoroutine(ShowEffectCoroutine(effectObj));
            }
        }

        IEnumerator ShowEffectCoroutine(GameObject obj)
        {
            obj.SetActive(true);

            obj.GetComponent<Animator>().SetTrigger("combo");

            // Anchors to the core part of local creature 0, which needs a current level with at
            // least one local creature.
            var posTar = Level.CurLevel.localCreatures[0].core.corePart.transform.position;
            var pos = Camera.main.WorldToScreenPoint(posTar) + uiOffset;

            obj.transform.position = pos;

            // The popup stays visible for 0.65 seconds, then hides itself.
            yield return new WaitForSeconds(0.65f);

            obj.SetActive(false);
        }

        public void ShowCombo(int combo)
        {
           // Below 2 no combo is shown, 2 to 4 uses the first style and 5 or more the second; for
           // example, combo 3 shows "COMBO X 3" in combo1 and hides combo2.
           if(combo < 2)
            {
                combo1.gameObject.SetActive(false);
                combo2.gameObject.SetActive(false);
            }
            else if(combo >= 2 && combo < 5)
            {
                txtCombo1.text = "COMBO X " + combo.ToString();
                txtCombo1Glow.text = "COMBO X " + combo.ToString();
                combo1.gameObject.SetActive(true);
                combo2.gameObject.SetActive(false);

                combo1.SetTrigger("combo");
            }
            else
            {
                txtCombo2.text = "COMBO X " + combo.ToString();
                txtCombo2Glow.text = "COMBO X " + combo.ToString();
                combo1.gameObject.SetActive(false);
                combo2.gameObject.SetActive(true);

                combo2.SetTrigger("combo");
            }
        }

        public void ShowScore(int score)
        {
            txtScore.text = score;
        }
    }

}
