/*
 * Plays feedback for a symbol button whose attach material gains or loses holding limbs. It
 * detects the frame the limb count rises from zero and the frame it falls back, then trembles the
 * scale components, plays a sound and switches the emission color. Update runs its steps in a
 * fixed order. RecordUpdate must stay last, because every earlier step compares the current count
 * with limbCountRecord from the previous frame. Sibling effects under the same parent read each
 * other's activateTag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class SymbolButtonEffect : AOIBehaviour
    {
        #region 声音
        [Header("Sound")]
        public string activateSampleName = "Play_obj_SymbolButton_Circle";
        #endregion

        #region 视觉
        public Color activeEmissionColor = new Color(1f, 1f, 1f, 1f);
        public Color deactiveEmissionColor = new Color(0f, 0f, 0f, 1f);
        #endregion

        #region 内部变量
        [NonSerialized]
        public SymbolButton symbolButton;
        [NonSerialized]
        public SimpleDisplayColorTransition colorTransition;
        [NonSerialized]
        public SimpleDisplayEmissionColorTransition emissionColorTransition;
        [NonSerialized]
        public List<SimpleDisplayScaleTremble> scaleTrembleList;
        [NonSerialized]
        public List<SymbolButtonEffect> neighborSymbolButtonEffectList;

        [NonSerialized]
        public bool activateTag = false;
        [NonSerialized]
        public bool detactivateTag = false;

        [NonSerialized]
        public int limbCountRecord;
        #endregion

        #region 初始化
        void Awake()
        {
            symbolButton = GetComponent<SymbolButton>();
            colorTransition = GetComponent<SimpleDisplayColorTransition>();
            emissionColorTransition = GetComponent<SimpleDisplayEmissionColorTransition>();
            scaleTrembleList = new List<SimpleDisplayScaleTremble>(GetComponents<SimpleDisplayScaleTremble>());
            // Collects every SymbolButtonEffect under the parent at any depth and then removes
            // this one; a parent transform is required.
            neighborSymbolButtonEffectList = new List<SymbolButtonEffect>(transform.parent.GetComponentsInChildren<SymbolButtonEffect>());
            neighborSymbolButtonEffectList.Remove(this);
        }
        #endregion

        #region 刷新
        void Update()
        {
            ActivateTagUpdate();

            TrembleUpdate();

            EmissionUpdate();

            SoundUpdate();

            RecordUpdate();
        }


        private void ActivateTagUpdate()
        {
            if ((symbolButton != null) && (symbolButton.attachMat != null))
            {
                // Each tag is true for a single frame. activateTag is set when the recorded count
                // was 0 and limbList is now non-empty, and detactivateTag is set for the opposite
                // change.
                activateTag = ((limbCountRecord == 0) && (symbolButton.attachMat.limbList.Count > 0)) ? true : false;
                detactivateTag = ((limbCountRecord > 0) && (symbolButton.attachMat.limbList.Count == 0)) ? true : false;
            }
        }

        private void TrembleUpdate()
        {
            if (scaleTrembleList == null)
            {
                return;
            }

            if ((limbCountRecord == 0) && (symbolButton.attachMat) && (symbolButton.attachMat.limbCount > 0))
            {
                foreach (var scaleTremble in scaleTrembleList)
                {
                    scaleTremble.Tremble();
                }
            }
        }

        private void EmissionUpdate()
        {
            if (!emissionColorTransition)
            {
                return;
            }

            if (activateTag)
            {
                emissionColorTransition.SetEmissionColor(activeEmissionColor);
            }
            else if (detactivateTag)
            {
                emissionColorTransition.SetEmissionColor(deactiveEmissionColor);
            }
            else
            {
                // When this button neither starts nor stops, any neighbor that starts dims it.
                // Depending on update order, this button sees a neighbor's tag in the same frame
                // or in the next one, because the tag holds until that neighbor's next Update.
                foreach (var neighbor in neighborSymbolButtonEffectList)
                {
                    if (neighbor.activateTag)
                    {
                        emissionColorTransition.SetEmissionColor(deactiveEmissionColor);
                        break;
                    }
                }
            }
        }

        private void SoundUpdate()
        {
            if ((limbCountRecord == 0) && (symbolButton.attachMat) && (symbolButton.attachMat.limbCount > 0))
            {
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(activateSampleName, symbolButton.rig.gameObject);
            }
        }

        /// <summary>
        /// Stores limbCount, not limbList.Count, as the value the next frame compares against.
        /// Nothing is stored when there is no attach material.
        /// </summary>
        private void RecordUpdate()
        {
            if (symbolButton.attachMat)
            {
                limbCountRecord = symbolButton.attachMat.limbCount;
            }
        }
        #endregion
    }
}
