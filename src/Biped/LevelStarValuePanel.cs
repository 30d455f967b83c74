/*
 * Activates the child object whose index equals the current StarValueType value and deactivates
 * all others.
 */
using UnityEngine;

namespace Biped
{
    public class LevelStarValuePanel : MonoBehaviour
    {
        //当前状态
        private StarValueType starValue;
        //子物体
        public GameObject[] arrGameObject;
        // Use this for initialization
        void Start()
        {
            // Makes the panel match the default value at start.
            RefreshLevelListView();
        }

        // Update is called once per frame
        void Update()
        {

        }
        /// <summary>
        /// 设置状态
        /// </summary>
        public void SetLevelStarValue(StarValueType value)
        {
            // The refresh is skipped when the value is unchanged.
            if (value != starValue)
            {
                starValue = value;
                RefreshLevelListView();
            }
        }
        /// <summary>
        /// 刷新列表
        /// </summary>
        private void RefreshLevelListView()
        {
            // Skipped for an empty array or an out-of-range value. Example: value 3 with five
            // objects shows only the fourth.
            if (((int)starValue < arrGameObject.Length) && (arrGameObject.Length != 0))
            {
                for (int i = 0; i < arrGameObject.Length; ++i)
                {
                    arrGameObject[i].gameObject.SetActive(false);
                }
                arrGameObject[(int)starValue].gameObject.SetActive(true);
            }
        }
    }
}
