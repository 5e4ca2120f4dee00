/*
 * Shows the WarehouseSystem stash as a grid and sells from it. Start hides both panels and hooks
 * up the buttons. Opening fades the panel in, marks a UI overlay as open, frees the cursor and
 * rebuilds the grid. Each cell copies the templates and fills in the icon, name, value and
 * quantity; clicking a cell stores that entry as selectedItem and opens the sell panel. Selling
 * goes through WarehouseSystem.SellItem, then the sell panel hides and the grid is rebuilt so the
 * quantities are current.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarehouseUI : MonoBehaviour
{
    [Header("仓库面板")]
    public GameObject warehousePanel;
    public Button openButton;
    public Button closeButton;

    [Header("网格设置")]
    public Transform gridContainer;
    public GameObject cellPrefab;
    public GameObject itemSlotPrefab;

    [Header("音效")]
    public AudioSource pickUpAudio;     // 取出/出售声

    [Header("出售确认面板")]
    public GameObject sellPanel;
    public Image sellItemIcon;
    public Text sellItemName;
    public Text sellItemValue;
    public Text sellItemQty;
    public Button sellOneButton;
    public Button sellAllButton;
    public Button cancelSellButton;

    /// <summary>
    /// The entry the sell panel acts on. It is cleared whenever the panel hides, so the sell
    /// buttons do nothing until a cell is clicked again.
    /// </summary>
    private InventorySystem.InventoryItem selectedItem;

    void Start()
    {
        if (warehousePanel != null)
            warehousePanel.SetActive(false);
        if (sellPanel != null)
            sellPanel.SetActive(false);

        if (openButton != null)
            openButton.onClick.AddListener(OpenWarehouse);
        if (closeButton != null)
            closeButton.onClick.AddListener(CloseWarehouse);
        if (sellOneButton != null)
            sellOneButton.onClick.AddListener(() => SellSelected(false));
        if (sellAllButton != null)
            sellAllButton.onClick.AddListener(() => SellSelected(true));
        if (cancelSellButton != null)
            cancelSellButton.onClick.AddListener(HideSellPanel);
    }

    public void OpenWarehouse()
    {
        if (warehousePanel == null) return;

        // UIFade and CanvasGroup are added on first open if missing, and the fade is given the
        // group.
        UIFade fade = warehousePanel.GetComponent<UIFade>();
        if (fade == null)
            fade = warehousePanel.AddComponent<UIFade>();

        CanvasGroup cg = warehousePanel.GetComponent<CanvasGroup>();
        if (cg == null) cg = warehousePanel.AddComponent<CanvasGroup>();
        fade.canvasGroup = cg;

        warehousePanel.SetActive(true);
        fade.FadeIn(null);

        PlayerController.IsUIOverlayOpen = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        RefreshUI();
    }

    public void CloseWarehouse()
    {
        if (warehousePanel == null) return;

        // The sell panel is hidden first, so a pending sale is dropped.
        HideSellPanel();
        UIFade fade = warehousePanel.GetComponent<UIFade>();
        if (fade != null)
            fade.FadeOut(null);
        else
            warehousePanel.SetActive(false);

        PlayerController.IsUIOverlayOpen = false;
        // The cursor is relocked and hidden only once the game has started; before that it stays
        // free.
        bool locked = StartMenu.IsGameStarted;
        Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !locked;
    }

    public void RefreshUI()
    {
        WarehouseSystem warehouse = WarehouseSystem.Instance;
        if (warehouse == null || gridContainer == null || cellPrefab == null || itemSlotPrefab == null) return;

        // 清除旧格子
        for (int i = gridContainer.childCount - 1; i >= 0; i--)
            Destroy(gridContainer.GetChild(i).gameObject);

        // 每种物资一个格子
        foreach (var item in warehouse.items)
        {
            GameObject cell = Instantiate(cellPrefab, gridContainer);
            // The templates are inactive, so each copy is activated.
            cell.SetActive(true);
            GameObject slot = Instantiate(itemSlotPrefab, cell.transform);
            slot.SetActive(true);

            // Each missing child is skipped, so a slot without Name, Value or Qty still shows
            // whatever parts it has.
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
            // The quantity shows as, e.g., "x3".
            if (qtyText != null) qtyText.text = $"x{item.quantity}";

            // 点击格子弹出出售确认
            Button btn = slot.GetComponent<Button>();
            // The slot template from Scenes has no Button, so one is added to each copy.
            if (btn == null) btn = slot.AddComponent<Button>();
            // Each listener captures its own entry.
            var selected = item;
            btn.onClick.AddListener(() => ShowSellPanel(selected));
        }
    }

    void ShowSellPanel(InventorySystem.InventoryItem item)
    {
        if (sellPanel == null) return;
        selectedItem = item;
        sellPanel.SetActive(true);

        if (sellItemIcon != null) sellItemIcon.sprite = item.data.icon;
        if (sellItemName != null) sellItemName.text = item.data.itemName;
        if (sellItemValue != null) sellItemValue.text = item.data.value.ToString();
        if (sellItemQty != null) sellItemQty.text = $"x{item.quantity}";
    }

    void SellSelected(bool all)
    {
        WarehouseSystem warehouse = WarehouseSystem.Instance;
        if (warehouse == null || selectedItem == null) return;

        // Sell all passes the entry's whole quantity, e.g. 5, and otherwise 1 is sold. The sound
        // plays only when SellItem succeeds.
        if (warehouse.SellItem(selectedItem.data, all ? selectedItem.quantity : 1))
        {
            if (pickUpAudio != null)
                pickUpAudio.PlayOneShot(pickUpAudio.clip);
        }

        // The panel closes and the grid rebuilds even when the sale failed.
        HideSellPanel();
        RefreshUI();
    }

    void HideSellPanel()
    {
        selectedItem = null;
        if (sellPanel != null)
            sellPanel.SetActive(false);
    }
}
