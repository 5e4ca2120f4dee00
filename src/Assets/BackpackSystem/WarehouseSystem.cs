/*
 * Keeps an item stash that persists between runs. Awake publishes the static Instance, loads
 * ItemDatabase.Instance if it is unset, then restores items from PlayerPrefs. DepositBackpackItems
 * merges the backpack into the list and saves both, and SellItem takes a quantity out and adds its
 * worth to the TotalCoins preference. Saves store each item's name and quantity as JSON, and loads
 * look the names up in ItemDatabase, so the database must be set before LoadWarehouse runs.
 */
using System.Collections.Generic;
using UnityEngine;

// 跨战区仓库：撤离时存入背包物资，可出售换取累计金币
public class WarehouseSystem : MonoBehaviour
{
    public static WarehouseSystem Instance;

    // 仓库内物品：每种物资一条记录 + 数量
    [Header("仓库物品")]
    public List<InventorySystem.InventoryItem> items = new List<InventorySystem.InventoryItem>();

    const string WarehouseKey = "WarehouseItems";

    void Awake()
    {
        // The most recent Awake sets Instance.
        Instance = this;

        if (ItemDatabase.Instance == null)
        {
            ItemDatabase.Instance = Resources.Load<ItemDatabase>("ItemDatabase");
        }

        LoadWarehouse();
    }

    // 撤离成功：背包物资全部转入仓库，并清空背包
    public void DepositBackpackItems()
    {
        InventorySystem inv = InventorySystem.Instance;
        if (inv == null) return;

        // 同种物资叠加数量
        foreach (var item in inv.backpack)
        {
            // Matching is by ItemData reference, so 2 of an item deposited onto an existing 3
            // leave one entry of 5.
            var existing = items.Find(x => x.data == item.data);
            if (existing != null)
                existing.quantity += item.quantity;
            else
                items.Add(new InventorySystem.InventoryItem { data = item.data, quantity = item.quantity });
        }

        inv.ClearBackpack();
        inv.SaveBackpack();
        SaveWarehouse();
    }

    // 出售物品：取出数量，按价值 × 数量计入累计金币，数量不足返回 false
    public bool SellItem(ItemData item, int quantity)
    {
        var existing = items.Find(x => x.data == item);
        // A missing item or a short stock returns false with nothing changed; selling 3 of 2, for
        // example, fails.
        if (existing == null || existing.quantity < quantity)
            return false;

        existing.quantity -= quantity;
        if (existing.quantity <= 0)
            items.Remove(existing);
        SaveWarehouse();

        // Value 25 × quantity 4 adds 100 to TotalCoins.
        PlayerPrefs.SetInt("TotalCoins", PlayerPrefs.GetInt("TotalCoins", 0) + item.value * quantity);
        PlayerPrefs.Save();

        if (GameManager.Instance != null)
            GameManager.Instance.RefreshTotalCoins();

        return true;
    }

    // 将仓库保存至本地（与背包相同的序列化格式）
    void SaveWarehouse()
    {
        var serializableList = new InventorySystem.SerializedList();
        serializableList.items = new List<InventorySystem.SerializedItem>();
        foreach (var item in items)
        {
            // Only the name is stored. On load, a name that ItemDatabase cannot resolve drops that
            // entry.
            serializableList.items.Add(new InventorySystem.SerializedItem { itemName = item.data.itemName, quantity = item.quantity });
        }

        PlayerPrefs.SetString(WarehouseKey, JsonUtility.ToJson(serializableList));
        PlayerPrefs.Save();
    }

    // 从本地加载仓库，按物资名从 ItemDatabase 查找
    void LoadWarehouse()
    {
        items.Clear();
        string json = PlayerPrefs.GetString(WarehouseKey, "");
        if (string.IsNullOrEmpty(json)) return;

        var serializableList = JsonUtility.FromJson<InventorySystem.SerializedList>(json);
        if (serializableList == null || serializableList.items == null) return;

        var db = ItemDatabase.Instance;
        foreach (var serItem in serializableList.items)
        {
            // Entries are skipped when the database is absent or the name is not found.
            var itemData = db != null ? db.GetItemByName(serItem.itemName) : null;
            if (itemData != null)
                items.Add(new InventorySystem.InventoryItem { data = itemData, quantity = serItem.quantity });
        }
    }
}
