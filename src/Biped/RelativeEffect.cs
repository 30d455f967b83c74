/*
 * Turns how fast a transform moves or rotates into a speed level, which starts and stops effect
 * triggers and drives a sound. Each Update records the frame's speed into a history, averages the
 * last CalcFrame samples, and picks the highest level whose threshold the average exceeds; 0 means
 * none. The effect and sound handlers act only when the level differs from the previous one. The
 * move and rotate classes differ only in how they measure speed each frame.
 */
using UnityEngine;

namespace Biped
{
    public class RelativeMoveEffect : AOIBehaviour
    {
        public void Awake()
        {
            _relativePos = new HistoryProperty<Vector3>(20, gameObject.transform.position - MoveTransform.position);
            _relativeSpeed = new HistoryProperty<float>(20, 0);
            position = MoveTransform.position;
            
            // With no configured levels, SpeedGrade evenly spaced levels are generated. MaxSpeed
            // 10 and SpeedGrade 4 give thresholds 2.5, 5, 7.5 and 10, with RTPC values 25, 50, 75
            // and 100. Update reads LevelCfg.Length, so the levels must be either configured or
            // generated here.
            if (MaxSpeed > 0 && SpeedGrade > 0)
            {
                if (LevelCfg == null || (LevelCfg != null && LevelCfg.Length == 0))
                {
                    LevelCfg = new MoveLevel[SpeedGrade];
                    
                    float speedGap = MaxSpeed / (SpeedGrade * 1.0f);
                    float paramGap = 100.0f / (SpeedGrade * 1.0f);
                    for (int i = 1; i <= SpeedGrade; i++)
                    {
                        LevelCfg[i - 1] = new MoveLevel();
                        LevelCfg[i - 1].Speed = i * 1.0f * speedGap;
                        LevelCfg[i - 1].SoundRtpc = i * 1.0f * paramGap;
                    }
                }
            }
        }
        
        /// <summary>
        /// When the area-of-interest flag turns false, both histories are reset to their current
        /// values.
        /// </summary>
        public override void DoAOIUpdate(bool flag)
        {
            if (!flag)
            {
                _relativePos.Reset(_relativePos.Value);
                _relativeSpeed.Reset(_relativeSpeed.Value);
            }
        }

        public void Update()
        {
            // position holds MoveTransform's position from the previous Update, so this is the
            // frame's displacement. Its length divided by deltaTime is the speed in units per
            // second.
            _relativePos.Value = position - MoveTransform.position;
            _relativeSpeed.Value = _relativePos.Value.magnitude / Time.deltaTime;
            position = MoveTransform.position;

            _calcLevel();
            _prevLevel = _levelHistory.Prev;
            _curLevel = _levelHistory.Current;
            _effectUpdate();
            _soundUpdate();
        }

        private void _effectUpdate()
        {
            if (_curLevel != _prevLevel)
            {
                // Levels are 1-based indexes into LevelCfg. Only the triggers of the level being
                // left and the level being entered are touched.
                if (_prevLevel > 0 && LevelCfg[_prevLevel - 1].Trigger)
                {
                    LevelCfg[_prevLevel - 1].Trigger.StopEffect();
                }
                if (_curLevel > 0 && LevelCfg[_curLevel - 1].Trigger)
                {
                    LevelCfg[_curLevel - 1].Trigger.PlayEffect();
                }
            }
        }

        private void _soundUpdate()
        {
            // SoundEv plays once on entering any non-zero level, and soundTag stops it repeating
            // until the level drops to 0, where SoundStopEv plays and the RTPC resets. The RTPC
            // moves only on level changes, a quarter of the way each time: from 0 toward 50 it
            // becomes 12.5.
            if (_curLevel != _prevLevel)
            {
                if (_curLevel > 0)
                {
                    if (!soundTag)
                    {
                        if (!string.IsNullOrEmpty(SoundEv))
                        {
                            MonoSingleton<SoundManager>.Instance.PlaySoundEffect(SoundEv, MoveTransform.gameObject);
                        }
                        soundTag = true;
                    }
                    if (!string.IsNullOrEmpty(SoundRptc))
                    {
                        rtpcValue = Mathf.Lerp(rtpcValue , LevelCfg[_curLevel - 1].SoundRtpc, 0.25f);
                        MonoSingleton<SoundManager>.Instance.SetSoundRTPC(SoundRptc, rtpcValue);
                    }
                }
                else
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(SoundStopEv, MoveTransform.gameObject);
                    MonoSingleton<SoundManager>.Instance.SetSoundRTPC(SoundRptc, 0);
                    rtpcValue = 0;
                    soundTag = false;
                }
            }
        }

        /// <summary>
        /// Thresholds are strict and checked from the top, so the average must exceed a level's
        /// Speed. With thresholds 2.5, 5, 7.5 and 10, an average of 6 gives level 2, and exactly
        /// 2.5 gives 0. With CalcFrame 0 the average is 0/0, NaN, which fails every comparison and
        /// gives level 0.
        /// </summary>
        private void _calcLevel()
        {
            float speed = 0.0f;
            for (int i = 0; i < CalcFrame; i++)
            {
                speed += _relativeSpeed.PrevValue(i);
            }

            float val = speed / CalcFrame;
            for (int i = LevelCfg.Length - 1; i >= 0; i--)
            {
                if (val > LevelCfg[i].Speed)
                {
                    _levelHistory.Value = i + 1;
                    return;
                }
            }

            _levelHistory.Value = 0;
        }
        
