/*
 * Runs the loot panel for a searchable container. OpenContainer fills a column-by-row grid with
 * randomly chosen items and hides them until a coroutine reveals one each second. Clicking a
 * revealed item moves one unit of it into the inventory. Grid occupancy, cell objects and placed
 * items are shared between the open, place, reveal and pick-up steps. Reopening the same container
 * keeps its rolled loot, including items already taken.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ContainerLootUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance wins.
    /// </summary>
    public static ContainerLootUI Instance;

    [Header("容器面板")]
    public GameObject containerPanel;
    public Button closeButton;

    [Header("网格设置")]
    public Transform gridContainer;
    public GameObject cellPrefab;
    public GameObject itemSlotPrefab;
    public int gridColumns = 8;
    public int gridRows = 6;
    public float cellSize = 90f;

    [Header("提示")]
    public Text statusText;

    [Header("音效")]
    public AudioSource openSafeAudio;   // 开箱声
    public AudioSource searchAudio;     // 搜索声（循环）
    public AudioSource pickUpAudio;     // 拾取声

    /// <summary>
    /// Indexed [x, y] with size gridColumns by gridRows, and rebuilt empty on every fresh roll.
    /// </summary>
    private bool[,] gridOccupied;
    private List<GameObject> gridCells = new List<GameObject>();
    private List<PlacedItem> placedItems = new List<PlacedItem>();
    /// <summary>
    /// Remembers which container's loot the grid holds, so reopening the same container skips the
    /// re-roll.
    /// </summary>
    private SearchableContainer currentContainer;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (containerPanel != null)
            containerPanel.SetActive(false);

        if (closeButton != null)
            closeButton.onClick.AddListener(CloseContainer);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            CloseContainer();
    }

    /// <summary>
    /// Fades the panel in and frees the cursor on every call. It clears and regenerates the grid
    /// only when a different container is opened, or when the last roll placed nothing.
    /// </summary>
    public void OpenContainer(SearchableContainer container)
    {
        if (containerPanel == null) return;

        UIFade fade = containerPanel.GetComponent<UIFade>();
        if (fade == null)
            fade = containerPanel.AddComponent<UIFade>();

        CanvasGroup cg = containerPanel.GetComponent<CanvasGroup>();
        if (cg == null) cg = containerPanel.AddComponent<CanvasGroup>();
        fade.canvasGroup = cg;

        containerPanel.SetActive(true);
        fade.FadeIn(null);

        PlayerController.IsUIOverlayOpen = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // 如果是同一个容器且已经有物品面板，直接显示不刷新
        if (currentContainer == container && placedItems.Count > 0)
            return;

        // A container whose roll placed no items gets a new roll each time it is opened.
        currentContainer = container;

        // 播放开箱音效
        if (openSafeAudio != null)
            openSafeAudio.PlayOneShot(openSafeAudio.clip);

        ClearGrid();
        placedItems.Clear();
        gridOccupied = new bool[gridColumns, gridRows];
        gridCells.Clear();

        // 创建格子
        for (int i = 0; i < gridColumns * gridRows; i++)
        {
            // Cells are created in row-major order, so PlaceItem finds column x, row y at index y
            // * gridColumns + x. With 8 columns, column 2 of row 1 is index 10.
            if (cellPrefab != null)
            {
                GameObject cell = Instantiate(cellPrefab, gridContainer);
                cell.SetActive(true);
                gridCells.Add(cell);
            }
        }

        // 生成容器物品
        ItemData[] items = container.itemPool;
        // A container with no item pool draws from every item in the database.
        if (items == null || items.Length == 0)
        {
            ItemDatabase db = ItemDatabase.Instance;
            if (db != null)
                items = db.allItems.ToArray();
        }

        if (items != null && items.Length > 0)
        {
            // The integer Random.Range excludes its upper bound, so the +1 lets maxItems itself be
            // rolled. A range of 2 to 4 yields 2, 3 or 4 picks. Picks can repeat, and any item
            // that finds no free space is dropped without notice.
            int count = Random.Range(container.minItems, container.maxItems + 1);
            for (int i = 0; i < count; i++)
            {
                ItemData item = items[Random.Range(0, items.Length)];
                PlaceItem(item);
            }
        }

        // 逐个显示物品（类似开箱效果）
        StartCoroutine(RevealSequence());
    }

    /// <summary>
    /// First-fit placement scans rows from the top and each row from the left, and takes the first
    /// spot whose w by h cells are all free. In an empty 8 by 6 grid, a 2 by 1 item lands at (0,0)
    /// and the next one at (2,0). An item wider or taller than the grid gets no loop iterations and
    /// returns false.
    /// </summary>
    bool PlaceItem(ItemData item)
    {
        int w = item.gridWidth;
        int h = item.gridHeight;

        for (int y = 0; y <= gridRows - h; y++)
        {
            for (int x = 0; x <= gridColumns - w; x++)
            {
                if (CanPlace(x, y, w, h))
                {
                    for (int dy = 0; dy < h; dy++)
                        for (int dx = 0; dx < w; dx++)
                            gridOccupied[x + dx, y + dy] = true;

                    // 显示在对应格子内
                    int cellIndex = y * gridColumns + x;
                    // The slot is parented to the item's top-left anchor cell. Its cellIndex is
                    // recorded for that cell.
                    GameObject cellObj = gridCells[cellIndex];

                    GameObject slotObj = Instantiate(itemSlotPrefab, cellObj.transform);
                    slotObj.SetActive(false); // 先隐藏，等搜索完成后显示

                    RectTransform rect = slotObj.GetComponent<RectTransform>();
                    if (rect != null)
                    {
                        rect.anchorMin = new Vector2(0.5f, 0.5f);
                        rect.anchorMax = new Vector2(0.5f, 0.5f);
                        rect.pivot = new Vector2(0.5f, 0.5f);
                        rect.anchoredPosition = Vector2.zero;
                        // The slot is centred on the anchor cell and sized to cover its full
                        // footprint. A 2 by 1 item with 90-unit cells becomes 180 by 90.
                        rect.sizeDelta = new Vector2(cellSize * w, cellSize * h);
                    }

                    Image icon = slotObj.transform.Find("Icon")?.GetComponent<Image>();
                    if (icon != null) icon.sprite = item.icon;

                    // 保存物品状态，不销毁（可拾取）
                    PlacedItem placed = new PlacedItem
                    {
                        data = item,
                        slot = slotObj,
                        cellIndex = cellIndex,
                        revealed = false,
                        pickedUp = false
                    };

                    // 给物品槽添加点击拾取功能
                    Button btn = slotObj.GetComponent<Button>();
                    if (btn == null) btn = slotObj.AddComponent<Button>();
                    btn.onClick.RemoveAllListeners();
                    // The listener captures this PlacedItem, so a click marks exactly this
                    // instance as picked up.
                    btn.onClick.AddListener(() => PickUpItem(placed));
                    placedItems.Add(placed);

                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only called with x and y limited so that the whole w by h block lies inside the grid.
    /// </summary>
    bool CanPlace(int x, int y, int w, int h)
    {
        for (int dx = 0; dx < w; dx++)
            for (int dy = 0; dy < h; dy++)
                if (gridOccupied[x + dx, y + dy])
                    return false;
        return true;
    }

    /// <summary>
    /// Reveals the placed items in placement order, one per second, so five items take about five
    /// seconds. The looping search sound plays for that whole time, and the status text tracks
    /// progress.
    /// </summary>
    System.Collections.IEnumerator RevealSequence()
    {
        if (statusText != null)
            statusText.text = "搜索中...";

        // 开始搜索音效（循环）
        if (searchAudio != null && !searchAudio.isPlaying)
        {
            searchAudio.loop = true;
            searchAudio.Play();
        }

        foreach (var item in placedItems)
        {
            yield return new WaitForSeconds(1f);
            item.revealed = true;
            item.slot.SetActive(true);
        }

        if (statusText != null)
            statusText.text = "搜索完成";

        // 搜索完成，停止搜索音效
        if (searchAudio != null && searchAudio.isPlaying)
            searchAudio.Stop();
    }

    void PickUpItem(PlacedItem placed)
    {
        // Guards against a second click on a slot that has already been taken.
        if (placed.pickedUp) return;

        InventorySystem inv = InventorySystem.Instance;
        if (inv == null) return;

        // When the inventory refuses the item, the slot stays visible so it can be taken later,
        // and only the status text changes.
        if (inv.AddItem(placed.data, 1))
        {
            placed.pickedUp = true;
            placed.slot.SetActive(false); // 拾取后隐藏格子

            // 播放拾取音效
            if (pickUpAudio != null)
                pickUpAudio.PlayOneShot(pickUpAudio.clip);

            // Refreshes the backpack panel if one exists in the scene, so its list and capacity
            // bar reflect the pickup.
            BackpackUI backpackUI = Object.FindObjectOfType<BackpackUI>();
            if (backpackUI != null)
                backpackUI.RefreshUI();
        }
        else
        {
            if (statusText != null)
                statusText.text = "背包已满！";
        }
    }

    /// <summary>
    /// Destroys every child of the grid container, cells and their item slots together.
    /// </summary>
    void ClearGrid()
    {
        if (gridContainer == null) return;
        for (int i = gridContainer.childCount - 1; i >= 0; i--)
        {
            Destroy(gridContainer.GetChild(i).gameObject);
        }
        gridCells.Clear();
    }

    public void CloseContainer()
    {
        if (containerPanel == null) return;
        // The panel is hidden at once, without the fade used when opening. The rolled loot stays
        // in memory for the next open.
        containerPanel.SetActive(false);

        // 关闭时停止搜索音效
        if (searchAudio != null && searchAudio.isPlaying)
            searchAudio.Stop();

        PlayerController.IsUIOverlayOpen = false;
        // Unlike BackpackUI, closing before the game has started leaves the cursor as it is.
        if (StartMenu.IsGameStarted)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    // 容器内部物品状态
    private class PlacedItem
    {
        /// <summary>
        /// PlacedItem is a class, so placedItems, the click handler and the reveal loop all share
        /// one instance per item.
        /// </summary>
        public ItemData data;
        public GameObject slot;
        public int cellIndex;
        public bool revealed;
        public bool pickedUp;
    }
}
