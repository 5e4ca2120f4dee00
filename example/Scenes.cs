/*
 * Builds the game's content in code. Register first makes the Enemy and GameRoot templates through
 * Host.BuildAsset, then registers four named scene builders for Host to run. SampleScene
 * instantiates GameRoot and adds the warehouse and frame-rate managers. Map_v1 and Example_01 get
 * a GameSceneSetup that points at the GameRoot template, and both lay out the same ground and
 * containers as SampleScene. BuildGameRoot and BuildCanvas create the player, managers, mobile
 * controls and two canvases, and assign each component's public fields to the objects they create.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// 代替 Unity 编辑器：用代码搭出 GameRoot 与 Enemy 预制体和四个场景，按编辑器里的方式连好序列化引用
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These templates are made once in Register, and the scene builders use them, so Register must
    /// run before any scene is built.
    /// </summary>
    public static GameObject GameRoot, Enemy;

    public static void Register(bool mobile)
    {
        // Enemy is built before GameRoot because BuildGameRoot gives the finished Enemy to
        // GameManager.
        Enemy = Host.BuildAsset(BuildEnemy);
        GameRoot = Host.BuildAsset(() => BuildGameRoot(mobile));

        Host.RegisterScene("Splash", () =>
        {
            // Splash creates its own tagged camera because it does not instantiate GameRoot.
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            var video = new GameObject("SplashVideoPlayer").AddComponent<VideoPlayer>();
            // The VideoPlayer used here raises loopPointReached once three seconds of unscaled
            // time have passed after Play.
            video.clip = new VideoClip { name = "splash", length = 3.0 };   // 空白占位视频
            video.gameObject.AddComponent<SplashVideoPlayer>().videoPlayer = video;
        });
        Host.RegisterScene("SampleScene", () =>
        {
            // The copy is renamed to GameRoot, so the hierarchy paths that Program prints and
            // matches begin with GameRoot.
            UnityEngine.Object.Instantiate(GameRoot).name = "GameRoot";
            new GameObject("WarehouseSystem", typeof(WarehouseSystem));
            new GameObject("HighFPSManager", typeof(HighFPSManager));
            BuildLevel();
        });
        Host.RegisterScene("Map_v1", () => BuildMap(false));
        Host.RegisterScene("Example_01", () => BuildMap(true));
    }

    /// <summary>
    /// staticPortal adds a second exit portal fixed in the scene, used only by Example_01. The
    /// GameRoot template carries its own portal.
    /// </summary>
    static void BuildMap(bool staticPortal)
    {
        var setup = new GameObject("GameSceneSetup").AddComponent<GameSceneSetup>();
        // The setup gets the template itself, not an instance.
        setup.gameRootPrefab = GameRoot;
        setup.shotSoundClip = new AudioClip { name = "shot" };   // 空白占位音效
        setup.bulletHoleMat = new Material(Shader.Find("Standard")) { name = "BulletHole" };
        BuildLevel();
        if (staticPortal)
        {
            var portal = new GameObject("ExitPortal_Static", typeof(ExitPortal));
            portal.transform.position = new Vector3(0f, 0f, 10f);
            Trigger(portal);
        }
    }

    // 地面与两个可搜索的容器（出生点前方走几步即可搜索）
    static void BuildLevel()
    {
        var ground = new GameObject("Ground").AddComponent<BoxCollider>();
        // The 60x1x60 box centred at y -0.5 spans y -1 to 0, so the ground's top face sits at y 0.
        ground.center = new Vector3(0f, -0.5f, 0f);
        ground.size = new Vector3(60f, 1f, 60f);
        // The first box lies 1.5 along +x and 3 along +z from the origin. The second lies 6 along
        // -x and 4 along -z.
        foreach (var pos in new[] { new Vector3(1.5f, 0.5f, 3f), new Vector3(-6f, 0.5f, -4f) })
        {
            var box = new GameObject("SafeBox", typeof(BoxCollider), typeof(MeshRenderer), typeof(SearchableContainer));
            box.transform.position = pos;
        }
    }

    static void Trigger(GameObject go)
    {
        // A trigger 2 wide, 2 tall and 1 deep, with its centre raised 1, so it spans y 0 to 2
        // above the object's position.
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, 1f, 0f);
        box.size = new Vector3(2f, 2f, 1f);
    }

    static GameObject BuildEnemy()
    {
        var enemy = new GameObject("Enemy", typeof(Target));
        var cc = enemy.AddComponent<CharacterController>();
        // Lifting the controller centre by 1 puts the capsule above the object's pivot.
        cc.center = new Vector3(0f, 1f, 0f);
        return enemy;
    }

    static GameObject BuildGameRoot(bool mobile)
    {
        var root = new GameObject("GameRoot");

        var player = Node(root.transform, "Player", typeof(CharacterController));
        player.tag = "Player";
        // The player starts 1 unit above the root.
        player.transform.localPosition = new Vector3(0f, 1f, 0f);
        var pc = player.AddComponent<PlayerController>();
        player.AddComponent<InventorySystem>();
        pc.walkAudio = Sound(player, "Audio/walk");
        pc.runAudio = Sound(player, "Audio/run");
        // The camera is a child of the player at height 0.6, so it moves with the player. Shooting
        // lives on the camera and uses it.
        var cam = Node(player.transform, "Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0f, 0.6f, 0f);
        var shooting = cam.AddComponent<Shooting>();
        shooting.playerCamera = cam.GetComponent<Camera>();
        // The gun's sound source is a child object of the camera.
        shooting.shotSound = Node(cam.transform, "Gun", typeof(AudioSource)).GetComponent<AudioSource>();

        // GameManager gets the Enemy template, which must already exist at this point.
        Node(root.transform, "GameManager", typeof(GameManager)).GetComponent<GameManager>().enemyPrefab = Enemy;
        var input = Node(root.transform, "InputManager", typeof(MobileInputManager)).GetComponent<MobileInputManager>();
        var platform = Node(root.transform, "PlatformUIManager", typeof(PlatformUIManager)).GetComponent<PlatformUIManager>();
        var bgm = Node(root.transform, "BGMPlayer", typeof(AudioSource)).GetComponent<AudioSource>();
        // An exit portal 5 units along +z from the root. It is given the player's transform and a
        // trigger box.
        var portal = Node(root.transform, "ExitPortal", typeof(ExitPortal));
        portal.transform.localPosition = new Vector3(0f, 0f, 5f);
        portal.GetComponent<ExitPortal>().player = player.transform;
        Trigger(portal);

        // 移动端控件：按钮都在屏幕右侧，左侧 40% 留给摇杆
        var controls = UI(root.transform, "MobileControls");
        var controlsRect = Rect(controls);
        // Anchors from 0 to 1 with a zero sizeDelta stretch the controls over the whole parent.
        controlsRect.anchorMin = Vector2.zero;
        controlsRect.anchorMax = Vector2.one;
        controlsRect.sizeDelta = Vector2.zero;
        // The joystick is centred at (300,300) with size 300, and Background and Handle are nested
        // inside it.
        var joystickBg = UI(Place(UI(controls.transform, "Joystick"), 300, 300, 300).transform, "Background", typeof(Image));
        var handle = UI(joystickBg.transform, "Handle", typeof(Image));
        input.joystickBg = (RectTransform)joystickBg.transform;
        input.joystickHandle = (RectTransform)handle.transform;
        // Button centres measured from the lower-left: sprint (1800,150) and jump (1800,450) share
        // a column, fire is at (1600,300), and reload (1400,450) and search (1400,150) share a
        // column.
        input.sprintButton = Rect(Place(UI(controls.transform, "SprintBtn", typeof(Image)), 1800, 150, 160));
        input.jumpButton = Rect(Place(UI(controls.transform, "JumpBtn", typeof(Image)), 1800, 450, 160));
        input.fireButton = Rect(Place(UI(controls.transform, "FireBtn", typeof(Image)), 1600, 300, 160));
        input.reloadButton = Rect(Place(UI(controls.transform, "ReloadBtn", typeof(Image)), 1400, 450, 160));
        input.searchButton = Rect(Place(UI(controls.transform, "SearchBtn", typeof(Image)), 1400, 150, 160));
        // Only BackpackBtn gets a Button. It is passed to the mobile canvas alone, so the PC
        // canvas's BackpackUI has a null openButton.
        var backpackBtn = Place(UI(controls.transform, "BackpackBtn", typeof(Image), typeof(Button)), 1800, 900, 120);

        // Each call builds a full, separate set of panels, but both canvases share the same bgm
        // source and controls object.
        platform.pcCanvas = BuildCanvas(root, "Canvas_PC", bgm, controls, null);
        platform.mobileCanvas = BuildCanvas(root, "Canvas_Mobile", bgm, controls, backpackBtn.GetComponent<Button>());
        platform.mobileControls = controls;
        // Shooting is given only the PC canvas's AmmoText, found by child name.
        shooting.ammoText = platform.pcCanvas.transform.Find("AmmoText").GetComponent<Text>();
        // Carries the --mobile flag that Program passes in.
        platform.editorForceMobile = mobile;
        return root;
    }

    static Canvas BuildCanvas(GameObject root, string name, AudioSource bgm, GameObject controls, Button backpackBtn)
    {
        var canvas = UI(root.transform, name, typeof(Canvas), typeof(CanvasScaler));
        // Both canvases are built inactive.
        canvas.SetActive(false);
        Transform c = canvas.transform;

        var healthBar = UI(c, "PlayerHealthBar", typeof(Image));
        UI(healthBar.transform, "Fill", typeof(Image));
        Label(healthBar.transform, "HealthText");
        var deathPanel = UI(c, "DeathPanel", typeof(Image));
        Btn(deathPanel.transform, "RespawnButton");
        var coinText = Label(c, "CoinText");
        var ammoText = Label(c, "AmmoText");
        var fpsText = Label(c, "FPSText");

        // StartPanel holds its own VideoPlayer, which is later handed to StartMenu.
        var startPanel = UI(c, "StartPanel", typeof(Image), typeof(VideoPlayer));
        var startButton = Btn(startPanel.transform, "StartButton");
        var clearCoinsButton = Btn(startPanel.transform, "ClearCoinsButton");
        Label(startPanel.transform, "TotalCoinText");
        var mapPanel = UI(startPanel.transform, "MapSelectPanel", typeof(Image));
        var map = canvas.AddComponent<MapSelection>();
        map.mapSelectPanel = mapPanel;
        map.confirmButton = Btn(mapPanel.transform, "ConfirmBtn");
        map.cancelButton = Btn(mapPanel.transform, "CancelBtn");
        // Three map buttons, named MapBtn_0 to MapBtn_2.
        map.mapButtons = Enumerable.Range(0, 3).Select(i => Btn(mapPanel.transform, "MapBtn_" + i)).ToArray();
        map.startButton = startButton;

        var confirmClear = UI(c, "ConfirmClearPanel", typeof(Image));
        // ConfirmClearPanel is the only panel deactivated here. The other panels are left active.
        confirmClear.SetActive(false);
        var settingsButton = Btn(c, "SettingsButton");
        var settings = UI(c, "SettingsPanel", typeof(Image));
        Transform s = settings.transform;
        var menu = canvas.AddComponent<StartMenu>();
        menu.startPanel = startPanel;
        menu.startButton = startButton;
        menu.clearCoinsButton = clearCoinsButton;
        menu.menuMusic = bgm;
        menu.videoPlayer = startPanel.GetComponent<VideoPlayer>();
        menu.gameCoinText = coinText.gameObject;
        menu.mobileControls = controls;
        menu.healthBar = healthBar;
        menu.ammoText = ammoText.gameObject;
        menu.confirmClearPanel = confirmClear;
        menu.confirmClearButton = Btn(confirmClear.transform, "ConfirmBtn");
        menu.cancelClearButton = Btn(confirmClear.transform, "CancelBtn");
        menu.settingsButton = settingsButton;
        menu.settingsPanel = settings;
        menu.settingsBackButton = Btn(s, "BackButton");
        menu.fpsButton = Btn(s, "FpsButton");
        menu.fpsButtonText = Label(menu.fpsButton.transform, "Text");
        menu.fpsDropdown = UI(s, "FpsDropdown", typeof(Image));
        // Nine options in this order. -1 becomes FpsUnlimited and the rest become Fps30 to Fps240.
        menu.fpsOptionButtons = new[] { 30, 45, 60, 90, 120, 144, 165, 240, -1 }
            .Select(fps => Btn(menu.fpsDropdown.transform, fps == -1 ? "FpsUnlimited" : "Fps" + fps)).ToArray();
        menu.fpsConfirmPanel = UI(s, "FpsConfirmPanel", typeof(Image));
        menu.fpsApplyButton = Btn(menu.fpsConfirmPanel.transform, "ApplyBtn");
        menu.fpsCancelButton = Btn(menu.fpsConfirmPanel.transform, "CancelBtn");
        // DevInfoController sits on its own object under the settings panel. Its open button is
        // also given to StartMenu as devInfoButton.
        var devInfo = UI(s, "DevInfoController", typeof(DevInfoController)).GetComponent<DevInfoController>();
        devInfo.infoPanel = UI(s, "DevInfoPanel", typeof(Image));
        devInfo.closeButton = Btn(devInfo.infoPanel.transform, "CloseBtn");
        devInfo.openButton = Btn(s, "DevInfoButton");
        devInfo.startPanel = startPanel;
        menu.devInfoButton = devInfo.openButton.gameObject;

        var backpack = canvas.AddComponent<BackpackUI>();
        backpack.backpackPanel = UI(c, "BackpackPanel", typeof(Image));
        Transform b = backpack.backpackPanel.transform;
        backpack.openButton = backpackBtn;
        backpack.closeButton = Btn(b, "CloseButton");
        var info = UI(b, "BackpackInfo").transform;
        backpack.backpackIcon = UI(info, "BackpackIcon", typeof(Image)).GetComponent<Image>();
        backpack.backpackName = Label(info, "BackpackName");
        backpack.capacityText = Label(info, "CapacityText");
        backpack.capacityBar = UI(UI(info, "CapacityBarBg", typeof(Image)).transform, "CapacityBar", typeof(Image)).GetComponent<Image>();
        // Backpack rows go under ItemScrollView/Content.
        backpack.itemListContainer = UI(UI(b, "ItemScrollView").transform, "Content").transform;

        var loot = canvas.AddComponent<ContainerLootUI>();
        loot.containerPanel = UI(c, "ContainerLootPanel", typeof(Image));
        loot.closeButton = Btn(loot.containerPanel.transform, "CloseButton");
        loot.gridContainer = UI(loot.containerPanel.transform, "GridContainer").transform;
        loot.statusText = Label(loot.containerPanel.transform, "StatusText");
        // Each Sound call adds a separate AudioSource to the canvas, so pick_up is loaded twice:
        // once for loot and once for the warehouse.
        loot.openSafeAudio = Sound(canvas, "Audio/开保险箱");
        loot.searchAudio = Sound(canvas, "Audio/搜索");
        loot.pickUpAudio = Sound(canvas, "Audio/pick_up");

        var warehouse = canvas.AddComponent<WarehouseUI>();
        warehouse.openButton = Btn(c, "WarehouseButton");
        warehouse.warehousePanel = UI(c, "WarehousePanel", typeof(Image));
        Transform w = warehouse.warehousePanel.transform;
        warehouse.closeButton = Btn(w, "CloseButton");
        warehouse.gridContainer = UI(w, "GridContainer").transform;
        warehouse.sellPanel = UI(w, "SellPanel", typeof(Image));
        Transform sp = warehouse.sellPanel.transform;
        warehouse.sellItemIcon = UI(sp, "SellItemIcon", typeof(Image)).GetComponent<Image>();
        warehouse.sellItemName = Label(sp, "SellItemName");
        warehouse.sellItemValue = Label(sp, "SellItemValue");
        warehouse.sellItemQty = Label(sp, "SellItemQty");
        warehouse.sellOneButton = Btn(sp, "SellOneBtn");
        warehouse.sellAllButton = Btn(sp, "SellAllBtn");
        warehouse.cancelSellButton = Btn(sp, "CancelSellBtn");
        warehouse.pickUpAudio = Sound(canvas, "Audio/pick_up");

        canvas.AddComponent<FPSDisplay>().fpsText = fpsText;

        // 模板（不激活）：格子、背包物品槽、容器物品槽
        var cell = UI(c, "CellPrefab", typeof(Image));
        var slot = UI(c, "ItemSlotPrefab", typeof(Image));
        UI(slot.transform, "Icon", typeof(Image));
        foreach (var label in new[] { "Name", "Value", "Qty" }) Label(slot.transform, label);
        var slot2 = UI(c, "ItemSlotPrefab2", typeof(Image));
        UI(slot2.transform, "Icon", typeof(Image));
        // Templates are kept inactive, so users copy them and activate the copies, as
        // WarehouseUI.RefreshUI does.
        foreach (var template in new[] { cell, slot, slot2 }) template.SetActive(false);
        // Loot and warehouse share one cell template. Loot uses slot2, which has only an Icon,
        // while warehouse and backpack use slot, which also has Name, Value and Qty labels.
        loot.cellPrefab = warehouse.cellPrefab = cell;
        loot.itemSlotPrefab = slot2;
        warehouse.itemSlotPrefab = backpack.itemSlotPrefab = slot;
        return canvas.GetComponent<Canvas>();
    }

    static GameObject Node(Transform parent, string name, params Type[] components)
    {
        var go = new GameObject(name, components);
        // With worldPositionStays false, the local position, rotation and scale already set remain
        // relative to the new parent.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// RectTransform is listed first, so the object's transform is a RectTransform; Rect and Place
    /// cast go.transform to it and rely on this.
    /// </summary>
    static GameObject UI(Transform parent, string name, params Type[] components) =>
        Node(parent, name, components.Prepend(typeof(RectTransform)).ToArray());

    static Button Btn(Transform parent, string name) => UI(parent, name, typeof(Image), typeof(Button)).GetComponent<Button>();
    static Text Label(Transform parent, string name) => UI(parent, name, typeof(Text)).GetComponent<Text>();
    static RectTransform Rect(GameObject go) => (RectTransform)go.transform;

    // 以屏幕左下角为锚点，把方形控件的中心放在 (x, y)
    static GameObject Place(GameObject go, float x, float y, float size)
    {
        var rect = Rect(go);
        // With both anchors at zero, anchoredPosition counts from the parent's lower-left. For
        // example, (1800,150) at size 160 spans x 1720 to 1880 and y 70 to 230.
        rect.anchorMin = rect.anchorMax = Vector2.zero;
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(size, size);
        return go;
    }

    static AudioSource Sound(GameObject go, string clip)
    {
        var source = go.AddComponent<AudioSource>();
        // Resources.Load gives null when no clip exists at the path, and the source is returned
        // either way.
        source.clip = Resources.Load<AudioClip>(clip);
        // Sources stay silent until code plays them.
        source.playOnAwake = false;
        return source;
    }
}
