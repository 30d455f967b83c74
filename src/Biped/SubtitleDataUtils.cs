/*
 * Turns the subtitle table rows for one clip into SubtitleData entries with text and numeric start
 * and end times. GetSubtitleDataByClip gets the matching rows, in table order, from
 * GetSubtitleRawDataByClip and converts each time string with ParseSecond.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Biped
{
    public class SubtitleDataUtils : MonoBehaviour
    {
        public static List<SubtitleDataTableItem> GetSubtitleRawDataByClip(int clip)
        {
        	List<SubtitleDataTableItem> strTable = new List<SubtitleDataTableItem>();

            SubtitleDataTableReader tr = ExcelDataManager.GetInstance().GetSubtitleDataTableReader();
            int len = tr.GetSheetDataLength();
            // Scans every row; matches keep table order and are not deduplicated.
            for (int i = 0; i < len; i++)
            {
                SubtitleDataTableItem item = tr.GetSheetRecord(i);
                if (item.nClipId == clip)
                {
                	strTable.Add(item);
                }
            }
            return strTable;
        }

        public static float ParseSecond(string secString) {

            char[] delimiterChars = { ':' };
            string[] time = secString.Split(delimiterChars);

            if (time.Length == 0) {
                return 0f;
            }
            
            // A missing third field counts as 0, and an empty first field also counts as 0.
            string seconds =  time.Length >= 3 ? time[2] : "0";
            string minutes = time[1];
            string hour = time[0];

            int s = int.Parse(seconds.Substring(0));
            int m = int.Parse(minutes.Substring(0));
            int h = int.Parse((hour == "") ? "0" : hour.Substring(0));

            // Combines the fields as first × 60 + second + third / 100: "01:30:50" gives 60 + 30 +
            // 0.5 = 90.5, "2:15" gives 135 and ":05:20" gives 5.2.
            return h * 60f + m + s * 1f / 100;
        }

        public static List<SubtitleData> GetSubtitleDataByClip(int clip) {
            
            List<SubtitleDataTableItem> data = GetSubtitleRawDataByClip(clip);

            List<SubtitleData> result = new List<SubtitleData>();
            for (int i = 0; i < data.Count; i++) {
                SubtitleData d = new SubtitleData();
                d.txt = data[i].strTxt;
                d.startSec = ParseSecond(data[i].strStartTime);
                d.endSec = ParseSecond(data[i].strEndTime);

                result.Add(d);
            }
            return result;
        }
    }
}
