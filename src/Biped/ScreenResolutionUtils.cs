/*
 * Keeps a list of preset resolutions the current display can show and applies one by index. Init
 * filters five fixed presets, largest first, against Screen.resolutions. Every other method
 * indexes the filtered supportRsolutionDatas, so an index can mean a different size on a different
 * machine.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class ScreenResolutionUtils : SimpleSingleton<ScreenResolutionUtils>
    {
        List<KeyValuePair<string, KeyValuePair<int, int>>> resolutionDatas = new List<KeyValuePair<string, KeyValuePair<int, int>>>();
        public List<KeyValuePair<string, KeyValuePair<int, int>>> supportRsolutionDatas = new List<KeyValuePair<string, KeyValuePair<int, int>>>();

        public override void Init()
        {
            base.Init();
            resolutionDatas.Add(new KeyValuePair<string, KeyValuePair<int, int>>("4K", new KeyValuePair<int, int>(3840, 2160)));
            resolutionDatas.Add(new KeyValuePair<string, KeyValuePair<int, int>>("2k", new KeyValuePair<int, int>(2560, 1440)));
            resolutionDatas.Add(new KeyValuePair<string, KeyValuePair<int, int>>("1080P", new KeyValuePair<int, int>(1920, 1080)));
            resolutionDatas.Add(new KeyValuePair<string, KeyValuePair<int, int>>("900P", new KeyValuePair<int, int>(1600, 900)));
            resolutionDatas.Add(new KeyValuePair<string, KeyValuePair<int, int>>("720P", new KeyValuePair<int, int>(1280, 720)));
            // Example: a display whose largest mode is 2560x1440 drops only the 4K entry, so index
            // 0 becomes 2560x1440.
            for (var i = 0; i < resolutionDatas.Count; ++i)
            {
                if (IsSupportResolution(resolutionDatas[i].Value.Key, resolutionDatas[i].Value.Value))
                {
                    supportRsolutionDatas.Add(resolutionDatas[i]);
                }
            }
            // If no display mode is large enough for any preset, all five are offered, and both
            // fields then refer to the same list.
            if(supportRsolutionDatas.Count == 0)
            {
                supportRsolutionDatas = resolutionDatas;
            }
        }

        public Vector2 GetResolution(int index)
        {
            var resolution = Vector2.zero;
            // An out-of-range index returns the zero vector, which ApplyResolution treats as an
            // error.
            if (index >= 0 && index < supportRsolutionDatas.Count)
            {
                resolution.x = supportRsolutionDatas[index].Value.Key;
                resolution.y = supportRsolutionDatas[index].Value.Value;
            }
            return resolution;
        }

        public int GetClosetResolution()
        {
            Vector2 res = new Vector2(Screen.width, Screen.height);
            float minErr = float.MaxValue;
            int findIndex = 0;
            for (int i = 0; i < supportRsolutionDatas.Count; ++i)
            {
                var screenRes = new Vector2(supportRsolutionDatas[i].Value.Key, supportRsolutionDatas[i].Value.Value);
                var diff = screenRes - res;
                var err = diff.magnitude;
                // Distance is measured in pixels across both axes, and the strict comparison keeps
                // the earlier, larger preset on a tie. A 1920x1080 screen gives distance 0 for the
                // 1080P entry, and an empty list returns 0.
                if (err < minErr)
                {
                    minErr = err;
                    findIndex = i;
                }
            }
            return findIndex;
        }

        public bool IsSupportResolution(int width, int height)
        {
            for (var i = 0; i < Screen.resolutions.Length; ++i)
            {
                // A preset counts as supported when any single mode is at least as wide and at
                // least as tall.
                if (Screen.resolutions[i].width >= width && Screen.resolutions[i].height >= height)
                {
                    return true;
                }
            }
            return false;
        }

        public void ApplyResolution(int index, bool fullscreen)
        {
            var res = GetResolution(index);
            if (res.magnitude > 0)
            {
                Screen.SetResolution((int)res.x, (int)res.y, fullscreen);
            }
            else
            {
                Debug.LogError("Resolution Error: " + index);
            }
        }
    }
}
