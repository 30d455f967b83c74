/*
 * Loads key=value text tables from StreamingAssets and answers string, voice, font and credit
 * lookups for the current language. Init picks the language from the first saved user preference
 * or from the system language. It loads the English table as a fallback, then loads the chosen
 * language through SetLanguage. GetLocalizedString reads the current table and uses the English
 * one for blank entries. Fonts come from the FontManager resource, matched by language code, and
 * every file read blocks until its text is available.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

namespace Biped;

public class LocalizationManager : SimpleSingleton<LocalizationManager>
{
  private FontManager fontConfig;
  /// <summary>
  /// Strings of the current language; dicDataDefault holds the English table used as fallback.
  /// </summary>
  private Dictionary<string, string> dicData = new Dictionary<string, string>();
  private Dictionary<string, string> dicDataDefault = new Dictionary<string, string>();
  private Dictionary<string, string> voiceData = new Dictionary<string, string>();
  private string language = "";
  private string dataPath = Application.streamingAssetsPath + "/LocalizationData/";
  private string voicePath = Application.streamingAssetsPath + "/VoiceData/";

  public override void Init()
  {
    base.Init();
    this.fontConfig = Resources.Load<FontManager>("Font/FontManager");
    // An empty UserPref list means no saved choice, so the system language is used; a blank saved
    // value becomes en below.
    this.language = ArchiveManager.data.UserPref.Count == 0 ? this.GetSystemLanguage() : ArchiveManager.data.UserPref[0].Language;
    if (this.language.Trim() == "")
      this.language = "en";
    // The English fallback is loaded before SetLanguage so the first lookup can already fall back;
    // fireEvt is false, so no change event is sent during start-up.
    this.LoadDefaultData();
    this.SetLanguage(this.language, false);
  }

  public string GetSystemLanguage()
  {
    // Unlisted system languages return en; Chinese with no variant counts as simplified.
    switch (Application.systemLanguage)
    {
      case SystemLanguage.Chinese:
      case SystemLanguage.ChineseSimplified:
        return "zh";
      case SystemLanguage.ChineseTraditional:
        return "zh_tw";
      case SystemLanguage.French:
        return "fr";
      case SystemLanguage.German:
        return "de";
      case SystemLanguage.Russian:
        return "ru";
      case SystemLanguage.Spanish:
        return "es";
      case SystemLanguage.Japanese:
        return "jp";
      case SystemLanguage.Korean:
        return "kr";
      case SystemLanguage.Portuguese:
        return "pt";
      case SystemLanguage.Italian:
        return "it";
      case SystemLanguage.English:
        return "en";
      default:
        return "en";
    }
  }

  public string GetLanguage() => this.language;

  public void SetLanguage(string prefix, bool fireEvt)
  {
    this.language = prefix;
    this.LoadData();
    if (!fireEvt)
      return;
    // Listeners receive the new language code as the event argument.
    SimpleSingleton<EventManager>.GetInstance().SendEvent(EEvent.ELanguageChange, this.language);
  }

  /// <summary>
  /// Linear search over the FontManager config; returns the first entry whose lang matches, or null
  /// when none does.
  /// </summary>
  private FontMap GetFontMapInformation(string lang)
  {
    for (int index = 0; index < this.fontConfig.config.Count; ++index)
    {
      if (this.fontConfig.config[index].lang == lang)
        return this.fontConfig.config[index];
    }
    return null;
  }

  public Font GetLocalizedFont() => this.GetFontMapInformation(this.language).font.sourceFontFile;

  /// <summary>
  /// Returns the current language when it appears in inculded, else en; for example inculded {en,
  /// zh} with language jp gives en.
  /// </summary>
  public string GetExcludedLanguage(string[] inculded)
  {
    string language = "en";
    for (int index = 0; index < inculded.Length; ++index)
    {
      if (inculded[index] == this.language)
      {
        language = inculded[index];
        break;
      }
    }
    return language;
  }

  public TMP_FontAsset GetExcludedLocalizedTMPFont(string[] inculded, bool anim)
  {
    return this.GetLocalizedTMPFont(anim, this.GetExcludedLanguage(inculded));
  }

  public void Prepare()
  {
    // Asks for the non-animation TMP font of each of these eleven codes and discards the results.
    string[] languages = new string[11]
    {
      "en",
      "zh",
      "zh_tw",
      "jp",
      "kr",
      "fr",
      "de",
      "ru",
      "es",
      "pt",
      "it"
    };
    for (int index = 0; index < languages.Length; ++index)
      this.GetLocalizedTMPFont(false, languages[index]);
  }

  public TMP_FontAsset GetLocalizedTMPFont(bool anim, string lang = "")
  {
    if (lang == "")
      lang = this.language;
    FontMap informationMap = this.GetFontMapInformation(lang);
    TMP_FontAsset localizedTmpFont;
    if (anim)
    {
      localizedTmpFont = informationMap.animation_font;
      // The keywords are set on the font asset's own material, so they stay on for every later
      // user of that asset.
      localizedTmpFont.material.EnableKeyword("POP_ON");
      localizedTmpFont.material.EnableKeyword("SHAKE_ON");
    }
    else
      localizedTmpFont = informationMap.font;
    return localizedTmpFont;
  }

  public string GetLocalizedString(string key)
  {
    if (key != null && this.dicData.ContainsKey(key))
    {
      string localizedString = this.dicData[key];
      // Lines were split on \n only, so entries from CRLF files end in \r; a value that is empty
      // before its first \r counts as untranslated and the English value is used instead.
      if (string.IsNullOrEmpty(localizedString.Split('\r')[0]))
        localizedString = this.dicDataDefault[key];
      return localizedString;
    }
    // A missing or null key logs an error and returns the key prefixed with [E].
    Debug.LogError("Can't find key=" + key + " in file localization_" + this.language);
    return "[E]" + key;
  }

  public string GetLocalizedVoice(string key)
  {
    if (key != null && this.voiceData.ContainsKey(key))
      return this.voiceData[key];
    Debug.LogError("Can't find key=" + key + " in file voice_" + this.language);
    return "[E]" + key;
  }

  private void AddString(string key, string value, Dictionary<string, string> data)
  {
    // Blank or whitespace-only keys are dropped; a kept key is stored untrimmed.
    if (!(key.Trim() != ""))
      return;
    // <br> in a value becomes a real line break.
    value = value.Replace("<br>", "\n");
    // On a duplicate key the first value is kept and an error is logged.
    if (!data.ContainsKey(key))
      data.Add(key, value);
    else
      Debug.LogError("Multiple key=" + key + " find in file localization_" + this.language);
  }

  private void ParseVoice(string strContent)
  {
    this.voiceData.Clear();
    foreach (string line in strContent.Split('\n'))
    {
      // Only the text between the first and second = is kept, so k=a=b stores a; a repeated key
      // makes Dictionary.Add throw.
      string[] parts = line.Split('=');
      if (parts.Length >= 2)
        this.voiceData.Add(parts[0], parts[1]);
    }
  }

  private void ParseData(string strContent, Dictionary<string, string> data)
  {
    data.Clear();
    foreach (string line in strContent.Split('\n'))
    {
      string[] parts = line.Split('=');
      int length = parts.Length;
      // Lines without = are skipped.
      if (length >= 2)
      {
        if (length == 2)
          this.AddString(parts[0], parts[1], data);
        else if (length > 2)
        {
          // Everything after the first = is joined back together, so A=b=c gives key A and value
          // b=c.
          List<string> stringList = new List<string>();
          for (int index = 1; index < length; ++index)
            stringList.Add(parts[index]);
          this.AddString(parts[0], string.Join("=", stringList.ToArray()), data);
        }
      }
    }
  }

  public string GetCredit(string lang)
  {
    string credit = "";
    string path = this.dataPath + "credit_" + lang + ".txt";
    // StreamingAssets can be a URL on some platforms; such paths are fetched with UnityWebRequest,
    // and the loop spins until the request completes, blocking the caller.
    if (path.Contains("://"))
    {
      UnityWebRequest www = UnityWebRequest.Get(path);
      UnityWebRequestAsyncOperation requestAsyncOperation = www.SendWebRequest();
      do
        ;
      while (!requestAsyncOperation.isDone);
      credit = www.downloadHandler.text;
    }
    else
      credit = File.ReadAllText(path);
    return credit;
  }

  private void LoadData()
  {
    string strContent = "";
    // The strings file follows the current code, for example localization_fr.txt for fr.
    string dataFilePath = this.dataPath + "localization_" + this.language + ".txt";
    if (dataFilePath.Contains("://"))
    {
      UnityWebRequest www = UnityWebRequest.Get(dataFilePath);
      UnityWebRequestAsyncOperation requestAsyncOperation = www.SendWebRequest();
      do
        ;
      while (!requestAsyncOperation.isDone);
      strContent = www.downloadHandler.text;
      this.ParseData(strContent, this.dicData);
    }
    else
    {
      strContent = File.ReadAllText(dataFilePath);
      this.ParseData(strContent, this.dicData);
    }
    // The voice table is read from voice_en.txt whatever the current language is.
    string voiceFilePath = this.voicePath + "voice_en.txt";
    if (voiceFilePath.Contains("://"))
    {
      UnityWebRequest www = UnityWebRequest.Get(voiceFilePath);
      UnityWebRequestAsyncOperation requestAsyncOperation = www.SendWebRequest();
      do
        ;
      while (!requestAsyncOperation.isDone);
      strContent = www.downloadHandler.text;
      this.ParseVoice(strContent);
    }
    else
    {
      strContent = File.ReadAllText(voiceFilePath);
      this.ParseVoice(strContent);
    }
  }

  /// <summary>
  /// Fills dicDataDefault from localization_en.txt and also loads the voice table, so Init reads
  /// the voice file twice.
  /// </summary>
  private void LoadDefaultData()
  {
    string strContent = "";
    string dataFilePath = this.dataPath + "localization_en.txt";
    if (dataFilePath.Contains("://"))
    {
      UnityWebRequest www = UnityWebRequest.Get(dataFilePath);
      UnityWebRequestAsyncOperation requestAsyncOperation = www.SendWebRequest();
      do
        ;
      while (!requestAsyncOperation.isDone);
      strContent = www.downloadHandler.text;
      this.ParseData(strContent, this.dicDataDefault);
    }
    else
    {
      strContent = File.ReadAllText(dataFilePath);
      this.ParseData(strContent, this.dicDataDefault);
    }
    string voiceFilePath = this.voicePath + "voice_en.txt";
    if (voiceFilePath.Contains("://"))
    {
      UnityWebRequest www = UnityWebRequest.Get(voiceFilePath);
      UnityWebRequestAsyncOperation requestAsyncOperation = www.SendWebRequest();
      do
        ;
      while (!requestAsyncOperation.isDone);
      strContent = www.downloadHandler.text;
      this.ParseVoice(strContent);
    }
    else
    {
      strContent = File.ReadAllText(voiceFilePath);
      this.ParseVoice(strContent);
    }
  }
}
