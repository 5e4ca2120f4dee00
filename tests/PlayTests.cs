/*
 * Xunit tests of play in a map: walking and jumping, shooting and reloading, enemy waves and
 * coins, death and respawn, and touch controls on the mobile canvas. Each test starts a map
 * through Game.Play, or just boots. Most tests then move every enemy away, so that only an enemy
 * the test places next to the player takes part.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    [Fact]
    public void Moving_WalksForwardJumpsAndLands_FrozenWhilePanelOpen()
    {
        Game.Play(0);
        Game.SendEnemiesAway();
        // Half a second of W moves the player to between 2.3 and 2.7 on z, and y stays at the
        // standing height of 1.
        Game.Hold(0.5f, KeyCode.W);
        Assert.InRange(Game.Player.position.z, 2.3f, 2.7f);
        Assert.Equal(1f, Game.Player.position.y, 2);

        // After 0.2 s of a jump the player is above 1.5; one more second brings it back to 1.
        Game.Key(KeyCode.Space);
        Game.Wait(0.2f);
        Assert.True(Game.Player.position.y > 1.5f);
        Game.Wait(1f);
        Assert.Equal(1f, Game.Player.position.y, 2);

        // Tab opens the backpack, and while it is open W must not move the player.
        Game.Key(KeyCode.Tab);
        Vector3 before = Game.Player.position;
        Game.Hold(0.5f, KeyCode.W);
        Assert.Equal(before.ToString(), Game.Player.position.ToString());
    }

    [Fact]
    public void Shooting_TakesAmmoAndEnemyHealth_ReloadRefills()
    {
        Game.Play(0);
        Game.SendEnemiesAway();
        Target enemy = Game.Enemies[0];
        enemy.transform.position = new Vector3(0f, 0f, 8f);
        // Holding fire for 0.25 s fires a few shots at the enemy placed 8 ahead.
        Game.Hold(0.25f, KeyCode.Mouse0);
        // "15 / 30" has 7 characters, so the ammo count must have two digits before it is parsed.
        Assert.Equal("15 / 30".Length, Game.Text("AmmoText").Length);
        int ammo = int.Parse(Game.Text("AmmoText").Split(' ')[0]);
        Assert.InRange(ammo, 26, 28);
        // Each shot takes 10 health: an ammo count of 27 means 3 shots and 100 - 30 = 70 health.
        Assert.Equal(100f - 10f * (30 - ammo), enemy.health);

        Game.Key(KeyCode.R);
        Assert.Equal("换弹中...", Game.Text("AmmoText"));
        Game.Wait(2f);
        Assert.Equal("30 / 30", Game.Text("AmmoText"));

        // 点击屏幕上的跳跃按钮只跳，不开火
        Input.mousePosition = new Vector3(1800f, 450f, 0f);
        // The point (1800, 450) is the jump button's place, the same one the mobile test touches
        // to jump.
        Game.Key(KeyCode.Mouse0);
        // Moves the cursor back to the screen center so the later shots fire normally.
        Input.mousePosition = new Vector3(960f, 540f, 0f);
        Assert.Equal("30 / 30", Game.Text("AmmoText"));
        Assert.True(Game.Player.position.y > 1f);
        Game.Wait(1f);

        // 打在缩放过的墙上，弹孔大小不随墙的缩放变形
        Object.FindObjectOfType<Shooting>().bulletHoleMaterial = new Material(Shader.Find("Standard"));
        Game.SendEnemiesAway();
        // The wall stands 4 ahead at height 1.6, in the line of fire, scaled 4 × 3 × 0.5.
        var wall = new GameObject("Wall", typeof(BoxCollider));
        wall.transform.position = new Vector3(0f, 1.6f, 4f);
        wall.transform.localScale = new Vector3(4f, 3f, 0.5f);
        Game.Key(KeyCode.Mouse0);
        Transform hole = wall.transform.Find("BulletHole");
        // The hole is found under the wall, so its local scale must offset the wall's scale: 0.2 /
        // 4 = 0.05 on x, 0.2 / 3 ≈ 0.067 on y and 0.2 / 0.5 = 0.4 on z, giving a world scale of
        // 0.2.
        Assert.Equal((Vector3.one * 0.2f).ToString(), hole.lossyScale.ToString());
    }

    [Fact]
    public void Waves_EachKillAddsFiveCoins_ClearedWaveBringsNext()
    {
        Game.Play(0);
        Target[] wave = Game.Enemies;
        wave[0].TakeDamage(100f);
        Host.Frame();
        // One kill gives 5 coins for this run, and the total stays 0 until extraction commits it.
        Assert.Equal("金币: 5\n累计: 0", Game.Text("CoinText"));
        foreach (var enemy in wave.Skip(1)) enemy.TakeDamage(100f);
        Host.Frame();
        // Ten kills at 5 each make 50; clearing the wave brings 10 new enemies, none of them from
        // the old wave.
        Assert.Equal("金币: 50\n累计: 0", Game.Text("CoinText"));
        Target[] next = Game.Enemies;
        Assert.Equal(10, next.Length);
        Assert.DoesNotContain(next, e => wave.Contains(e));
    }

    [Fact]
    public void Death_EnemyHitsEmptyHealthBar_RespawnReturnsToMenu()
    {
        Game.Play(1);
        Game.SendEnemiesAway();
        // An enemy 1.5 ahead is in reach: after 0.5 s health is 95 of 100, and the bar's fill is
        // 95 / 100 = 0.95.
        Game.Enemies[0].transform.position = new Vector3(0f, 0f, 1.5f);
        Game.Wait(0.5f);
        Assert.Equal("95 / 100", Game.Text("PlayerHealthBar/HealthText"));
        Assert.Equal(0.95f, Game.Canvas.Find("PlayerHealthBar/Fill").GetComponent<Image>().fillAmount, 3);
        // Twenty more seconds of hits bring health to 0 and show the death panel.
        Game.Wait(20f);
        Assert.Equal("0 / 100", Game.Text("PlayerHealthBar/HealthText"));
        Assert.True(Game.Shown("DeathPanel"));

        // Respawn goes back to the menu in SampleScene with the game not started.
        Game.Click("DeathPanel/RespawnButton");
        Host.Frame();
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.True(Game.Shown("StartPanel"));
        Assert.False(StartMenu.IsGameStarted);
    }

    [Fact]
    public void Touch_WalksFiresAndSearches_OnMobileCanvas()
    {
        Game.Play(1, mobile: true);
        Assert.Equal("Canvas_Mobile", Game.Canvas.name);
        Assert.True(GameObject.Find("MobileControls").activeSelf);
        Game.SendEnemiesAway();

        // Finger 0 drags 40 px up from (300, 300); 0.7 s of that moves the player to between 1.6
        // and 2.0 on z.
        Game.Touch(0, TouchPhase.Began, 300f, 300f);
        Game.Touch(0, TouchPhase.Moved, 300f, 340f);
        Game.Wait(0.7f);
        Game.Touch(0, TouchPhase.Ended, 300f, 340f);
        Assert.InRange(Game.Player.position.z, 1.6f, 2f);

        // Each touch below uses a new finger id; the one at (1600, 300) fires a single shot,
        // leaving 29.
        Game.Touch(1, TouchPhase.Began, 1600f, 300f);
        Assert.Equal("29 / 30", Game.Text("AmmoText"));
        Game.Touch(1, TouchPhase.Ended, 1600f, 300f);
        // (1400, 450) starts a reload, (1800, 450) jumps and (1400, 150) opens the container.
        Game.Touch(2, TouchPhase.Began, 1400f, 450f);
        Assert.Equal("换弹中...", Game.Text("AmmoText"));
        Game.Touch(3, TouchPhase.Began, 1800f, 450f);
        Game.Wait(0.2f);
        Assert.True(Game.Player.position.y > 1.5f);
        Game.Wait(1f);
        Game.Touch(4, TouchPhase.Began, 1400f, 150f);
        Assert.True(Game.Shown("ContainerLootPanel"));
        Game.Click("ContainerLootPanel/CloseButton");
        Game.Click("BackpackBtn");
        Assert.True(Game.Shown("BackpackPanel"));
    }

    [Fact]
    public void Touch_JoystickAndButtonActThroughPointerHandlers()
    {
        // Only boots, because the joystick and button are built by hand below, with the background
        // and handle images the joystick needs.
        Game.Boot(mobile: true);
        var joystick = new GameObject("Joystick", typeof(RectTransform)).AddComponent<VirtualJoystick>();
        joystick.background = new GameObject("Background", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        joystick.handle = new GameObject("Handle", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        Host.PointerDown(joystick.gameObject, new Vector2(200f, 200f));
        Host.Drag(joystick.gameObject, new Vector2(250f, 200f), new Vector2(50f, 0f));
        Assert.Equal(0.5f, MobileInput.moveAxis.x, 3);
        // Releasing the pointer must set the move axis back to zero.
        Host.PointerUp(joystick.gameObject, new Vector2(250f, 200f));
        Assert.Equal(Vector2.zero, MobileInput.moveAxis);

        var fire = new GameObject("FireBtn", typeof(RectTransform)).AddComponent<TouchButton>();
        fire.buttonType = TouchButton.ButtonType.Fire;
        // fireHeld stays true from pointer down until pointer up.
        Host.PointerDown(fire.gameObject, Vector2.zero);
        Assert.True(MobileInput.fireHeld);
        Host.PointerUp(fire.gameObject, Vector2.zero);
        Assert.False(MobileInput.fireHeld);
    }
}
