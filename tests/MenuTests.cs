/*
 * Xunit tests of the start menu: the splash hand-off, clearing the coin total, the frame-rate
 * setting, the developer panel and choosing a map. Each test boots afresh through Game, so values
 * written to PlayerPrefs never reach another test.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void BootGoesThroughSplashIntoPausedMenu_WhenClipEndsOrAtKey()
    {
        Game.Boot();
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        // The splash ends somewhere between 2.9 s and 3.1 s: the scene is still Splash after 2.9 s
        // and is SampleScene 0.2 s later.
        Game.Wait(2.9f);
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        Game.Wait(0.2f);
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        // The start panel shows only one frame after the scene changes.
        Host.Frame();
        Assert.True(Game.Shown("StartPanel"));
        Assert.Equal("累计金币: 0", Game.Text("StartPanel/TotalCoinText"));
        // The menu pauses the game with a time scale of 0 until a map is chosen.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(StartMenu.IsGameStarted);

        Game.Boot();
        // A second boot checks that Space skips the splash at once instead of waiting out its 3 s.
        Game.Key(KeyCode.Space);
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ClearingCoins_EmptiesTotalOnConfirm_KeepsItOnCancel()
    {
        Game.Boot();
        // Written between Boot and the end of the splash, so the menu reads 40 when it opens.
        PlayerPrefs.SetInt("TotalCoins", 40);
        Game.Wait(3.2f);
        Assert.Equal("累计金币: 40", Game.Text("StartPanel/TotalCoinText"));

        Game.Click("ClearCoinsButton");
        Game.Click("ConfirmClearPanel/CancelBtn");
        Assert.False(Game.Shown("ConfirmClearPanel"));
        Assert.Equal(40, PlayerPrefs.GetInt("TotalCoins"));

        Game.Click("ClearCoinsButton");
        Game.Click("ConfirmClearPanel/ConfirmBtn");
        Assert.Equal("累计金币: 0", Game.Text("StartPanel/TotalCoinText"));
        // A default of -1 shows that the key is stored as 0, not deleted.
        Assert.Equal(0, PlayerPrefs.GetInt("TotalCoins", -1));
    }

    [Fact]
    public void FrameRate_AppliesChosenValue_CancelKeepsOld()
    {
        Game.Menu();
        Game.Click("SettingsButton");
        // With TargetFPS not saved yet, the button shows the unlimited setting.
        Assert.Equal("帧率: 无限制", Game.Text("SettingsPanel/FpsButton/Text"));
        Game.Click("FpsButton");
        Game.Click("FpsDropdown/Fps30");
        Assert.True(Game.Shown("SettingsPanel/FpsConfirmPanel"));
        Game.Click("FpsConfirmPanel/ApplyBtn");
        Assert.Equal(30, PlayerPrefs.GetInt("TargetFPS"));
        Assert.Equal("帧率: 30", Game.Text("SettingsPanel/FpsButton/Text"));
        // The FPS readout shows the capped rate only after some running time.
        Game.Wait(2f);
        Assert.Equal("FPS: 30", Game.Text("FPSText"));

        Game.Click("FpsButton");
        Game.Click("FpsDropdown/Fps144");
        // Cancelling keeps the stored value, the label and the counter at 30.
        Game.Click("FpsConfirmPanel/CancelBtn");
        Assert.Equal(30, PlayerPrefs.GetInt("TargetFPS"));
        Assert.Equal("帧率: 30", Game.Text("SettingsPanel/FpsButton/Text"));
        Game.Wait(1f);
        Assert.Equal("FPS: 30", Game.Text("FPSText"));
    }

    [Fact]
    public void DeveloperInfoPanel_OpensAndCloses()
    {
        Game.Menu();
        Game.Click("SettingsButton");
        Assert.False(Game.Shown("SettingsPanel/DevInfoPanel"));
        Game.Click("DevInfoButton");
        Assert.True(Game.Shown("SettingsPanel/DevInfoPanel"));
        Game.Click("DevInfoPanel/CloseBtn");
        Assert.False(Game.Shown("SettingsPanel/DevInfoPanel"));
    }

    [Fact]
    public void MapChoice_Map0StartsInPlace_Map1LoadsWiredMap()
    {
        Game.Play(0);
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.True(StartMenu.IsGameStarted);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Game.Shown("StartPanel"));
        Assert.Equal(10, Game.Enemies.Length);

        // Game.Play boots again, so everything set up by the Play(0) half is reset before map 1
        // loads.
        Game.Play(1);
        Assert.Equal("Map_v1", SceneManager.GetActiveScene().name);
        Assert.True(StartMenu.IsGameStarted);
        // Without mobile: true the PC canvas is the active one.
        Assert.Equal("Canvas_PC", Game.Canvas.name);
        Assert.False(Game.Shown("StartPanel"));
        Assert.Equal("30 / 30", Game.Text("AmmoText"));
        Assert.Equal("100 / 100", Game.Text("PlayerHealthBar/HealthText"));
        Assert.StartsWith("FPS: ", Game.Text("FPSText"));
        Assert.Equal(new Vector3(0f, 0f, 5f).ToString(), GameObject.Find("ExitPortal").transform.position.ToString());
        Assert.Equal(10, Game.Enemies.Length);
    }
}
