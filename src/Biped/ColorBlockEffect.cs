/*
 * Adds per-block feedback to an initialised color block: a scale tremble and an emission flash
 * when the block's attach material has limbs on it. Each Update runs the two effect checks and
 * then RecordUpdateUpdate, which sets colorBlockAttachTagRecord to false.
 */
using System;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Biped
{
    public class ColorBlockEffect : AOIBehaviour
    {
        [NonSerialized]
        public ColorBlock colorBlock;

        [NonSerialized]
        public SimpleDisplayEmissionColorTransition emissionColorTransition;
        [NonSerialized]
        public SimpleDisplayEmissionColorFlash emissionColorFlash;
        [NonSerialized]
        public SimpleDisplayScaleFade scaleFade;
        [NonSerialized]
        public SimpleDisplayScaleTremble scaleTremble;

        [NonSerialized]
        public ColorBlockClusterState colorBlockStateRecord;
        /// <summary>
        /// Gate for both effects: they fire only while this is false.
        /// </summary>
        [NonSerialized]
        public bool colorBlockAttachTagRecord;

        void Awake()
        {
            colorBlock = GetComponent<ColorBlock>();

            emissionColorTransition = GetComponent<SimpleDisplayEmissionColorTransition>();
            emissionColorFlash = GetComponent<SimpleDisplayEmissionColorFlash>();
            scaleFade = GetComponent<SimpleDisplayScaleFade>();
            scaleTremble = GetComponent<SimpleDisplayScaleTremble>();
        }

        void Update()
        {
            // Waits for ColorBlock.Init, since attachMat is only assigned there.
            if(!colorBlock.IsInit())
            {
                return;
            }

            TrembleUpdate();
            EmissionUpdate();

            RecordUpdateUpdate();
        }

        void TrembleUpdate()
        {
            if(!scaleTremble)
            {
                return;
            }

            // Fires when the record is false and the block's attach material lists at least one
            // limb.
            if(!colorBlockAttachTagRecord
                && colorBlock.attachMat && colorBlock.attachMat.limbList.Count > 0)
            {
                scaleTremble.Tremble();
            }
        }

        void EmissionUpdate()
        {
            if(!emissionColorTransition)
            {
                return;
            }

            // Same attach condition as TrembleUpdate, so the flash and the tremble are driven by
            // the same test.
            if(!colorBlockAttachTagRecord)
            {
                if (colorBlock.attachMat && colorBlock.attachMat.limbList.Count > 0)
                {
                    emissionColorFlash.Flash();
                }
            }
        }

        void RecordUpdateUpdate()
        {
            colorBlockAttachTagRecord = false;
        }
    }
}
