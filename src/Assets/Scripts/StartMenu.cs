/*
 * Runs the start menu and the switch into play. Start binds every button, then lets only the
 * canvas that matches the platform stay active. After that it either goes straight into play when
 * SkipMenu is set, or pauses time, frees the cursor and shows the menu-only UI. StartGame reverses
 * this, and ReturnToMenu reloads the scene so that Start runs again. The settings panel holds a
 * frame-rate picker: an option button stages a value, and a confirm panel applies or drops it. An
 * applied value persists under the TargetFPS preference key, which Start and StartGame read back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class StartMenu : MonoBehaviour
{
    /// <summary>
    /// These flags are static, so they outlive scene reloads; Shooting and Target do nothing until
    /// IsGameStarted is true.
    /// </summary>
    public static bool IsGameStarted = false;
    public static bool SkipMenu = false;

    public GameObject startPanel;
    public Button startButton;
    public Button clearCoinsButton;
    public AudioSource menuMusic;
    public VideoPlayer videoPlayer;
    public GameObject gameCoinText;
    public GameObject mobileControls;
    public GameObject healthBar;
    public GameObject ammoText;
    public GameObject devInfoButton;
    public GameObject confirmClearPanel;
    public Button confirmClearButton;
    public Button cancelClearButton;
    public Button settingsButton;
    public GameObject settingsPanel;
    public Button settingsBackButton;

    [Header("FPS Settings")]
    public Button fpsButton;
    public GameObject fpsDropdown;
    public Button[] fpsOptionButtons;
    public GameObject fpsConfirmPanel;
    public Button fpsApplyButton;
    public Button fpsCancelButton;
    public Text fpsButtonText;

    private int pendingFps = -1;
    /// <summary>
    /// Option button i selects fpsOptions[i], so fpsOptionButtons may hold at most nine entries; -1
    /// is Unity's default target frame rate and is shown as a text label rather than a number.
    /// </summary>
    private int[] fpsOptions = { 30, 45, 60, 90, 120, 144, 165, 240, -1 };
    private int currentFps = -1;

    void Start()
    {
        // Listeners are bound before the canvas check, so a canvas that turns itself off below
        // still has them attached.
        BindAllEvents();

        if (PlatformUIManager.Instance != null)
        {
            // The check goes by object name: Canvas_Mobile and plain Canvas count on mobile, and
            // Canvas_PC counts elsewhere. Any other instance turns itself off, but only when a
            // PlatformUIManager exists.
            bool isMobileInstance = PlatformUIManager.IsMobile && gameObject.name == "Canvas_Mobile";
            bool isPCInstance = !PlatformUIManager.IsMobile && gameObject.name == "Canvas_PC";
            if (PlatformUIManager.IsMobile && gameObject.name == "Canvas")
                isMobileInstance = true;

            if (!isMobileInstance && !isPCInstance)
            {
                gameObject.SetActive(false);
                return;
            }
        }

        // SkipMenu is cleared before use, so only one scene load skips the menu.
        if (SkipMenu)
        {
            SkipMenu = false;
            StartGame();
            return;
        }

        IsGameStarted = false;
        // A time scale of 0 pauses scaled-time gameplay behind the menu; UIFade uses unscaled
        // time, so panel fades still play.
        Time.timeScale = 0f;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        if (startPanel != null)
            startPanel.SetActive(true);
        if (gameCoinText != null)
            gameCoinText.SetActive(false);
        if (mobileControls != null)
            mobileControls.SetActive(false);
        if (devInfoButton != null)
            devInfoButton.SetActive(true);
        if (settingsButton != null)
            settingsButton.gameObject.SetActive(true);
        if (settingsPanel != null)
            settingsPanel.SetActive(false);
        if (menuMusic != null)
            menuMusic.Play();
        if (healthBar != null)
            healthBar.SetActive(false);
        if (ammoText != null)
            ammoText.SetActive(false);
        Application.targetFrameRate = PlayerPrefs.GetInt("TargetFPS", -1);
        // While vSync is on, Unity ignores targetFrameRate on most platforms, so vSync is turned
        // off here and wherever the rate is set.
        QualitySettings.vSyncCount = 0;
        if (videoPlayer != null)
            videoPlayer.Play();

        currentFps = PlayerPrefs.GetInt("TargetFPS", -1);
        UpdateFpsButtonText();

        GameManager gm = FindObjectOfType<GameManager>();
        if (gm != null)
            gm.RefreshTotalCoins();
    }

    void ToggleFpsDropdown()
    {
        if (fpsDropdown != null)
            fpsDropdown.SetActive(!fpsDropdown.activeSelf);
    }

    void SelectFps(int index)
    {
        // The choice is only staged; nothing changes until ApplyFps runs.
        pendingFps = fpsOptions[index];
        if (fpsDropdown != null)
            fpsDropdown.SetActive(false);
        if (fpsConfirmPanel != null)
            fpsConfirmPanel.SetActive(true);
    }

    void ApplyFps()
    {
        currentFps = pendingFps;
        PlayerPrefs.SetInt("TargetFPS", currentFps);
        // Saving at once keeps the choice even if the app quits before the preferences would
        // otherwise be written.
        PlayerPrefs.Save();
        Application.targetFrameRate = currentFps;
        QualitySettings.vSyncCount = 0;
        UpdateFpsButtonText();
        if (fpsConfirmPanel != null)
            fpsConfirmPanel.SetActive(false);
    }

    void CancelFps()
    {
        // Drops the staged value by restoring the applied one.
        pendingFps = currentFps;
        if (fpsConfirmPanel != null)
            fpsConfirmPanel.SetActive(false);
    }

    void UpdateFpsButtonText()
    {
        if (fpsButtonText != null)
        {
            fpsButtonText.text = "帧率: " + (currentFps == -1 ? "无限制" : currentFps.ToString());
        }
    }

    void BindAllEvents()
    {
        if (startButton != null)
            startButton.onClick.AddListener(OnStartButtonClicked);
        if (clearCoinsButton != null)
            clearCoinsButton.onClick.AddListener(ShowConfirmClear);
        if (confirmClearButton != null)
            confirmClearButton.onClick.AddListener(ClearCoins);
        if (cancelClearButton != null)
            cancelClearButton.onClick.AddListener(HideConfirmClear);
        if (settingsButton != null)
            settingsButton.onClick.AddListener(ShowSettings);
        if (settingsBackButton != null)
            settingsBackButton.onClick.AddListener(HideSettings);

        if (fpsButton != null)
            fpsButton.onClick.AddListener(ToggleFpsDropdown);
        if (fpsDropdown != null)
            fpsDropdown.SetActive(false);
        if (fpsConfirmPanel != null)
            fpsConfirmPanel.SetActive(false);
        if (fpsOptionButtons != null)
        {
            for (int i = 0; i < fpsOptionButtons.Length; i++)
            {
                // A fresh local on each pass gives each lambda its own index; capturing i directly
                // would make every button read the loop's final value, one past the end of the
                // array.
                int index = i;
                if (fpsOptionButtons[i] != null)
                    fpsOptionButtons[i].onClick.AddListener(() => SelectFps(index));
            }
        }
        if (fpsApplyButton != null)
            fpsApplyButton.onClick.AddListener(ApplyFps);
        if (fpsCancelButton != null)
            fpsCancelButton.onClick.AddListener(CancelFps);
    }

    void ShowConfirmClear()
    {
        if (confirmClearPanel != null)
            confirmClearPanel.SetActive(true);
    }

    void HideConfirmClear()
    {
        if (confirmClearPanel != null)
            confirmClearPanel.SetActive(false);
    }

    void ShowSettings()
    {
        if (settingsPanel != null)
        {
            // The fade component and a CanvasGroup are added the first time the panel opens, if it
            // lacks them.
            UIFade uiFade = settingsPanel.GetComponent<UIFade>();
            if (uiFade == null)
                uiFade = settingsPanel.AddComponent<UIFade>();

            if (settingsPanel.GetComponent<CanvasGroup>() == null)
                settingsPanel.AddComponent<CanvasGroup>();
            uiFade.canvasGroup = settingsPanel.GetComponent<CanvasGroup>();

            settingsPanel.SetActive(true);
            uiFade.FadeIn();
        }
    }

    void HideSettings()
    {
        if (settingsPanel != null)
        {
            UIFade uiFade = settingsPanel.GetComponent<UIFade>();
            // FadeOut deactivates the panel when its fade ends; without a UIFade the panel is
            // hidden at once.
            if (uiFade != null)
                uiFade.FadeOut();
            else
                settingsPanel.SetActive(false);
        }

        // The FPS dropdown and confirm panel are closed as well, which leaves any staged choice
        // unapplied.
        if (fpsDropdown != null)
            fpsDropdown.SetActive(false);
        if (fpsConfirmPanel != null)
            fpsConfirmPanel.SetActive(false);
    }

    void ClearCoins()
    {
        GameManager gm = FindObjectOfType<GameManager>();
        if (gm != null)
            gm.ClearTotalCoins();
        if (confirmClearPanel != null)
            confirmClearPanel.SetActive(false);
    }

    void OnStartButtonClicked()
    {
    }

    public void StartGame()
    {
        IsGameStarted = true;
        // Restores normal time and locks and hides the cursor for play; the mobile controls show
        // only on mobile.
        Time.timeScale = 1f;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        Application.targetFrameRate = PlayerPrefs.GetInt("TargetFPS", -1);
        QualitySettings.vSyncCount = 0;
        if (menuMusic != null)
            menuMusic.Stop();
        if (videoPlayer != null)
            videoPlayer.Stop();
        if (startPanel != null)
            startPanel.SetActive(false);
        if (gameCoinText != null)
            gameCoinText.SetActive(true);
        if (healthBar != null)
            healthBar.SetActive(true);
        if (ammoText != null)
            ammoText.SetActive(true);
        if (mobileControls != null)
            mobileControls.SetActive(PlatformUIManager.IsMobile);
        if (devInfoButton != null)
            devInfoButton.SetActive(false);
        if (settingsButton != null)
            settingsButton.gameObject.SetActive(false);
        if (settingsPanel != null)
            settingsPanel.SetActive(false);
    }

    public void ReturnToMenu(bool commitCoins = true)
    {
        SkipMenu = false;
        IsGameStarted = false;
        // SkipMenu is cleared first so the reloaded scene's Start shows the menu again.
        SceneManager.LoadScene("SampleScene");
    }
}
