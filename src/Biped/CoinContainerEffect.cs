/*
 * Plays the open sound once when the container's syncState changes to OPEN. Each Update compares
 * syncState with the value recorded on the previous frame and then stores it, so SoundUpdate has
 * to run before RecordUpdate for a change to be seen.
 */
using System;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Biped
{
    public class CoinContainerEffect : AOIBehaviour
    {
        [NonSerialized]
        public string openSampleName = "Play_HUD_penguin_open";
        [Header("Open Sound")]
        public GameObject openSampleObj;

        [NonSerialized]
        public CoinContainer container;
        /// <summary>
        /// syncState as of the previous frame. It starts at CLOSE, so a container already OPEN at
        /// the first Update plays the sound once.
        /// </summary>
        [NonSerialized]
        public CoinContainerState stateRecord = CoinContainerState.CLOSE;

        void Awake()
        {
            container = GetComponent<CoinContainer>();
        }

        void Update()
        {
            SoundUpdate();

            RecordUpdate();
        }

        void SoundUpdate()
        {
            if (!container || !openSampleObj)
            {
                return;
            }

            if (stateRecord == container.syncState)
            {
                return;
            }

            if (container.syncState == CoinContainerState.OPEN)
            {
                SoundManager.Instance.PlaySoundEffect(openSampleName, openSampleObj);
            }
        }

        void RecordUpdate()
        {
            stateRecord = container.syncState;
        }
    }
}
