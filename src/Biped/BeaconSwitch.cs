/*
 * Invokes activateEvent once, passing the beacon's pad count, on the first tick that the Beacon's
 * state changes to ACTIVATE. Init caches the Beacon on the same object. Each Tick runs the
 * activation check before recording the state, so the check compares against the state seen on the
 * previous tick.
 */
using UnityEngine;

namespace Biped
{
    // 灯台パッド同期スイッチ
    [SwitchSynchronizeClassAttribute]
    public class BeaconSwitch : Switch
    {
        #region Public

        // アクティベートイベント
        [Header("Event")]
        public SwitchEvent activateEvent = new SwitchEvent();

        // コンポーネントのリファレンス
        [System.NonSerialized]
        public Beacon beacon;

        // 記録値
        [System.NonSerialized]
        public bool activateEventTriggerTag;
        [System.NonSerialized]
        public BeaconState stateRecord;

        #endregion

        #region システム
        //　コンポーネントタイプ
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_BeaconSwitch; }
        }
        #endregion

        #region ランタイム

        // 初期化
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            beacon = GetComponent<Beacon>();
        }

        // 更新（システムから制御される）
        public override void Tick(int tickID)
        {
            ActivateFixedUpdate();

            RecordFixedUpdate();
        }

        // アクティベートイベントのトリガー（１回だけ）
        private void ActivateFixedUpdate()
        {
			// After the event fires, this flag blocks every later tick; nothing shown here clears
			// it.
			if(activateEventTriggerTag)
			{
				return;
			}

			// Firing needs both a change since the last recorded state and the new state being
			// ACTIVATE, so staying in ACTIVATE does not re-fire.
			if(stateRecord!=beacon.state && beacon.state==BeaconState.ACTIVATE)
			{
				activateEventTriggerTag = true;

                activateEvent.Invoke(beacon.padList.Count);
			}
        }

        // キャプチャ
        private void RecordFixedUpdate()
        {
            if ( stateRecord != beacon.state )
            {
                // This record becomes the previous state for the next tick's activation check.
                stateRecord = beacon.state;
            }
        }
        #endregion

    }
}
