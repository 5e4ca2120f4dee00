/*
 * Runs the map-choice popup. The start button opens the panel, and each map button records its
 * index and recolors the buttons. Confirm either hands off to StartMenu's search flow or loads a
 * known scene directly. Only the canvas that matches the current platform keeps this component
 * running, so duplicate canvases do not both wire up listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// ================================================================
//  MapSelection — 地图选择面板
// ================================================================
public class MapSelection : MonoBehaviour
{
    public GameObject mapSelectPanel;
    public Button[] mapButtons;
    public Button confirmButton;
    public Button cancelButton;
    public Button startButton;  // StartGame 按钮，用于弹出选择窗口

    private int selectedMap = 0;
    private string[] mapSceneNames = new string[] { "SampleScene", "Map_v1", "Example_01" };

    void Start()
    {
        if (PlatformUIManager.Instance != null)
        {
            // On mobile the component stays on for objects named Canvas_Mobile or Canvas, and on
            // PC only for Canvas_PC. When the scene has no PlatformUIManager this check is skipped
            // and every copy stays enabled.
            bool shouldEnable = (PlatformUIManager.IsMobile && (gameObject.name == "Canvas_Mobile" || gameObject.name == "Canvas")) ||
                                (!PlatformUIManager.IsMobile && gameObject.name == "Canvas_PC");
            if (!shouldEnable)
            {
                enabled = false;
                return;
            }
        }
        if (mapSelectPanel != null) mapSelectPanel.SetActive(false);
        if (startButton != null) startButton.onClick.AddListener(ShowMapSelect);
        if (confirmButton != null) confirmButton.onClick.AddListener(ConfirmSelection);
        if (cancelButton != null) cancelButton.onClick.AddListener(CancelSelection);

        for (int i = 0; i < mapButtons.Length; i++)
        {
            // Copies the loop variable so that each lambda captures its own index instead of the
            // final value of i.
            int index = i;
            if (mapButtons[i] != null)
                mapButtons[i].onClick.AddListener(() => SelectMap(index));
        }

        UpdateButtonColors();
    }

    void ShowMapSelect()
    {
        if (mapSelectPanel != null) mapSelectPanel.SetActive(true);
    }

    void CancelSelection()
    {
        if (mapSelectPanel != null) mapSelectPanel.SetActive(false);
    }

    void SelectMap(int index)
    {
        selectedMap = index;
        UpdateButtonColors();
    }

    void ConfirmSelection()
    {
        if (mapSelectPanel != null) mapSelectPanel.SetActive(false);

        // Index 0 is the search entry, so it goes through StartMenu.StartGame instead of a scene
        // name. If no StartMenu is found, nothing happens after the panel closes.
        if (selectedMap == 0)
        {
            // 选择"寻找地图"按钮，走搜索流程
            StartMenu sm = FindObjectOfType<StartMenu>();
            if (sm != null)
                sm.StartGame();
        }
        else
        {
            // 已知地图，直接加载
            StartMenu.SkipMenu = true;
            // Uses the button position as the index into mapSceneNames, so button 2 loads
            // Example_01. SkipMenu is set before the load so it is already true when the new scene
            // starts.
            SceneManager.LoadScene(mapSceneNames[selectedMap]);
        }
    }

    void UpdateButtonColors()
    {
        for (int i = 0; i < mapButtons.Length; i++)
        {
            if (mapButtons[i] == null) continue;
            Image img = mapButtons[i].GetComponent<Image>();
            if (img == null) continue;
            // The selected button turns opaque green and the others become a dim, translucent
            // grey.
            img.color = (i == selectedMap) ? new Color(0.2f, 0.8f, 0.3f, 1f) : new Color(0.3f, 0.3f, 0.3f, 0.8f);
        }
    }
}
