using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the scenes and prefabs the example builds, with PlayerPrefs and the scripts' statics cleared, and plays input.</summary>
static class Game
{
    public static void Boot(bool mobile = false)
    {
        Scenes.Register(mobile);
        PlayerPrefs.DeleteAll();
        // Static fields outlive a boot, so a flag set by an earlier test would carry into the next
        // one unless it is reset here.
        StartMenu.IsGameStarted = StartMenu.SkipMenu = PlayerController.IsUIOverlayOpen = false;
        ItemDatabase.Instance = null;
        MobileInput.moveAxis = Vector2.zero;
        MobileInput.sprintHeld = false;
        MobileInput.LateUpdate();
        // A fixed seed makes every run draw the same random values.
        Random.InitState(7);
        Host.Boot("SampleScene");
    }

    /// <summary>Boots and lets the splash end into the menu.</summary>
    public static void Menu(bool mobile = false)
    {
        Boot(mobile);
        // The splash hands over to the menu between 2.9 and 3.1 seconds, so 3.2 seconds is past
        // it.
        Wait(3.2f);
    }

    /// <summary>From the menu, picks a map and confirms; map 0 starts in place.</summary>
    public static void Play(int map, bool mobile = false)
    {
        Menu(mobile);
        Click("StartButton");
        Click("MapBtn_" + map);
        Click("MapSelectPanel/ConfirmBtn");
        // One more frame lets the started game or the loaded map run an update before the test
        // looks.
        Host.Frame();
    }

    public static void Wait(float seconds) => Host.Run(seconds);

    public static void Hold(float seconds, params KeyCode[] keys)
    {
        foreach (var k in keys) Host.SetKey(k, true);
        Host.Run(seconds);
        foreach (var k in keys) Host.SetKey(k, false);
    }

    public static void Key(KeyCode key)
    {
        Host.SetKey(key, true);
        // The key stays down for one frame and up for the next, so both a press and a release are
        // seen.
        Host.Frame();
        Host.SetKey(key, false);
        Host.Frame();
    }

    public static void Click(string path)
    {
        Assert.NotNull(Program.Click(path));
        Host.Frame();
    }

    public static void Touch(int finger, TouchPhase phase, float x, float y)
    {
        Host.SetTouches(new Touch { fingerId = finger, phase = phase, position = new Vector2(x, y) });
        Host.Frame();
    }

    public static Transform Canvas => PlatformUIManager.GetActiveCanvasObject().transform;
    public static string Text(string path) => Canvas.Find(path).GetComponent<Text>().text;
    public static bool Shown(string path) => Canvas.Find(path).gameObject.activeInHierarchy;
    public static Transform Player => GameObject.Find("Player").transform;
    public static Target[] Enemies => Object.FindObjectsOfType<Target>();

    /// <summary>Sends every enemy out of reach, so that only what a test sets near the player acts.</summary>
    public static void SendEnemiesAway()
    {
        foreach (var e in Enemies) e.transform.position = new Vector3(50f, 0f, 50f);
    }

    /// <summary>Walks from the spawn point to the container in front and opens it with F.</summary>
    public static void Search()
    {
        Hold(0.4f, KeyCode.W);
        Key(KeyCode.F);
    }

    public static Button[] LootSlots =>
        Canvas.Find("ContainerLootPanel/GridContainer").GetComponentsInChildren<Button>();
}
