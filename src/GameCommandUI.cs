/*
 * Debug command console singleton. Init finds or creates the history Text and the InputField. Each
 * frame, Update polls the key bindings in the game-command table and runs any command whose keys
 * are pressed. The back-quote key toggles the console. Submitted text runs through
 * GameCommandSystem, and its response is prepended to the history text. While the field is
 * focused, the up and down arrows cycle through past commands.
 */
using UnityEngine;
using UnityEngine.UI;
using Biped.GameCmd;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 调试指令输入框UI
/// </summary>
public class GameCommandUI : MonoSingleton<GameCommandUI>
{
    private float textFieldHeight = 28f;

    public void ShowUI(bool show)
    {
        showUI = show;
        if (showUI)
        {
            ShowCmdUI();
        }
        else
        {
            HideCmdUI();
        }
    }

    private void ShowCmdUI()
    {
        if (txHistoryCmd != null && !txHistoryCmd.gameObject.activeSelf)
        {
            txHistoryCmd.gameObject.SetActive(true);
        }

        if (inputCmd != null && !inputCmd.gameObject.activeSelf)
        {
            inputCmd.gameObject.SetActive(true);
            // SubmitText is registered when the field is shown and removed when it is hidden, so
            // hidden fields do not submit.
            inputCmd.onEndEdit.AddListener(SubmitText);
            inputCmd.text = "";
        }
        FocusInputCtrl();
    }

    private void HideCmdUI()
    {
        if (txHistoryCmd != null && txHistoryCmd.gameObject.activeSelf)
        {
            txHistoryCmd.gameObject.SetActive(false);
        }

        if (inputCmd != null && inputCmd.gameObject.activeSelf)
        {
            inputCmd.gameObject.SetActive(false);
            inputCmd.onEndEdit.RemoveListener(SubmitText);
            inputCmd.text = "";
        }
    }

