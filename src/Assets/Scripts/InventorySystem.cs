/*
 * Keeps the player's carried items as a list of item-and-quantity entries, limited by a capacity
 * budget from the equipped BackpackData, and stores both in PlayerPrefs. Awake publishes the
 * component through the static Instance and makes sure ItemDatabase is loaded, because
 * LoadBackpack needs it to turn saved names back into assets. Start picks a default bag if none is
 * set and then loads saved state. Capacity is checked only by AddItem; loading restores saved
 * quantities without checking them.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventorySystem : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; when several instances exist, the one that woke last is stored.
    /// </summary>
    public static InventorySystem Instance;

    // 当前装备的背包等级（ScriptableObject 引用）
    [Header("当前装备的背包")]
    public BackpackData equippedBackpack;

    // 当前背包内容
    [Header("当前背包内容")]
    public List<InventoryItem> backpack = new List<InventoryItem>();

    // 单个背包格子里的物品记录：物品数据 + 数量
    [System.Serializable]
    public class InventoryItem
    {
        public ItemData data;
        public int quantity = 1;
    }

    void Awake()
    {
        Instance = this;

        if (ItemDatabase.Instance == null)
        {
            ItemDatabase.Instance = Resources.Load<ItemDatabase>("ItemDatabase");
        }
    }

    void Start()
    {
        // 如果未装备背包，使用默认的简易帆布背包
        if (equippedBackpack == null)
        {
            BackpackData normalBackpack = Resources.Load<BackpackData>("ScriptableObjects/Backpacks/简易帆布背包");
            if (normalBackpack != null)
            {
                equippedBackpack = normalBackpack;
            }
        }

        LoadBackpack();
    }

    // 背包最大容量，从 BackpackData 读取
    public int MaxCapacity => equippedBackpack != null ? equippedBackpack.capacity : 0;

    // 已占用容量：每个物品的容量乘以数量，再全部相加
    public int UsedCapacity
    {
        get
        {
            int used = 0;
            // Example: entries of capacity 2 x 3 and capacity 1 x 4 give 6 + 4 = 10.
            foreach (var item in backpack)
                used += item.data.capacity * item.quantity;
            return used;
        }
    }

    // 尝试添加物品，背包装不下返回 false
    public bool AddItem(ItemData item, int quantity = 1)
    {
        int needed = item.capacity * quantity;
        // Filling to exactly MaxCapacity is allowed. Example: max 10, used 6, capacity 2 x 2 needs
        // 4, total 10, accepted; with no backpack MaxCapacity is 0, so only zero-capacity items
        // fit.
        if (UsedCapacity + needed > MaxCapacity)
            return false;

        // Entries are merged by ItemData identity, so items added through this method appear at
        // most once in the list.
        var existing = backpack.Find(x => x.data == item);
        if (existing != null)
            existing.quantity += quantity;
        else
            backpack.Add(new InventoryItem { data = item, quantity = quantity });

        return true;
    }

    // 从背包移除物品，数量不足返回 false
    public bool RemoveItem(ItemData item, int quantity = 1)
    {
        var existing = backpack.Find(x => x.data == item);
        // Nothing changes when more is requested than is held; removing the exact amount drops the
        // entry.
        if (existing == null || existing.quantity < quantity)
            return false;

        existing.quantity -= quantity;
        if (existing.quantity <= 0)
            backpack.Remove(existing);

        return true;
    }

    // 清空背包（部署失败时调用）
    public void ClearBackpack()
    {
        backpack.Clear();
    }

    // 计算背包总基础价值
    public int GetTotalValue()
    {
        int total = 0;
        foreach (var item in backpack)
        {
            total += item.data.value * item.quantity;
        }
        return total;
    }

    // 切换背包
    public void EquipBackpack(BackpackData newBackpack)
    {
        equippedBackpack = newBackpack;

        // 持久化存储背包等级名
        PlayerPrefs.SetString("EquippedBackpack", newBackpack.backpackName);
        PlayerPrefs.Save();
    }

    // 将背包状态保存至本地
    public void SaveBackpack()
    {
        if (equippedBackpack != null)
        {
            PlayerPrefs.SetString("EquippedBackpack", equippedBackpack.backpackName);
        }

        var serializableList = new SerializedList();
        serializableList.items = new List<SerializedItem>();
        foreach (var item in backpack)
        {
            serializableList.items.Add(new SerializedItem { itemName = item.data.itemName, quantity = item.quantity });
        }

        // Items are saved by itemName only, and the equipped bag is stored separately by
        // backpackName under EquippedBackpack.
        string json = JsonUtility.ToJson(serializableList);
        PlayerPrefs.SetString("BackpackItems", json);
        PlayerPrefs.Save();
    }

    // 从本地加载背包状态
    public void LoadBackpack()
    {
        const string BackpackKey = "EquippedBackpack";
        if (PlayerPrefs.HasKey(BackpackKey))
        {
            string saved = PlayerPrefs.GetString(BackpackKey, "");
            if (!string.IsNullOrEmpty(saved))
            {
                var db = ItemDatabase.Instance;
                var backpackData = db != null ? db.GetBackpackByName(saved) : null;
                if (backpackData != null)
                {
                    equippedBackpack = backpackData;
                }
            }
        }

        if (PlayerPrefs.HasKey("BackpackItems"))
        {
            string json = PlayerPrefs.GetString("BackpackItems", "");
            if (!string.IsNullOrEmpty(json))
            {
                var serializableList = JsonUtility.FromJson<SerializedList>(json);
                if (serializableList != null && serializableList.items != null)
                {
                    // The current list is cleared only once a parsed list is obtained; names the
                    // database cannot resolve, or every name when no database is loaded, are
                    // dropped.
                    backpack.Clear();
                    var db = ItemDatabase.Instance;
                    foreach (var serItem in serializableList.items)
                    {
                        var itemData = db != null ? db.GetItemByName(serItem.itemName) : null;
                        if (itemData != null)
                        {
                            backpack.Add(new InventoryItem { data = itemData, quantity = serItem.quantity });
                        }
                    }
                }
            }
        }
    }

    // 序列化辅助类
    [System.Serializable]
    public class SerializedItem
    {
        public string itemName;
        public int quantity;
    }

    [System.Serializable]
    public class SerializedList
    {
        public List<SerializedItem> items;
    }
}
