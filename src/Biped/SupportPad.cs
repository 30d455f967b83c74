/*
 * Runs a four-state machine for a pad that creatures hold. It moves from DEACTIVATE to ACTIVATING
 * when limbs attach, then to ACTIVATE after holding long enough. Release leads to DEACTIVATING,
 * which returns to DEACTIVATE after its own frame count. Each Tick first updates the state, then
 * reacts where it differs from stateHistoryProperty.Prev by changing the attach material type and
 * moving the platform, and finally counts frames per state. Init caches child components and, if
 * the ForceZone has no colliders, raycasts down for a ground collider to add.
 */
using System;
using UnityEngine;

namespace Biped
{
    // サポートパッドはキャラに粘着して強化するのパッド
    public class SupportPad : EntityLogicComponent
    {
        #region Public

        // コンポーネントリファレンス
        [NonSerialized] public CreatureAttachMaterial attachMat;
        [NonSerialized] public ForceZone attachZone;
        [NonSerialized] public MoveablePlatform move;

        // 状態遷移に必要なフレーム数
        public int activatingFrame = 6;
        /// <summary>
        /// Both counts are compared with a strict greater-than. With activatingFrame 6, ACTIVATE is
        /// reached on the seventh tick after entering ACTIVATING, because the counter reads 1 after
        /// the entry tick.
        /// </summary>
        public int deactivatingFrame = 24;

        // 履歴状態
        public HistoryProperty<SupportPadState> stateHistoryProperty = new HistoryProperty<SupportPadState>(3, SupportPadState.DEACTIVATE);

        // 時間記録
        [NonSerialized] public int[] stateActiveFrames = new int[4];
        /// <summary>
        /// Both arrays are indexed by (int)SupportPadState, with one slot for each of the four
        /// states.
        /// </summary>
        [NonSerialized] public int[] stateInactiveFrames = new int[4];
        #endregion

        #region テーブルシステム
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_SupportPad; }
        }
        #endregion

        #region ランタイム

        // 履歴状態のラッパー
        public SupportPadState state
        {
            get { return stateHistoryProperty.Value; }
            set { stateHistoryProperty.Value = value; }
        }
        // 初期化
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            attachMat = GetComponentInChildren<CreatureAttachMaterial>();
            attachZone = GetComponentInChildren<ForceZone>();
            move = GetComponentInChildren<MoveablePlatform>();

            // ForceZoneにコライダーがなければレイを使って地面をとる (調整済プレハブは優先する)
            if ( attachZone.colliderList.Count == 0 ) {
                // The ray starts 0.5 above the pad along its up axis and travels 1 downward, so it
                // reaches 0.5 below the pad. It hits only the StaticScene layer and ignores
                // triggers.
                float k_UpLength = 0.5f;
                float k_DownLength = 1f;
                Physics.Raycast(transform.position + transform.up * k_UpLength, -transform.up, out RaycastHit hitInfo, k_DownLength, LayerMask.GetMask("StaticScene"), QueryTriggerInteraction.Ignore);
                // When nothing is hit, hitInfo.collider is null and the list stays empty.
                if ( hitInfo.collider ) {
                    attachZone.colliderList.Add(hitInfo.collider);
                }
            }
        }

        // システムから制御される
        public override void Tick(int tickID)
        {

            // The state must update before the material, movement and frame counters react, so
            // each reacts to this tick's state.
            StateFixedUpdate();

            MaterialFixedUpdate();

            MoveFixedUpdate();

            TimeFixedUpdate();

        }

        // パッドの状態を更新することだけ　
        private void StateFixedUpdate()
        {
            if ( state == SupportPadState.DEACTIVATE )
            {
                if ( attachMat.limbCount > 0 )
                {
                    state = SupportPadState.ACTIVATING;
                }
                return;
            }
            else if ( state == SupportPadState.ACTIVATING )
            {
                // Releasing during ACTIVATING goes straight to DEACTIVATING without ever reaching
                // ACTIVATE.
                if ( attachMat.limbCount == 0 )
                {
                    // 手放した
                    state = SupportPadState.DEACTIVATING;
                }
                else if ( stateActiveFrames[(int)SupportPadState.ACTIVATING] > activatingFrame )
                {
                    state = SupportPadState.ACTIVATE;
                }
                return;
            }
            else if ( state == SupportPadState.ACTIVATE )
            {
                if ( attachMat.limbCount == 0 )
                {
                    // 手放した
                    state = SupportPadState.DEACTIVATING;
                }
                return;
            }
            else if ( state == SupportPadState.DEACTIVATING )
            {
                // DEACTIVATING ignores limbCount, so grabbing again does not cancel it; the pad
                // first returns to DEACTIVATE after deactivatingFrame + 1 ticks.
                if ( stateActiveFrames[(int)SupportPadState.DEACTIVATING] > deactivatingFrame )
                {
                    state = SupportPadState.DEACTIVATE;
                }
                return;
            }
        }

        // サポート・デサポートの積載マテリアル（積載対象になればサポートに、離脱対象になればデサポート）
        private void MaterialFixedUpdate()
        {
            if ( state == SupportPadState.DEACTIVATE )
            {
                // DEACTIVATEに戻った時
                if ( stateHistoryProperty.Prev != SupportPadState.DEACTIVATE )
                {
                    // The material becomes SUPPORT again on returning to DEACTIVATE. It became
                    // NONE on entering DEACTIVATING, so the pad supports nothing while winding
                    // down.
                    attachMat.type = CreatureAttachMaterialType.SUPPORT;
                }
            }
            else if ( state == SupportPadState.ACTIVATING )
            {

            }
            else if ( state == SupportPadState.ACTIVATE )
            {

            }
            else if ( state == SupportPadState.DEACTIVATING)
            {
                if ( stateHistoryProperty.Prev != SupportPadState.DEACTIVATING )
                {
                    attachMat.type = CreatureAttachMaterialType.NONE;
                }
            }
        }

        // サポートパッドの移動
        private void MoveFixedUpdate()
        {
            if ( !move )
            {
                return;
            }

            if ( state == SupportPadState.DEACTIVATE )
            {

            }
            else if ( state == SupportPadState.ACTIVATING )
            {
                if ( stateHistoryProperty.Prev != SupportPadState.ACTIVATING )
                {
                    // The platform runs Do once on entering ACTIVATING and UnDo once on entering
                    // DEACTIVATING; a pad without a MoveablePlatform skips both.
                    move.Do();
                }
            }
            else if ( state == SupportPadState.ACTIVATE )
            {

            }
            else if ( state == SupportPadState.DEACTIVATING)
            {
                if ( stateHistoryProperty.Prev != SupportPadState.DEACTIVATING )
                {
                    move.UnDo();
                }
            }
        }

        // 状態の記録値を更新
        private void TimeFixedUpdate()
        {
            for ( int i = 0; i < stateInactiveFrames.Length; ++i )
            {
                // The current state's inactive count resets to 0, and every other state's count
                // grows by 1.
                stateInactiveFrames[i] = (state == (SupportPadState)i) ? 0 : stateInactiveFrames[i] + 1;
            }
            for ( int i = 0; i < stateActiveFrames.Length; ++i )
            {
                // After three ticks in ACTIVATE, that state's active count is 3 and every other
                // active count is 0.
                stateActiveFrames[i] = (state == (SupportPadState)i) ? stateActiveFrames[i] + 1 : 0;
            }
        }
        #endregion

    }
}