    void Start()
    {
        #region add detect
        // Adds the same overlay canvas settings DebugUI uses, if the object has none.
        if (GetComponent<Canvas>() == null)
        {
            var canvas = gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 125;
            var scaler = gameObject.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920.0f, 1080.0f);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            scaler.matchWidthOrHeight = 1.0f;
        }
        #endregion
    }

    public override void Init()
    {
        base.Init();

        // Must run before InitInputCmd: once the input field is parented here,
        // GetComponentInChildren<Text> would return one of its Text children instead.
        InitHistoryText();
        InitInputCmd();
    }

    private void EmptyText()
    {
        if (inputCmd != null)
        {
            inputCmd.text = "";
        }
    }
    /// <summary>
    /// 执行控制台指令
    /// </summary>
    private void SubmitText(string str)
    {
        // Empty strings are ignored. The field is cleared and refocused before executing, so the
        // user can type the next command at once.
        if (!string.IsNullOrEmpty(str))
        {
            EmptyText();
            FocusInputCtrl();

            AddGameCommand(str);
        }
    }

    private void FocusInputCtrl()
    {
        if (inputCmd != null && !inputCmd.isFocused)
        {
            inputCmd.Select();
            inputCmd.ActivateInputField();
        }
    }

    //剔除字符 '·'
    private char[] chBackQude = new char[] { '·', '`' };

    /// <summary>
    /// 监听 按下遍历全部指令的事件
    /// </summary>
    private void InitInputCmd()
    {
        InputField ipfield = GetComponentInChildren<InputField>();
        if (ipfield == null)
        {
            GameObject goInput = UnityEngine.UI.DefaultControls.CreateInputField(new UnityEngine.UI.DefaultControls.Resources());
            ipfield = goInput.GetComponent<InputField>();
            UnityEngine.UI.Navigation navigation = ipfield.navigation;
            // Navigation is turned off so the arrow keys do not move UI selection, because they
            // cycle history instead.
            navigation.mode = UnityEngine.UI.Navigation.Mode.None;
            navigation.selectOnDown = null;
            navigation.selectOnUp = null;
            navigation.selectOnLeft = null;
            navigation.selectOnRight = null;
            ipfield.navigation = navigation;

            if (ipfield != null) 
            {
                ipfield.textComponent.fontSize = 28;
                ipfield.textComponent.color = Color.white;
            }
            
            Text txField = goInput.GetComponent<Text>();
            if (txField != null)
            {
                txField.fontSize = 28;
                txField.color = Color.white;
            }

            Image img = goInput.GetComponent<Image>();
            // Hides the field's background image.
            if (img != null) img.enabled = false;
        }
        inputCmd = ipfield;
        if (inputCmd != null)
        {   //赋除边界外的区域
            RectTransform rect = inputCmd.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(1920f, 50);
            // An offset of -515 sits just inside -540, the bottom edge of a 1080-high reference
            // canvas when anchored at the centre.
            rect.anchoredPosition = new Vector2(0, -515);

            inputCmd.gameObject.transform.SetParent(this.gameObject.transform);
            inputCmd.onEndEdit.AddListener(SubmitText);
        }
    }

    private void InitHistoryText()
    {
        Text txInfo = GetComponentInChildren<Text>();
        if (txInfo == null)
        {
            GameObject goSelf = new GameObject("HistoryCmdText");
            txInfo = goSelf.AddComponent<Text>();
            txInfo.fontSize = 28;
        }

        txHistoryCmd = txInfo;
        if (txHistoryCmd != null)
        {
            txHistoryCmd.color = Color.red;
            txHistoryCmd.alignment = TextAnchor.LowerLeft;
            txHistoryCmd.verticalOverflow = VerticalWrapMode.Truncate;
            txHistoryCmd.supportRichText = true;
            RectTransform rect = txHistoryCmd.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(1920f, 480);
            rect.anchoredPosition = new Vector2(0, -250f);
            txHistoryCmd.gameObject.transform.SetParent(this.gameObject.transform);

        }
    }

    private List<string> historyCmd = new List<string>();
    /// <summary>
    /// Reset to 0 after each command. historyCmd itself is never trimmed.
    /// </summary>
    private int nHistoryCmdIndex = 0;
    private Text txHistoryCmd;
    private InputField inputCmd;
    private bool showUI = false;
    private StringBuilder strHistoryCmd = new StringBuilder();

    private void CommandsJoystick()
    {

    }
    // Update is called once per frame
    public void Update()
    {
        //游戏手柄操作模拟接入
        CommandsJoystick();

        // Every table row is scanned every frame.
        GameCmdDataTableReader gameCmdTableReader = ExcelDataManager.GetInstance().GetGameCmdDataTableReader();
        if (gameCmdTableReader != null)
        {
            int length = gameCmdTableReader.GetSheetDataLength();
            for (int i = 0; i < length; i++)
            {
                GameCmdDataTableItem gameCmdItem = gameCmdTableReader.GetGameCmdData(i);
                if (gameCmdItem != null)
                {
                    // Equals is called on the key strings, so table rows must hold non-null key
                    // strings; an empty string means that key is unused.
                    bool isKey1Null = gameCmdItem.strKbKey1.Equals("");
                    bool isKey2Null = gameCmdItem.strKbKey2.Equals("");
                    string strKey1 = string.Intern(gameCmdItem.strKbKey1);
                    string strKey2 = string.Intern(gameCmdItem.strKbKey2);

                    // A two-key binding fires when either key goes down this frame while the other
                    // is held, so the keys can be pressed in either order.
                    if (!isKey1Null && !isKey2Null)
                    {
                        // Input.GetKey(string) throws ArgumentException for an unknown key name,
                        // so table entries must be valid Unity key names.
                        if (Input.GetKey(strKey1) && Input.GetKeyDown(strKey2))
                        {
                            AddGameCommand(gameCmdItem.strGameCmd);
                        }
                        if (Input.GetKeyDown(strKey1) && Input.GetKey(strKey2))
                        {
                            AddGameCommand(gameCmdItem.strGameCmd);
                        }
                    }
                    else if (!isKey1Null)
                    {
                        if (Input.GetKeyDown(strKey1))
                        {
                            AddGameCommand(gameCmdItem.strGameCmd);
                        }
                    }
                    else if (!isKey2Null)
                    {
                        if (Input.GetKeyDown(strKey2))
                        {
                            AddGameCommand(gameCmdItem.strGameCmd);
                        }
                    }
                }
            }
        }

        UpdateGUI();
    }

    private void UpdateGUI()
    {
        //响应快捷按键
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            // Checked before the showUI guard so the toggle still works while the console is
            // hidden.
            ShowUI(!showUI);
        }

        if (!showUI) { return; }
        //响应快捷按键
        if (inputCmd.text.IndexOfAny(chBackQude) == 0)
        {
            EmptyText();
            ShowUI(!showUI);
        }

        if (txHistoryCmd != null)
        {
            // The history text is rebuilt from the builder every frame while the console is shown.
            txHistoryCmd.text = strHistoryCmd.ToString();
        }

        //历史指令翻页
        if (Input.GetKeyDown(KeyCode.UpArrow) && inputCmd.isFocused)
        {
            HandleHistoryCmdPageUp();
        }
        if (Input.GetKeyDown(KeyCode.DownArrow) && inputCmd.isFocused)
        {
            HandleHistoryCmdPageDown();
        }

    }

    //执行指令接口
    protected virtual void AddGameCommand(string strInput)
    {
        var result = SimpleSingleton<GameCommandSystem>.Instance.ExecuteGameCommand(strInput, true);
        // Every command is recorded, whether or not it succeeded. Only a non-empty response is
        // shown.
        historyCmd.Add(strInput);
        nHistoryCmdIndex = 0;
        if (!result.strRespond.Equals(""))
        {
            AddGameCmdInfo(result.strRespond);
        }
    }

    //临时日志显示
    void LogScren(string text)
    {
        strHistoryCmd.Insert(0, string.Intern("\n"));
        // Inserting "\n" and then the text at index 0 yields "text\n" before older entries, so the
        // newest entry is on top.
        strHistoryCmd.Insert(0, text);
    }

    //界面提示，命令输入语句的内容，提示用户是否输入正确
    private void AddGameCmdInfo(string strInfo)
    {
        strHistoryCmd.Insert(0, string.Intern("\n"));
        strHistoryCmd.Insert(0, strInfo);
    }

    //控制台指令回溯
    private void HandleHistoryCmdPageUp()
    {
        if (inputCmd != null)
        {
            inputCmd.text = ReadHistoryCmdPageUp();
        }
    }

    private void HandleHistoryCmdPageDown()
    {
        if (inputCmd != null)
        {
            inputCmd.text = ReadHistoryCmdPageDown();
        }
    }

    //回溯控制台指令，超出后循环索引
    private string ReadHistoryCmdPageDown()
    {
        if (historyCmd.Count > 0 && nHistoryCmdIndex >= 0)
        {
            // Wraps forward. Example: with 3 entries and the index at 0 after a command, Down
            // gives index 1 and Up gives index 2, the latest command.
            nHistoryCmdIndex = (nHistoryCmdIndex + 1) % historyCmd.Count;
            if (nHistoryCmdIndex < historyCmd.Count)
            {
                return historyCmd[nHistoryCmdIndex];
            }
        }
        return "";
    }

    private string ReadHistoryCmdPageUp()
    {
        if (historyCmd.Count > 0 && nHistoryCmdIndex >= 0)
        {
            // Adding Count before % keeps the index non-negative when stepping back from 0.
            nHistoryCmdIndex = (nHistoryCmdIndex - 1 +historyCmd.Count) % historyCmd.Count;
            if (nHistoryCmdIndex < historyCmd.Count)
            {
                return historyCmd[nHistoryCmdIndex];
            }
        }
        return "";
    }
}