        public float MaxSpeed = 10f;
        public Transform MoveTransform;
        public int SpeedGrade;
        public MoveLevel[] LevelCfg;
        public int CalcFrame = 8;

        public string SoundEv;
        public string SoundRptc;
        public string SoundStopEv;

        private Vector3 position;
        
        private HistoryProperty<Vector3> _relativePos = new HistoryProperty<Vector3>(20, Vector3.zero);
        private HistoryProperty<float> _relativeSpeed = new HistoryProperty<float>(20, 0);
        /// <summary>
        /// Its Prev and Current values feed _prevLevel and _curLevel, which the effect and sound
        /// handlers compare to detect a level change.
        /// </summary>
        private HistoryProperty<int> _levelHistory = new HistoryProperty<int>(3, 0);
        private int _prevLevel;
        private int _curLevel;

        private float rtpcValue = 0;

        /// <summary>
        /// True from the first non-zero level until the level returns to 0.
        /// </summary>
        private bool soundTag = false;
    }

    public class RelativeRotateEffect : AOIBehaviour
    {
        public void Awake()
        {
            _historyRot = new HistoryProperty<Quaternion>(20, RotateTransform.rotation);
            _angleChg = new HistoryProperty<float>(20, 0);
            if (MaxSpeed > 0 && SpeedGrade > 0)
            {
                if (LevelCfg == null || (LevelCfg != null && LevelCfg.Length == 0))
                {
                    LevelCfg = new RotateLevel[SpeedGrade];

                    float speedGap = MaxSpeed / (SpeedGrade * 1.0f);
                    float paramGap = 100.0f / (SpeedGrade * 1.0f);
                    for (int i = 1; i <= SpeedGrade; i++)
                    {
                        LevelCfg[i - 1] = new RotateLevel();
                        LevelCfg[i - 1].Speed = i * 1.0f * speedGap;
                        LevelCfg[i - 1].SoundRtpc = i * 1.0f * paramGap;
                    }
                }
            }
        }

        /// <summary>
        /// Calls the base handler first. When the flag is false, it resets the rotation history to
        /// the current rotation and the speed history to 0.
        /// </summary>
        public override void DoAOIUpdate(bool flag) 
        {
            base.DoAOIUpdate(flag);
            if (!flag)
            {
                _historyRot.Reset(RotateTransform.rotation);
                _angleChg.Reset(0);
            }
        }

        public void Update()
        {
            _historyRot.Value = RotateTransform.rotation;
            // Quaternion.Angle returns degrees, so this speed is in degrees per second, and
            // MaxSpeed and the level thresholds are compared in that unit.
            _angleChg.Value = Quaternion.Angle(_historyRot.Value, _historyRot.Prev) / Time.deltaTime;
            
            _calcLevel();
            _prevLevel = _levelHistory.Prev;
            _curLevel = _levelHistory.Current;
            
            _effectUpdate();
            _soundUpdate();
        }
        
        private void _effectUpdate()
        {
            if (_curLevel != _prevLevel)
            {
                if (_prevLevel > 0 && LevelCfg[_prevLevel - 1].Trigger)
                {
                    LevelCfg[_prevLevel - 1].Trigger.StopEffect();
                }
                if (_curLevel > 0 && LevelCfg[_curLevel - 1].Trigger)
                {
                    LevelCfg[_curLevel - 1].Trigger.PlayEffect();
                }
            }
        }

        private void _soundUpdate()
        {
            if (_curLevel != _prevLevel)
            {
                if (_curLevel > 0)
                {
                    if (!soundTag)
                    {
                        if (!string.IsNullOrEmpty(SoundEv))
                        {
                            MonoSingleton<SoundManager>.Instance.PlaySoundEffect(SoundEv, RotateTransform.gameObject);
                        }
                        soundTag = true;
                    }
                    if (!string.IsNullOrEmpty(SoundRptc))
                    {
                        // Like the move variant, the RTPC eases a quarter of the way toward the
                        // new level's value, only on the frame the level changes.
                        rtpcValue = Mathf.Lerp(rtpcValue, LevelCfg[_curLevel - 1].SoundRtpc, 0.25f);
                        MonoSingleton<SoundManager>.Instance.SetSoundRTPC(SoundRptc, rtpcValue);
                    }
                }
                else
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(SoundStopEv, RotateTransform.gameObject);
                    MonoSingleton<SoundManager>.Instance.SetSoundRTPC(SoundRptc, 0);
                    rtpcValue = 0;
                    soundTag = false;
                }
            }
        }

        private void _calcLevel()
        {
            float speed = 0.0f;
            for (int i = 0; i < CalcFrame; i++)
            {
                speed += _angleChg.PrevValue(i);
            }

            float val = speed / CalcFrame;
            for (int i = LevelCfg.Length - 1; i >= 0; i--)
            {
                if (val > LevelCfg[i].Speed)
                {
                    _levelHistory.Value = i + 1;
                    return;
                }
            }

            _levelHistory.Value = 0;
        }
        
        public float MaxSpeed = 10f;
        public Transform RotateTransform;
        public int SpeedGrade;
        public RotateLevel[] LevelCfg;
        public int CalcFrame = 8;

        public string SoundEv;
        public string SoundRptc;
        public string SoundStopEv;

        private HistoryProperty<float> _angleChg;
        private HistoryProperty<Quaternion> _historyRot;
        private HistoryProperty<int> _levelHistory = new HistoryProperty<int>(3, 0);
        private int _prevLevel;
        private int _curLevel;

        private float rtpcValue = 0;

        private bool soundTag = false;
    }
}
