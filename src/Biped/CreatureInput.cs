/*
 * Keeps a short per-limb history of controller input and derives button states from it. Each
 * CreatureLimbInput wraps a HistoryProperty constructed with 4. Writes go to info, and the
 * just-press and just-release properties compare the current entry with Prev. Sticks and buttons
 * count as active only strictly above 0.02.
 */
using UnityEngine;

namespace Biped
{
    //可以认为是一个输入历史记录
    public class CreatureLimbInput
    {
        HistoryProperty<CreatureLimbInputInfo> _info;

        public CreatureLimbInput()
        {
            _info = new HistoryProperty<CreatureLimbInputInfo>(4);
        }

        public CreatureLimbInputInfo info
        {
            get { return _info.Value; }
            set { _info.Value = value; }
        }

        /// <summary>
        /// Reads older entries through IndexV; how an index maps to an age is set by
        /// HistoryProperty.
        /// </summary>
        public CreatureLimbInputInfo this[int index]
        {
            get { return _info.IndexV(index); }
        }

        //下面是一些玩家输入的快捷属性
        public bool ButtonOneJustPress
        {
            // True only on the update where the value first rises above the threshold: 0.01
            // followed by 0.5 gives true, while 0.5 followed by 0.6 gives false.
            get
            {
                if (_info.Value.ButtonOnIsActive && !_info.Prev.ButtonOnIsActive)
                {
                    return true;
                }

                return false;
            }
        }

        public bool ButtonOnePress
        {
            get { return _info.Value.ButtonOnIsActive; }
        }

        public bool ButtonOneJustRelease
        {
            get
            {
                if (!_info.Value.ButtonOnIsActive && _info.Prev.ButtonOnIsActive)
                {
                    return true;
                }

                return false;
            }
        }

        public bool ButtonOneRelease
        {
            get { return !_info.Value.ButtonOnIsActive; }
        }
        
        public bool ButtonTwoJustPress
        {
            get
            {
                if (_info.Value.ButtonTwoIsActive && !_info.Prev.ButtonTwoIsActive)
                {
                    return true;
                }

                return false;
            }
        }

        public bool ButtonTwoPress
        {
            get { return _info.Value.ButtonTwoIsActive; }
        }

        public bool ButtonTwoJustRelease
        {
            get
            {
                if (!_info.Value.ButtonTwoIsActive && _info.Prev.ButtonTwoIsActive)
                {
                    return true;
                }

                return false;
            }
        }

        public bool ButtonTwoRelease
        {
            get { return !_info.Value.ButtonTwoIsActive; }
        }
    }

    public struct CreatureLimbInputInfo
    {
        /// <summary>
        /// The stick is stored quantized, so stick returns the dequantized value rather than the
        /// exact vector passed in.
        /// </summary>
        public NetVector2 _stick;
        public float buttonOne;
        public float buttonTwo;
        
        public const float STICK_ACTIVATE_MAGNITUDE = 0.02f;
        public const float BUTTON_ACTIVATE_MAGNITUDE = 0.02f;

        public Vector2 stickDir
        {
            get { return stick.normalized; }
        }

        public float stickMag
        {
            get { return stick.magnitude; }
        }

        public Vector2 stick
        {
            get { return _stick.DeQuantize(); }
        }
        
        public CreatureLimbInputInfo(Vector2 iSV, float bO, float bT)
        {
            _stick = new NetVector2(iSV);
            buttonOne = bO;
            buttonTwo = bT;
        }

        public bool StickIsActive
        {
            // The test is strict, so a magnitude of exactly 0.02 counts as inactive.
            get { return stickMag > STICK_ACTIVATE_MAGNITUDE; }
        }

        public bool ButtonOnIsActive
        {
            get { return buttonOne > BUTTON_ACTIVATE_MAGNITUDE; }
        }
        
        public bool ButtonTwoIsActive
        {
            get { return buttonTwo > BUTTON_ACTIVATE_MAGNITUDE; }
        }
    }
}
