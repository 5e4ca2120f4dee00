/*
 * Shows the equipped backpack and the items it holds in a panel that the Tab key or the two
 * buttons open and close. Opening fades the panel in, sets the shared UI-overlay flag, frees the
 * cursor and rebuilds the item list from InventorySystem.Instance. Closing fades the panel out,
 * clears the flag and sets the cursor according to whether the game has started. Other code calls
 * RefreshUI to redraw the panel after the inventory changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackpackUI : MonoBehaviour
{
    public GameObject backpackPanel;
    public Button openButton;
    public Button closeButton;

    [Header("背包信息")]
    public Image backpackIcon;
    public Text backpackName;
    public Text capacityText;
    public Image capacityBar;

    [Header("物品列表")]
    public Transform itemListContainer;
    public GameObject itemSlotPrefab;

    /// <summary>
    /// Tracks whether the panel was last opened or closed, so Tab can toggle it. The buttons keep
    /// it in step because they call the same two methods.
    /// </summary>
    private bool isOpen = false;

    void Start()
    {
        if (backpackPanel != null)
            backpackPanel.SetActive(false);

        if (openButton != null)
            openButton.onClick.AddListener(OpenBackpack);

        if (closeButton != null)
            closeButton.onClick.AddListener(CloseBackpack);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (isOpen)
                CloseBackpack();
            else
                OpenBackpack();
        }
    }

    public void OpenBackpack()
    {
        if (backpackPanel == null) return;

        // 先更新状态，再播放淡入动画
        isOpen = true;

        // The fade and its CanvasGroup are added on first open when the panel lacks them. Later
        // opens reuse the same components.
        UIFade fade = backpackPanel.GetComponent<UIFade>();
        if (fade == null)
            fade = backpackPanel.AddComponent<UIFade>();

        // The CanvasGroup must exist before it is handed to the fade component on the next step.
        if (backpackPanel.GetComponent<CanvasGroup>() == null)
            backpackPanel.AddComponent<CanvasGroup>();

        fade.canvasGroup = backpackPanel.GetComponent<CanvasGroup>();

        // The panel is activated before the fade starts, because the fade acts on the panel's
        // CanvasGroup.
        backpackPanel.SetActive(true);
        fade.FadeIn(null);

        PlayerController.IsUIOverlayOpen = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // The list is rebuilt on every open, so it matches the inventory at that moment even if it
        // changed while the panel was closed.
        RefreshUI();
    }

    public void CloseBackpack()
    {
        if (backpackPanel == null) return;

        isOpen = false;

        // If the panel was never opened, no UIFade has been added yet, so the panel is simply
        // deactivated.
        UIFade fade = backpackPanel.GetComponent<UIFade>();
        if (fade != null)
            fade.FadeOut(null);
        else
            backpackPanel.SetActive(false);

        PlayerController.IsUIOverlayOpen = false;
        // During play the cursor returns to locked, hidden mouse-look mode. Before the game starts
        // it stays free, so menus remain usable.
        if (StartMenu.IsGameStarted)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    public void RefreshUI()
    {
        InventorySystem inv = InventorySystem.Instance;
        // Without an inventory instance nothing is updated, and the panel keeps whatever it showed
        // before.
        if (inv == null) return;

        // 更新背包信息
        if (inv.equippedBackpack != null)
        {
            if (backpackIcon != null)
                backpackIcon.sprite = inv.equippedBackpack.icon;
            if (backpackName != null)
                backpackName.text = inv.equippedBackpack.backpackName;
        }

        // 更新空间
        int used = inv.UsedCapacity;
        int max = inv.MaxCapacity;

        if (capacityText != null)
            capacityText.text = $"{used} / {max}";

        // The fill is the used fraction of capacity, for example 30 used of 100 gives 0.3. A zero
        // maximum shows an empty bar instead of dividing by zero.
        if (capacityBar != null)
            capacityBar.fillAmount = max > 0 ? (float)used / max : 0f;

        // 清除旧物品显示
        if (itemListContainer != null)
        {
            // Old slots are destroyed from the last child back to the first. Destroy only takes
            // effect at the end of the frame, so the old slots still count as children during this
            // frame.
            for (int i = itemListContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(itemListContainer.GetChild(i).gameObject);
            }
        }

        // 显示背包内物品
        if (itemSlotPrefab != null && itemListContainer != null)
        {
            // One slot is created for each inventory entry, and its quantity appears as a label,
            // for example "x3".
            foreach (var item in inv.backpack)
            {
                GameObject slot = Instantiate(itemSlotPrefab, itemListContainer);
                slot.SetActive(true);

                // Slot parts are found by child name. Any part the prefab lacks is skipped, and
                // the rest of the slot is still filled.
                Image icon = slot.transform.Find("Icon")?.GetComponent<Image>();
                if (icon != null) icon.sprite = item.data.icon;

                Text nameText = slot.transform.Find("Name")?.GetComponent<Text>();
                if (nameText != null)
                {
                    nameText.text = item.data.itemName;
                    nameText.color = item.data.GetRarityColor();
                }

                Text valueText = slot.transform.Find("Value")?.GetComponent<Text>();
                if (valueText != null) valueText.text = item.data.value.ToString();

                Text qtyText = slot.transform.Find("Qty")?.GetComponent<Text>();
                if (qtyText != null) qtyText.text = $"x{item.quantity}";
            }
        }
    }
}
