// The start: plays the engine's part for the game. It sets the paths, creates the boot scene's objects
// (the debug panel DebugUI with its console switch on, the EOS ticker Code.EOS.EOSSDK, and the game's
// root object with its root component Biped.Game), runs the frame loop, and passes each line typed
// on standard input to the game's command console as keyboard input; the console's replies, which
// the engine would draw on screen, are printed. It stops when the game quits or input ends.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const float Step = 1f / 60f;

    public static int Main(string[] args)
    {
        string root = FindRoot();
        EngineHost.DataPath = Path.Combine(root, "Assets");
        EngineHost.StreamingAssetsPath = Path.Combine(root, "Assets", "StreamingAssets");
        EngineHost.ResourcesPath = Path.Combine(root, "Assets", "Resources");
        // GAME_PERSISTENT_DATA: where saves, prefs and settings are kept.
        EngineHost.PersistentDataPath = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-data");
        Directory.CreateDirectory(EngineHost.PersistentDataPath);
        // The build settings: the boot scene, the UI scene, the editor's scenes and the levels of the shipped table.
        // No scene holds data here, so each loads empty.
        foreach (string scene in new[] { "Boot", "BipedGameUI", "LevelEditorScene", "LevelBaseSingle", "LevelBaseCoop", "Level_01", "Level_02", "Level_03" })
            EngineHost.ScenesInBuild.Add("Assets/Scenes/" + scene + ".unity");

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        // The boot scene: the debug panel with its console switch on, the EOS ticker, and the game's root object.
        new GameObject("DebugUI").AddComponent<DebugUI>().showGameCommand = true;
        new GameObject("EOSSDK").AddComponent<Code.EOS.EOSSDK>();
        new GameObject("Biped.Game").AddComponent<Biped.Game>();

        bool consoleOpen = false;
        string shown = "";
        while (!EngineHost.QuitRequested)
        {
            if (lines.IsCompleted)
            {
                Application.Quit();
            }
            else if (lines.TryTake(out string typed))
            {
                if (!consoleOpen)
                {
                    // the console's own key opens it; the typed line follows on the next frame
                    Input.SetKeyDown(KeyCode.BackQuote);
                    EngineHost.RunFrame(Step);
                    Input.SetKeyUp(KeyCode.BackQuote);
                    consoleOpen = true;
                }
                Input.AddInputString(typed + "\n");
            }
            EngineHost.RunFrame(Step);
            shown = PrintConsole(shown);
            Thread.Sleep(1);
        }
        EngineHost.Quit();
        return 0;
    }

    // What the console shows on screen: its history text, newest line first.
    static string PrintConsole(string shown)
    {
        if (!MonoSingleton<GameCommandUI>.isInited) return shown;
        Text history = MonoSingleton<GameCommandUI>.Instance.GetComponentInChildren<Text>(true);
        if (history == null || history.text == shown) return shown;
        string text = history.text;
        if (text.EndsWith(shown)) Console.Write(text.Substring(0, text.Length - shown.Length));
        return text;
    }

    static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (dir != null && !File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj")))
            dir = Path.GetDirectoryName(dir);
        return dir ?? Directory.GetCurrentDirectory();
    }
}
