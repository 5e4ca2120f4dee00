/*
 * Builds the playable game scene by hand when StartMenu.SkipMenu is set and no object named Player
 * exists yet. Start instantiates gameRootPrefab and removes cameras that are not under the new
 * root. It then picks the PC or mobile canvas from PlatformUIManager.IsMobile and fills the public
 * fields of the player, inventory, backpack, warehouse, loot, shooting, menu, map, coin, portal,
 * input and dev-info components, finding children by Transform.Find paths. Most lookups use ?. so
 * a renamed or missing child leaves that field null instead of throwing. It ends by moving the
 * player and portal, refreshing coins and making sure an FPSDisplay exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

/// <summary>
/// 该脚本负责在游戏场景中自动注入所有运行时的引用
/// 并初始化菜单系统的注入，使跳过菜单后游戏仍能正确运行
/// </summary>
public class GameSceneSetup : MonoBehaviour
{
    /// <summary>
    /// World position the player is moved to near the end of Start, after every reference has been
    /// wired.
    /// </summary>
    public Vector3 spawnPosition = new Vector3(0f, 1f, 0f);

    /// <summary>
    /// Position given to the prefab's ExitPortal; used only when the scene has no object named
    /// ExitPortal_Static, because otherwise the prefab portal is destroyed.
    /// </summary>
    public Vector3 exitPortalPosition = new Vector3(0f, 0f, 5f);

    public GameObject gameRootPrefab;       // 游戏根实例预设
    /// <summary>
    /// Assigned to the gun's AudioSource only when both a Shooting component and the Main
    /// Camera/Gun child are found.
    /// </summary>
    public AudioClip shotSoundClip;         // 射击音效
    public Material bulletHoleMat;          // 弹孔材质

    void Start()
    {
        // 马上检测设置： 是否需要跳过菜单？
        if (!StartMenu.SkipMenu)
            return; // 如果是完整游玩，直接返回，交给 MapSelection 处理初始化

        // ====== 如果直接进入游戏场景，手动执行游戏初始化 ======
        
        // 防重复初始化检查： 如果场景中已经存在了玩家，说明已经初始化过了，直接跳过
        if (GameObject.Find("Player") != null)
            return;

        // 验证预设是否存在，不存在则直接跳过
        if (gameRootPrefab == null)
            return;

        // 实例化游戏根实例（如果实例不存在）
        GameObject gameRoot = Instantiate(gameRootPrefab);
        // Renaming drops the "(Clone)" suffix Unity adds to instantiated objects, giving the root
        // a fixed name.
        gameRoot.name = "GameRoot";

        // 销毁不属于当前游戏实例的摄像头（解决多余 Audio Listener 及视角冲突）
        Camera[] allCameras = Object.FindObjectsOfType<Camera>();
        foreach (var cam in allCameras)
        {
            // transform.root is the topmost ancestor, so only cameras inside the new GameRoot
            // hierarchy survive and the scene's other cameras are removed; Destroy takes effect at
            // the end of the frame.
            if (cam.transform.root != gameRoot.transform)
            {
                Destroy(cam.gameObject);
            }
        }

        // 搜寻游戏内核心组件
        Transform player = gameRoot.transform.Find("Player");
        // Find with a single name searches only direct children of GameRoot, so these objects must
        // sit at the top level of the prefab.
        Transform gameManager = gameRoot.transform.Find("GameManager");
        Transform mobileControls = gameRoot.transform.Find("MobileControls");
        Transform exitPortal = gameRoot.transform.Find("ExitPortal");
        Transform bgmPlayer = gameRoot.transform.Find("BGMPlayer");

        // 根据平台激活相应的 Canvas
        bool isMobile = PlatformUIManager.IsMobile;
        // Example: on mobile this looks for Canvas_Mobile; on PC it looks for Canvas_PC and, if
        // that child is missing, the next lines fall back to Canvas_Mobile.
        Transform activeCanvas = isMobile ? gameRoot.transform.Find("Canvas_Mobile") : gameRoot.transform.Find("Canvas_PC");
        if (activeCanvas == null)
            activeCanvas = gameRoot.transform.Find("Canvas_Mobile"); // 保底
        // The canvas for the other platform is hidden so only one set of UI is active.
        Transform canvasOther = isMobile ? gameRoot.transform.Find("Canvas_PC") : gameRoot.transform.Find("Canvas_Mobile");

        if (canvasOther != null) canvasOther.gameObject.SetActive(false);

        Canvas uiCanvas = activeCanvas.GetComponent<Canvas>();
        if (uiCanvas != null)
        {
            uiCanvas.gameObject.SetActive(true);
            // Force Canvas reference resolution and scaling mode
            var scaler = uiCanvas.GetComponent<CanvasScaler>();
            if (scaler != null)
            {
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                // With ScaleWithScreenSize, a 1920x1080 reference and a match of 0.5 weight width
                // and height equally; for example, a 1280x720 screen scales the UI by about 0.667.
                scaler.referenceResolution = new Vector2(1920, 1080);
                scaler.matchWidthOrHeight = 0.5f;
            }
        }

        // 注入玩家 UI
        PlayerController pc = player.GetComponent<PlayerController>();

        // 引用玩家血量 UI
        Transform playerHealthBar = activeCanvas.Find("PlayerHealthBar");
        // Fill and HealthText are looked up under PlayerHealthBar; if the bar is missing, both
        // fields become null.
        pc.healthBarFill = playerHealthBar?.Find("Fill")?.GetComponent<Image>();
        pc.healthText = playerHealthBar?.Find("HealthText")?.GetComponent<Text>();

        // 引用死亡面板及重生按钮
        pc.deathPanel = activeCanvas.Find("DeathPanel")?.gameObject;
        pc.respawnButton = activeCanvas.Find("DeathPanel/RespawnButton")?.GetComponent<Button>();

        // 引用移动端虚拟控制 UI（只有移动端有，PC 端设为 null）
        pc.mobileControls = isMobile ? mobileControls?.gameObject : null;

        // Called only after healthBarFill and healthText are assigned, so the first refresh runs
        // with the injected UI in place.
        pc.UpdateHealthBar();

        // 初始跑步和行走音效设置
        AudioClip walkClip = Resources.Load<AudioClip>("Audio/walk");
        AudioClip runClip = Resources.Load<AudioClip>("Audio/run");

        // Walking reuses the player's existing AudioSource or a new one, while running gets a
        // separate child source, so the two loops have their own clip and settings.
        AudioSource walkAudioSource = player.GetComponent<AudioSource>();
        if (walkAudioSource == null)
        {
            walkAudioSource = player.gameObject.AddComponent<AudioSource>();
        }
        // Resources.Load returns null when no asset exists at the path; the source is still
        // configured, just without a clip.
        walkAudioSource.clip = walkClip;
        walkAudioSource.loop = true;
        walkAudioSource.playOnAwake = false;
        walkAudioSource.volume = 0.5f;

        GameObject runAudioObj = new GameObject("RunAudioSource");
        // SetParent with worldPositionStays false keeps the new object at the player's local
        // origin, so the run sound plays from the player.
        runAudioObj.transform.SetParent(player.transform, false);
        AudioSource runAudioSource = runAudioObj.AddComponent<AudioSource>();
        runAudioSource.clip = runClip;
        runAudioSource.loop = true;
        runAudioSource.playOnAwake = false;
        runAudioSource.volume = 0.5f;

        pc.walkAudio = walkAudioSource;
        pc.runAudio = runAudioSource;

        // 从 Resources 加载搜索相关音效
        ContainerLootUI lootUI = activeCanvas.GetComponent<ContainerLootUI>();
        // This is the same ContainerLootUI component that is filled again below as
        // containerLootUI; here only its sounds are set.
        if (lootUI != null)
        {
            AudioClip openSafeClip = Resources.Load<AudioClip>("Audio/开保险箱");
            AudioClip searchClip = Resources.Load<AudioClip>("Audio/搜索");
            AudioClip pickUpClip = Resources.Load<AudioClip>("Audio/pick_up");

            // Each loot sound gets its own AudioSource on the ContainerLootUI object, and is
            // skipped when its clip is absent, leaving the matching field untouched.
            if (openSafeClip != null)
            {
                AudioSource openSafeAudioSource = lootUI.gameObject.AddComponent<AudioSource>();
                openSafeAudioSource.clip = openSafeClip;
                openSafeAudioSource.playOnAwake = false;
                openSafeAudioSource.volume = 0.7f;
                lootUI.openSafeAudio = openSafeAudioSource;
            }

            if (searchClip != null)
            {
                AudioSource searchAudioSource = lootUI.gameObject.AddComponent<AudioSource>();
                searchAudioSource.clip = searchClip;
                searchAudioSource.playOnAwake = false;
                searchAudioSource.volume = 0.4f;
                lootUI.searchAudio = searchAudioSource;
            }

            if (pickUpClip != null)
            {
                AudioSource pickUpAudioSource = lootUI.gameObject.AddComponent<AudioSource>();
                pickUpAudioSource.clip = pickUpClip;
                pickUpAudioSource.playOnAwake = false;
                pickUpAudioSource.volume = 0.7f;
                lootUI.pickUpAudio = pickUpAudioSource;
            }
        }

        // 搜寻并注入 InventorySystem 及背包UI与容器搜打 UI
        InventorySystem inventorySystem = player.GetComponent<InventorySystem>();
        // The inventory lives on the player; when missing, it is added at runtime.
        if (inventorySystem == null)
        {
            inventorySystem = player.gameObject.AddComponent<InventorySystem>();
        }

        // 加载简易帆布背包作为默认背包
        BackpackData normalBackpack = Resources.Load<BackpackData>("ScriptableObjects/Backpacks/简易帆布背包");

        // The default bag is assigned only when nothing is equipped; InventorySystem.Start later
        // calls LoadBackpack, which can still replace it with a saved backpack.
        if (inventorySystem.equippedBackpack == null && normalBackpack != null)
            inventorySystem.equippedBackpack = normalBackpack;

        // 背包UI
        BackpackUI backpackUI = activeCanvas.GetComponent<BackpackUI>();
        if (backpackUI != null)
        {
            // All backpack paths are under BackpackPanel except ItemSlotPrefab, which is taken
            // from the canvas root.
            backpackUI.backpackPanel = activeCanvas.Find("BackpackPanel")?.gameObject;
            backpackUI.closeButton = activeCanvas.Find("BackpackPanel/CloseButton")?.GetComponent<Button>();
            backpackUI.backpackIcon = activeCanvas.Find("BackpackPanel/BackpackInfo/BackpackIcon")?.GetComponent<Image>();
            backpackUI.backpackName = activeCanvas.Find("BackpackPanel/BackpackInfo/BackpackName")?.GetComponent<Text>();
            backpackUI.capacityText = activeCanvas.Find("BackpackPanel/BackpackInfo/CapacityText")?.GetComponent<Text>();
            backpackUI.capacityBar = activeCanvas.Find("BackpackPanel/BackpackInfo/CapacityBarBg/CapacityBar")?.GetComponent<Image>();
            backpackUI.itemListContainer = activeCanvas.Find("BackpackPanel/ItemScrollView/Content")?.GetComponent<RectTransform>();
            backpackUI.itemSlotPrefab = activeCanvas.Find("ItemSlotPrefab")?.gameObject;
            // The open button is wired only on mobile, from BackpackBtn under MobileControls.
            if (isMobile && mobileControls != null)
            {
                backpackUI.openButton = mobileControls.transform.Find("BackpackBtn")?.GetComponent<Button>();
            }
        }


        // 初始化 ItemDatabase 单例
        if (ItemDatabase.Instance == null)
        {
            // Loaded from Resources only when no instance exists yet, so a database already set
            // elsewhere is kept.
            ItemDatabase.Instance = Resources.Load<ItemDatabase>("ItemDatabase");
        }

        // 初始化并注入跨战区仓库系统 WarehouseSystem 及 仓库 UI
        if (Object.FindObjectOfType<WarehouseSystem>() == null)
        {
            // FindObjectOfType keeps this to one WarehouseSystem; a new one is created as its own
            // scene-root object, outside GameRoot.
            GameObject warehouseObj = new GameObject("WarehouseSystem");
            warehouseObj.AddComponent<WarehouseSystem>();
        }

        WarehouseUI warehouseUI = activeCanvas.GetComponent<WarehouseUI>();
        if (warehouseUI != null)
        {
            warehouseUI.warehousePanel = activeCanvas.Find("WarehousePanel")?.gameObject;
            warehouseUI.openButton = activeCanvas.Find("WarehouseButton")?.GetComponent<Button>();
            warehouseUI.closeButton = activeCanvas.Find("WarehousePanel/CloseButton")?.GetComponent<Button>();
            warehouseUI.gridContainer = activeCanvas.Find("WarehousePanel/GridContainer")?.GetComponent<RectTransform>();
            // The cell prefab is tried in three places in order: WarehousePanel/CellPrefab, then a
            // CellPrefab at the canvas root, then the first child of the loot grid.
            warehouseUI.cellPrefab = activeCanvas.Find("WarehousePanel/CellPrefab")?.gameObject;

            // 兼容仓库独立格子预制体（如果存在）
            if (warehouseUI.cellPrefab == null)
            {
                warehouseUI.cellPrefab = activeCanvas.Find("CellPrefab")?.gameObject;
            }

            // 如果仓库没有单独的格子预制体，则复用搜打物品格子的背景预制体
            if (warehouseUI.cellPrefab == null)
            {
                // The last fallback reuses an existing grid cell as the template, so it needs
                // ContainerLootPanel/GridContainer to have at least one child.
                Transform containerGrid = activeCanvas.Find("ContainerLootPanel/GridContainer");
                if (containerGrid != null && containerGrid.childCount > 0)
                {
                    warehouseUI.cellPrefab = containerGrid.GetChild(0).gameObject;
                }
            }

            // Warehouse items prefer ItemSlotPrefab, the slot the backpack uses, and fall back to
            // ItemSlotPrefab2, the one the loot panel uses.
            warehouseUI.itemSlotPrefab = activeCanvas.Find("ItemSlotPrefab")?.gameObject;
            if (warehouseUI.itemSlotPrefab == null)
            {
                warehouseUI.itemSlotPrefab = activeCanvas.Find("ItemSlotPrefab2")?.gameObject;
            }

            // 注入仓库取出音效
            AudioClip warehousePickUpClip = Resources.Load<AudioClip>("Audio/pick_up");
            // pick_up is loaded again for a separate AudioSource on the warehouse UI object, so
            // warehouse and loot pickups play from different sources.
            if (warehousePickUpClip != null)
            {
                AudioSource warehousePickUpAudioSource = warehouseUI.gameObject.AddComponent<AudioSource>();
                warehousePickUpAudioSource.clip = warehousePickUpClip;
                warehousePickUpAudioSource.playOnAwake = false;
                warehousePickUpAudioSource.volume = 0.7f;
                warehouseUI.pickUpAudio = warehousePickUpAudioSource;
            }

            // 注入仓库出售确认面板
            warehouseUI.sellPanel = activeCanvas.Find("WarehousePanel/SellPanel")?.gameObject;
            warehouseUI.sellItemIcon = activeCanvas.Find("WarehousePanel/SellPanel/SellItemIcon")?.GetComponent<Image>();
            warehouseUI.sellItemName = activeCanvas.Find("WarehousePanel/SellPanel/SellItemName")?.GetComponent<Text>();
            warehouseUI.sellItemValue = activeCanvas.Find("WarehousePanel/SellPanel/SellItemValue")?.GetComponent<Text>();
            warehouseUI.sellItemQty = activeCanvas.Find("WarehousePanel/SellPanel/SellItemQty")?.GetComponent<Text>();
            warehouseUI.sellOneButton = activeCanvas.Find("WarehousePanel/SellPanel/SellOneBtn")?.GetComponent<Button>();
            warehouseUI.sellAllButton = activeCanvas.Find("WarehousePanel/SellPanel/SellAllBtn")?.GetComponent<Button>();
            warehouseUI.cancelSellButton = activeCanvas.Find("WarehousePanel/SellPanel/CancelSellBtn")?.GetComponent<Button>();
        }

        // 搜打面板
        ContainerLootUI containerLootUI = activeCanvas.GetComponent<ContainerLootUI>();
        if (containerLootUI != null)
        {
            containerLootUI.containerPanel = activeCanvas.Find("ContainerLootPanel")?.gameObject;
            containerLootUI.closeButton = activeCanvas.Find("ContainerLootPanel/CloseButton")?.GetComponent<Button>();
            containerLootUI.gridContainer = activeCanvas.Find("ContainerLootPanel/GridContainer")?.GetComponent<RectTransform>();
            // The loot panel reads CellPrefab from the canvas root, which is also the warehouse's
            // second choice.
            containerLootUI.cellPrefab = activeCanvas.Find("CellPrefab")?.gameObject;
            // ItemSlotPrefab2 位于根 Canvas 下（非 GridContainer 子节点），按名称精确查找
            containerLootUI.itemSlotPrefab = activeCanvas.Find("ItemSlotPrefab2")?.gameObject;
            containerLootUI.statusText = activeCanvas.Find("ContainerLootPanel/StatusText")?.GetComponent<Text>();
        }

        // 逻辑组件注入
        Shooting shooting = player.GetComponentInChildren<Shooting>();
        // The gun is expected at Main Camera/Gun under the player; without it no shooting
        // references are set, even if Shooting exists.
        Transform gunTransform = player.transform.Find("Main Camera/Gun");
        if (shooting != null && gunTransform != null)
        {
            AudioSource shotAudioSource = gunTransform.GetComponent<AudioSource>();
            if (shotAudioSource == null)
            {
                shotAudioSource = gunTransform.gameObject.AddComponent<AudioSource>();
            }
            shotAudioSource.clip = shotSoundClip;
            shotAudioSource.playOnAwake = false;
            shooting.shotSound = shotAudioSource;
            shooting.bulletHoleMaterial = bulletHoleMat;
            shooting.ammoText = activeCanvas.Find("AmmoText")?.GetComponent<Text>();
            // The player starts with a full magazine, using magazineSize as already configured on
            // the component.
            shooting.currentAmmo = shooting.magazineSize;
        }

        // 菜单组件注入
        StartMenu startMenu = activeCanvas.GetComponent<StartMenu>();
        // StartMenu is added when absent so the menu fields below always have a target, even
        // though the menu itself was skipped.
        if (startMenu == null)
        {
            startMenu = activeCanvas.gameObject.AddComponent<StartMenu>();
        }

        Transform startPanelTrans = activeCanvas.Find("StartPanel");
        startMenu.startPanel = startPanelTrans?.gameObject;
        startMenu.startButton = startPanelTrans?.Find("StartButton")?.GetComponent<Button>();
        startMenu.clearCoinsButton = startPanelTrans?.Find("ClearCoinsButton")?.GetComponent<Button>();
        startMenu.menuMusic = bgmPlayer?.GetComponent<AudioSource>();
        startMenu.videoPlayer = startPanelTrans?.GetComponent<VideoPlayer>();
        // 注入战局中的 UI 引用
        startMenu.gameCoinText = activeCanvas.Find("CoinText")?.gameObject;
        // As with the player, StartMenu gets no mobile controls on PC, even if the prefab contains
        // them.
        startMenu.mobileControls = isMobile ? mobileControls?.gameObject : null;
        startMenu.healthBar = activeCanvas.Find("PlayerHealthBar")?.gameObject;
        startMenu.ammoText = activeCanvas.Find("AmmoText")?.gameObject;
        // No dev-info button is injected into StartMenu; the DevInfoController further down gets
        // its own open button.
        startMenu.devInfoButton = null;

        startMenu.confirmClearPanel = activeCanvas.Find("ConfirmClearPanel")?.gameObject;
        startMenu.confirmClearButton = activeCanvas.Find("ConfirmClearPanel/ConfirmBtn")?.GetComponent<Button>();
        startMenu.cancelClearButton = activeCanvas.Find("ConfirmClearPanel/CancelBtn")?.GetComponent<Button>();

        // 设置面板与移动端FPS设置注入
        startMenu.settingsButton = activeCanvas.Find("SettingsButton")?.GetComponent<Button>();
        startMenu.settingsPanel = activeCanvas.Find("SettingsPanel")?.gameObject;
        startMenu.settingsBackButton = activeCanvas.Find("SettingsPanel/BackButton")?.GetComponent<Button>();
        startMenu.fpsButton = activeCanvas.Find("SettingsPanel/FpsButton")?.GetComponent<Button>();
        startMenu.fpsButtonText = activeCanvas.Find("SettingsPanel/FpsButton/Text")?.GetComponent<Text>();
        startMenu.fpsDropdown = activeCanvas.Find("SettingsPanel/FpsDropdown")?.gameObject;
        startMenu.fpsConfirmPanel = activeCanvas.Find("SettingsPanel/FpsConfirmPanel")?.gameObject;
        startMenu.fpsApplyButton = activeCanvas.Find("SettingsPanel/FpsConfirmPanel/ApplyBtn")?.GetComponent<Button>();
        startMenu.fpsCancelButton = activeCanvas.Find("SettingsPanel/FpsConfirmPanel/CancelBtn")?.GetComponent<Button>();

        Transform fpsDropdownTrans = activeCanvas.Find("SettingsPanel/FpsDropdown");
        if (fpsDropdownTrans != null)
        {
            // Collects the Button on each direct child of FpsDropdown in child order and skips
            // children without one. Example: children A (Button), Label, B (Button) give the array
            // [A, B].
            System.Collections.Generic.List<Button> optionBtnsList = new System.Collections.Generic.List<Button>();
            for (int i = 0; i < fpsDropdownTrans.childCount; i++)
            {
                Button btn = fpsDropdownTrans.GetChild(i).GetComponent<Button>();
                if (btn != null) optionBtnsList.Add(btn);
            }
            startMenu.fpsOptionButtons = optionBtnsList.ToArray();
        }

        // 地图选择组件注入
        MapSelection mapSelection = activeCanvas.GetComponent<MapSelection>();
        if (mapSelection == null)
        {
            mapSelection = activeCanvas.gameObject.AddComponent<MapSelection>();
        }

        Transform mapSelectPanelTrans = startPanelTrans?.Find("MapSelectPanel");
        mapSelection.mapSelectPanel = mapSelectPanelTrans?.gameObject;
        // MapSelection receives the same StartButton as StartMenu.
        mapSelection.startButton = startPanelTrans?.Find("StartButton")?.GetComponent<Button>();
        mapSelection.confirmButton = mapSelectPanelTrans?.Find("ConfirmBtn")?.GetComponent<Button>();
        mapSelection.cancelButton = mapSelectPanelTrans?.Find("CancelBtn")?.GetComponent<Button>();

        System.Collections.Generic.List<Button> mapBtnsList = new System.Collections.Generic.List<Button>();
        if (mapSelectPanelTrans != null)
        {
            // Looks only for MapBtn_0 to MapBtn_2 and drops missing ones. Example: with MapBtn_1
            // absent, the array holds MapBtn_0 and MapBtn_2 at indices 0 and 1.
            for (int i = 0; i < 3; i++)
            {
                Button btn = mapSelectPanelTrans.Find("MapBtn_" + i)?.GetComponent<Button>();
                if (btn != null) mapBtnsList.Add(btn);
            }
        }
        // Always assigned; it is an empty array when MapSelectPanel is missing.
        mapSelection.mapButtons = mapBtnsList.ToArray();

        // 注入金币面板引用
        GameManager gm = gameManager.GetComponent<GameManager>();
        gm.coinText = activeCanvas.Find("CoinText")?.GetComponent<Text>();
        // The total-coin label is found under StartPanel, while the in-game coin label is at the
        // canvas root.
        gm.menuCoinText = startPanelTrans?.Find("TotalCoinText")?.GetComponent<Text>();

        // 注入传送门引用
        if (exitPortal != null)
        {
            // The prefab portal and the scene's static portal, found by name, both receive the
            // player Transform.
            exitPortal.GetComponent<ExitPortal>().player = player;
        }

        // 为场景中的静态传送门注入玩家引用
        GameObject staticPortal = GameObject.Find("ExitPortal_Static");
        if (staticPortal != null)
        {
            staticPortal.GetComponent<ExitPortal>().player = player;
        }

        // 注入移动端操作控件
        Transform inputManagerTrans = gameRoot.transform.Find("InputManager");
        // Prefers an InputManager child of GameRoot and otherwise uses any MobileInputManager in
        // the scene.
        MobileInputManager mobileInput = inputManagerTrans != null ? inputManagerTrans.GetComponent<MobileInputManager>() : null;
        
        // 如果未找到，可能是独立在场景根节点下的
        if (mobileInput == null)
        {
            mobileInput = Object.FindObjectOfType<MobileInputManager>();
        }

        // Mobile input is wired whenever MobileControls exists, even on PC, where the controls are
        // hidden right after.
        if (mobileInput != null && mobileControls != null)
        {
            Transform joyBg = mobileControls.transform.Find("Joystick/Background");
            Transform joyHandle = joyBg?.Find("Handle");
            mobileInput.joystickBg = joyBg?.GetComponent<RectTransform>();
            mobileInput.joystickHandle = joyHandle?.GetComponent<RectTransform>();
            mobileInput.sprintButton = mobileControls.transform.Find("SprintBtn")?.GetComponent<RectTransform>();
            mobileInput.jumpButton = mobileControls.transform.Find("JumpBtn")?.GetComponent<RectTransform>();
            mobileInput.fireButton = mobileControls.transform.Find("FireBtn")?.GetComponent<RectTransform>();
            mobileInput.reloadButton = mobileControls.transform.Find("ReloadBtn")?.GetComponent<RectTransform>();
            mobileInput.searchButton = mobileControls.transform.Find("SearchBtn")?.GetComponent<RectTransform>();

        }

        // 根据平台显示或隐藏移动端控件
        if (mobileControls != null)
        {
            mobileControls.gameObject.SetActive(isMobile);
        }

        // 注入开发者信息 UI 引用
        Transform devInfoControllerTrans = activeCanvas.Find("SettingsPanel/DevInfoController");
        if (devInfoControllerTrans != null)
        {
            DevInfoController devInfoController = devInfoControllerTrans.GetComponent<DevInfoController>();
            if (devInfoController != null)
            {
                devInfoController.infoPanel = activeCanvas.Find("SettingsPanel/DevInfoPanel")?.gameObject;
                devInfoController.openButton = activeCanvas.Find("SettingsPanel/DevInfoButton")?.GetComponent<Button>();
                devInfoController.closeButton = activeCanvas.Find("SettingsPanel/DevInfoPanel/CloseBtn")?.GetComponent<Button>();
            }
        }

        // 玩家生成位置
        if (player != null)
        {
            CharacterController cc = player.GetComponent<CharacterController>();
            if (cc != null)
            {
                // An enabled CharacterController can override a direct position change, so it is
                // disabled around the move and re-enabled afterwards.
                cc.enabled = false;
                player.position = spawnPosition;
                cc.enabled = true;
            }
            else
            {
                player.position = spawnPosition;
            }
        }

        // 传送门处理
        if (staticPortal != null)
        {
            staticPortal.GetComponent<ExitPortal>().player = player;
            // When a static portal exists, the prefab's ExitPortal is destroyed so only one exit
            // remains; otherwise the prefab portal is moved to exitPortalPosition.
            if (exitPortal != null)
            {
                Destroy(exitPortal.gameObject);
            }
        }
        else if (exitPortal != null)
        {
            exitPortal.position = exitPortalPosition;
        }

        // 刷新金币显示
        if (gm != null)
        {
            // Runs after coinText and menuCoinText are assigned, so the refresh happens with both
            // coin labels set.
            gm.RefreshTotalCoins();
        }

        // FPS 计数器回退（防止 FPSDisplay 没绑定）
        FPSDisplay fpsDisplay = activeCanvas.GetComponent<FPSDisplay>();
        // FPSDisplay is added when the canvas lacks one, and its text comes from FPSText at the
        // canvas root.
        if (fpsDisplay == null)
        {
            fpsDisplay = activeCanvas.gameObject.AddComponent<FPSDisplay>();
        }
        fpsDisplay.fpsText = activeCanvas.Find("FPSText")?.GetComponent<Text>();
    }
}
