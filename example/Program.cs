/*
 * Drives the game from text commands. Main passes a "--mobile" argument flag to Scenes.Register,
 * boots SampleScene, then reads standard input line by line, splitting each line on spaces and
 * handing the words to Run. Run turns the first word into input sent through Host (keys, mouse,
 * touch or a wait) followed by frames, into a button click, or into a screen printout. Screen and
 * Click share the numbered list: screen numbers the active canvas's buttons, and a later numeric
 * click uses that numbering.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 启动游戏：搭好场景后以 SampleScene 为首个场景启动，逐行读取标准输入的指令并运行帧
/// </summary>
public static class Program
{
    /// <summary>
    /// Buttons from the last screen command, in printed order, so index n-1 holds button number n;
    /// it is cleared on each screen and refilled only when a canvas exists.
    /// </summary>
    static List<Button> numbered = new List<Button>();

    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Scenes.Register(args.Contains("--mobile"));
        Host.Boot("SampleScene");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            // Bad numbers, unknown enum names and missing words are reported and reading goes on;
            // "wait" with no duration, for example, reads w[1] out of range. Other exceptions are
            // not caught.
            try { Run(w); }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("无法执行: " + line);
            }
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses with a dot under any system locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    /// <summary>
    /// Matched ignoring case, so "space" and "Space" both work; an unknown name throws
    /// ArgumentException, which Main catches.
    /// </summary>
    static KeyCode Key(string s) => (KeyCode)Enum.Parse(typeof(KeyCode), s, true);

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "wait":
                Host.Run(Number(w[1]));
                break;
            case "key":
                // The key is down for exactly one frame, then released.
                Host.SetKey(Key(w[1]), true);
                Host.Frame();
                Host.SetKey(Key(w[1]), false);
                break;
            case "hold":
                // The keys come first and the duration last: for "hold W LeftShift 2",
                // Skip(1).Take(4-2) gives W and LeftShift, and both are held for 2 seconds.
                var keys = w.Skip(1).Take(w.Length - 2).Select(Key).ToList();
                keys.ForEach(k => Host.SetKey(k, true));
                Host.Run(Number(w[w.Length - 1]));
                keys.ForEach(k => Host.SetKey(k, false));
                break;
            case "mouse":
                Host.MoveMouse(new Vector2(Number(w[1]), Number(w[2])));
                Host.Frame();
                break;
            case "touch":
                Host.SetTouches(new Touch
                {
                    fingerId = int.Parse(w[1]),
                    phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), w[2], true),
                    position = new Vector2(Number(w[3]), Number(w[4]))
                });
                Host.Frame();
                break;
            case "click":
                Button button = Click(w[1]);
                if (button == null) Console.WriteLine("没有这个按钮: " + w[1]);
                // The frame runs even when no button matched.
                Host.Frame();
                break;
            case "screen":
                Screen();
                break;
            default:
                Console.WriteLine("未知指令: " + w[0]);
                break;
        }
    }

    /// <summary>像事件系统那样点击按钮：编号取自上次 screen，或按路径结尾查找</summary>
    public static Button Click(string which)
    {
        // A number is a 1-based index into the last screen list, and ElementAtOrDefault gives null
        // for 0 or out of range. Any other word matches the first button whose full path ends in
        // "/" + which, such as "StartPanel/StartButton".
        Button button = int.TryParse(which, out int n)
            ? numbered.ElementAtOrDefault(n - 1)
            : UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => Path(b.transform).EndsWith("/" + which));
        // Inactive buttons count as not found, so their listeners are not invoked.
        if (button == null || !button.gameObject.activeInHierarchy) return null;
        button.onClick.Invoke();
        return button;
    }

    /// <summary>
    /// Full path from the root, e.g. GameRoot/Canvas_PC/StartPanel/StartButton.
    /// </summary>
    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    static void Screen()
    {
        GameObject canvas = PlatformUIManager.GetActiveCanvasObject();
        Console.WriteLine("场景: " + SceneManager.GetActiveScene().name + (canvas != null ? " " + canvas.name : ""));
        numbered.Clear();
        if (canvas != null)
        {
            // Printed paths drop the canvas's own path, so GameRoot/Canvas_PC/CoinText prints as
            // CoinText.
            string prefix = Path(canvas.transform) + "/";
            foreach (var text in canvas.GetComponentsInChildren<Text>())
                Console.WriteLine("  文字 " + Path(text.transform).Substring(prefix.Length) + ": " + text.text.Replace("\n", " | "));
            foreach (var button in canvas.GetComponentsInChildren<Button>())
            {
                numbered.Add(button);
                Console.WriteLine("  按钮 " + numbered.Count + " " + Path(button.transform).Substring(prefix.Length));
            }
        }
        GameObject player = GameObject.Find("Player");
        if (player != null)
            Console.WriteLine("玩家 " + player.transform.position + " 生命 " + player.GetComponent<PlayerController>().health);
        foreach (var enemy in UnityEngine.Object.FindObjectsOfType<Target>())
            Console.WriteLine("敌人 " + enemy.transform.position + " 生命 " + enemy.health);
    }
}
