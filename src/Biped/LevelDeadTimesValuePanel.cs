/*
 * Shows one child object per DeadTimesValueType value. The object whose index equals the enum's
 * integer value is activated and all the others are deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class LevelDeadTimesValuePanel : MonoBehaviour
    {
        //当前状态
        private DeadTimesValueType deadTimeValue;
        //object List
        public GameObject[] arrDeadTimeValue;
        // Use this for initialization
        void Start()
        {
            // Runs once at start so the default enum value is shown even if SetDeadTimesValue is
            // never called.
            RefreshLevelListView();
        }

        // Update is called once per frame
        void Update()
        {

        }
        /// <summary>
        /// 设置状态
        /// </summary>
        public void SetDeadTimesValue(DeadTimesValueType value)
        {
            // An unchanged value returns early and leaves the objects untouched.
            if(deadTimeValue != value)
            {
                deadTimeValue = value;
                RefreshLevelListView();
            }
        }
        /// <summary>
        /// 刷新当前状态列表
        /// </summary>
        private void RefreshLevelListView()
        {
            // A value past the end of the array, or an empty array, leaves every object as it was.
            // Example: value 2 with three objects activates only the third.
            if (((int)deadTimeValue < arrDeadTimeValue.Length) && (arrDeadTimeValue.Length != 0))
            {
                for (int i = 0; i < arrDeadTimeValue.Length; ++i)
                {
                    arrDeadTimeValue[i].gameObject.SetActive(false);
                }
                arrDeadTimeValue[(int)deadTimeValue].gameObject.SetActive(true);
            }
        }
    }
}
