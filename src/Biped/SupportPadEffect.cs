/*
 * Plays a sound when a SupportPad enters ACTIVATING or DEACTIVATING. Awake finds the pad and
 * attach material among children. Each frame SoundUpdate compares the pad's state with the state
 * recorded on the previous frame and plays the matching sample on a change. RecordUpdate then
 * captures the current values for the next comparison.
 */
using System;
using UnityEngine;

namespace Biped
{
    // サポートパッドエフェクト
    public class SupportPadEffect : MonoBehaviour
    {
        #region Public

        // コンポーネントのリファレンス
        [NonSerialized] public SupportPad supportPad;
        [NonSerialized] public CreatureAttachMaterial attachMat;

        // Sfx名
        public string activatingSampleName="";
        public string deactivatingSampleName="";

        // 記録値
        [NonSerialized] public int limbCountRecord;
        [NonSerialized] public SupportPadState stateRecord;
        #endregion

        #region ランタイム

        private void Awake()
        {
            supportPad = GetComponentInChildren<SupportPad>();
            attachMat = GetComponentInChildren<CreatureAttachMaterial>();
        }

        private void Update()
        {
            SoundUpdate();

            RecordUpdate();
        }

        // 音声の更新
        private void SoundUpdate()
        {
            if ( !supportPad )
            {
                return;
            }
            // An unchanged state plays nothing, so each sound plays once per transition.
            if ( stateRecord==supportPad.state )
            {
                return;
            }
            if ( supportPad.state == SupportPadState.ACTIVATING )
            {
                // The sample plays on the pad's own attach material object, not the one this
                // component cached.
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(activatingSampleName, supportPad.attachMat.gameObject);
            }
            else if ( supportPad.state == SupportPadState.DEACTIVATING )
            {
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(deactivatingSampleName, supportPad.attachMat.gameObject);
            }
        }

        // キャプチャ
        private void RecordUpdate()
        {
            if ( !supportPad )
            {
                return;
            }
            // Recording needs both the pad and the cached attach material.
            if ( !attachMat )
            {
                return;
            }
            if ( attachMat.limbCount != limbCountRecord )
            {
                limbCountRecord = attachMat.limbCount;
            }
            // This is recorded after SoundUpdate, so the next frame compares against this frame's
            // state.
            stateRecord = supportPad.state;
        }
        #endregion

    }
}
