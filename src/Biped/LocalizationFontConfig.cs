/*
 * Holds a list, editable in the Inspector, of per-language font entries. Each entry pairs a
 * language string with resource paths for a legacy font, a TMP font and an animated TMP font.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [Serializable]
    public class LocalizationFontMap
    {
        public string lang;//语言

        public string fontPath;//字体资源

        public string tmpfontPath;//TMP资源

        public string tmpAnimfontPath;//TMP动画资源
    }

    public class LocalizationFontConfig : MonoBehaviour
    {
        //美术因为版面需求，个别存在需要整体替换字体，加入该配置
        public List<LocalizationFontMap> config = new List<LocalizationFontMap>();
    }
}
