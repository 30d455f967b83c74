/*
 * Reflects a MatchValueType by activating the matching entry of arrMatchObj, selected by the
 * enum's integer value, and hiding the others.
 */
using System.Collections.Generic;
using UnityEngine;

//选定关卡时下方的提示信息
namespace Biped
{
    public class LevelMatchValuePanel : MonoBehaviour
    {
        //当前状态
        private MatchValueType matchValue;
        //object List
        public GameObject[] arrMatchObj;
        // Use this for initialization
        void Start()
        {
            // Shows the default value at start so the panel is never left in its editor state.
            RefreshLevelListView();
        }

        /// <summary>
        /// 设置状态
        /// </summary>
        public void SetLevelMatchValue(MatchValueType value)
        {
            // Repeating the current value does nothing.
            if(value != matchValue)
            {
                matchValue = value;
                RefreshLevelListView();
            }
        }
        /// <summary>
        /// 刷新列表
        /// </summary>
        private void RefreshLevelListView()
        {
            // If the value indexes past the array, or the array is empty, nothing is toggled.
            // Example: value 0 shows only the first object.
            if (((int)(matchValue) < arrMatchObj.Length) && (arrMatchObj.Length != 0))
            {
                for (int i = 0; i < arrMatchObj.Length; ++i)
                {
                    arrMatchObj[i].gameObject.SetActive(false);
                }
                arrMatchObj[(int)matchValue].gameObject.SetActive(true);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
