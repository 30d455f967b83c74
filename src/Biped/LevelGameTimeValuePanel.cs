/*
 * Activates the one object in arrGameTimeObj whose index matches the current GameTimeValueType and
 * deactivates the rest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class LevelGameTimeValuePanel : MonoBehaviour
    {
        //当前状态
        private GameTimeValueType gameTimeValue;
        //object List
        public GameObject[] arrGameTimeObj;
        // Use this for initialization
        void Start()
        {
            // Applies the default value once at start, before any call to SetGameTimeValue.
            RefreshLevelListView();
        }

        // Update is called once per frame
        void Update()
        {

        }
        /// <summary>
        /// 设置状态
        /// </summary>
        public void SetGameTimeValue(GameTimeValueType value)
        {
            // The refresh runs only when the value actually changes.
            if(gameTimeValue != value)
            {
                gameTimeValue = value;
                RefreshLevelListView();
            }
        }
        /// <summary>
        /// 刷新状态列表
        /// </summary>
        private void RefreshLevelListView()
        {
            // Out-of-range values and empty arrays are ignored. Example: value 1 with four objects
            // turns off all four, then turns the second back on.
            if (((int)gameTimeValue < arrGameTimeObj.Length) && (arrGameTimeObj.Length != 0))
            {
                for (int i = 0; i < arrGameTimeObj.Length; ++i)
                {
                    arrGameTimeObj[i].gameObject.SetActive(false);
                }
                arrGameTimeObj[(int)gameTimeValue].gameObject.SetActive(true);
            }
        }
    }
}
