/*
 * Xunit tests that drive the game through the Game helpers and check looting, the backpack,
 * extraction and warehouse selling. Each test starts with Game.Play or Game.Boot, which clears
 * PlayerPrefs and the scripts' statics before loading the scene, so no state carries from one test
 * to the next. Tests don't run in parallel, because they all share the static Host and
 * PlayerPrefs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LootTests
{
    /// <summary>
    /// Valid only after a boot: Game.Boot sets ItemDatabase.Instance to null before Host.Boot loads
    /// the scene, so calling this earlier finds no database.
    /// </summary>
    static ItemData Item(string name) => ItemDatabase.Instance.GetItemByName(name);

    [Fact]
    public void Looting_RevealsOneItemASecond_ClickMovesItIntoBackpack_FullBackpackSays()
    {
        Game.Play(0);
        Game.SendEnemiesAway();
        Game.Search();
        Assert.True(Game.Shown("ContainerLootPanel"));
        Assert.Equal("搜索中...", Game.Text("ContainerLootPanel/StatusText"));
        // Passing true also counts the slots that are still hidden, which gives how many items the
        // container holds before any are revealed; LootSlots counts only the shown ones.
        var slots = Game.Canvas.Find("ContainerLootPanel/GridContainer").GetComponentsInChildren<UnityEngine.UI.Button>(true);
        Assert.InRange(slots.Length, 2, 3);
        Assert.Empty(Game.LootSlots);
        // Items are revealed one a second: after 1 s one slot is shown, and slots.Length - 1 more
        // seconds shows the rest (3 items appear at 1, 2 and 3 s).
        Game.Wait(1f);
        Assert.Single(Game.LootSlots);
        Game.Wait(slots.Length - 1f);
        Assert.Equal("搜索完成", Game.Text("ContainerLootPanel/StatusText"));
        Assert.Equal(slots.Length, Game.LootSlots.Length);

        var inv = InventorySystem.Instance;
        // The backpack starts empty, so one click leaves exactly one stack in it and one slot
        // fewer in the container.
        Game.LootSlots[0].onClick.Invoke();
        Assert.Single(inv.backpack);
        Assert.Equal(slots.Length - 1, Game.LootSlots.Length);

        // Fills the remaining capacity, so the next loot click is refused; the refused slot stays
        // in the container.
        inv.AddItem(Item("绷带"), inv.MaxCapacity - inv.UsedCapacity);
        Game.LootSlots[0].onClick.Invoke();
        Assert.Equal("背包已满！", Game.Text("ContainerLootPanel/StatusText"));
        Assert.Equal(slots.Length - 1, Game.LootSlots.Length);
    }

    [Fact]
    public void Backpack_TabShowsCapacityAndItems_SavedBackpackComesBack()
    {
        Game.Play(0);
        var inv = InventorySystem.Instance;
        inv.AddItem(Item("金条"), 2);
        Game.Key(KeyCode.Tab);
        Assert.True(Game.Shown("BackpackPanel"));
        Assert.Equal("简易帆布背包", Game.Text("BackpackPanel/BackpackInfo/BackpackName"));
        // Two "金条" use 4 of the 10 units, so each one takes 2.
        Assert.Equal("4 / 10", Game.Text("BackpackPanel/BackpackInfo/CapacityText"));
        // Transform.Find takes the first child with the name, so this path works only while the
        // backpack shows a single cloned slot.
        Assert.Equal("x2", Game.Text("BackpackPanel/ItemScrollView/Content/ItemSlotPrefab(Clone)/Qty"));
        Assert.Equal("金条", Game.Text("BackpackPanel/ItemScrollView/Content/ItemSlotPrefab(Clone)/Name"));

        // The backpack is saved before the reload; after the 0.1 s wait the scene has a new
        // InventorySystem, which must read the saved stack back.
        inv.SaveBackpack();
        SceneManager.LoadScene("SampleScene");
        Game.Wait(0.1f);
        Assert.NotSame(inv, InventorySystem.Instance);
        var kept = InventorySystem.Instance.backpack.Single();
        Assert.Equal(("金条", 2), (kept.data.itemName, kept.quantity));
    }

    [Fact]
    public void Extraction_CommitsCoinsMovesBackpackToWarehouseAndLoadsMenu()
    {
        Game.Play(1);
        Game.SendEnemiesAway();
        // One kill is worth 5 coins, the amount that TotalCoins must hold after extraction.
        Game.Enemies[0].TakeDamage(100f);
        InventorySystem.Instance.AddItem(Item("医疗箱"), 1);
        // Walking forward 1.2 s reaches the exit portal, which MenuTests places at (0, 0, 5); the
        // extra frame lets the menu scene finish loading.
        Game.Hold(1.2f, KeyCode.W);
        Host.Frame();
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.Equal(5, PlayerPrefs.GetInt("TotalCoins"));
        Assert.Equal("累计金币: 5", Game.Text("StartPanel/TotalCoinText"));
        Assert.Empty(InventorySystem.Instance.backpack);
        var stored = WarehouseSystem.Instance.items.Single();
        Assert.Equal(("医疗箱", 1), (stored.data.itemName, stored.quantity));
    }

    [Fact]
    public void Warehouse_SellOneAndAllAddValueTimesQuantity_CancelKeeps()
    {
        Game.Boot();
        // Set after Boot, whose PlayerPrefs.DeleteAll would otherwise erase it, and before the
        // splash ends, so the menu reads the warehouse when it opens.
        PlayerPrefs.SetString("WarehouseItems", "{\"items\":[{\"itemName\":\"金条\",\"quantity\":3},{\"itemName\":\"绷带\",\"quantity\":1}]}");
        Game.Wait(3.2f);
        Game.Click("WarehouseButton");
        Assert.True(Game.Shown("WarehousePanel"));
        Assert.Equal("x3", Game.Text("WarehousePanel/GridContainer/CellPrefab(Clone)/ItemSlotPrefab(Clone)/Qty"));

        Game.Click("GridContainer/CellPrefab(Clone)/ItemSlotPrefab(Clone)");
        Assert.Equal("30000", Game.Text("WarehousePanel/SellPanel/SellItemValue"));
        Game.Click("SellOneBtn");
        // Selling one "金条" adds its value once: 0 + 30000, and the stack drops from 3 to 2.
        Assert.Equal(30000, PlayerPrefs.GetInt("TotalCoins"));
        Assert.Equal("累计金币: 30000", Game.Text("StartPanel/TotalCoinText"));
        Assert.Equal(2, WarehouseSystem.Instance.items[0].quantity);

        Game.Click("GridContainer/CellPrefab(Clone)/ItemSlotPrefab(Clone)");
        Game.Click("SellAllBtn");
        // Selling all of the 2 left adds 2 × 30000, so 30000 becomes 90000 and the stack is
        // removed.
        Assert.Equal(90000, PlayerPrefs.GetInt("TotalCoins"));
        var left = WarehouseSystem.Instance.items.Single();
        Assert.Equal("绷带", left.data.itemName);

        // With "金条" gone, the first cell now holds "绷带"; cancelling leaves both coins and quantity
        // unchanged.
        Game.Click("GridContainer/CellPrefab(Clone)/ItemSlotPrefab(Clone)");
        Game.Click("CancelSellBtn");
        Assert.False(Game.Shown("WarehousePanel/SellPanel"));
        Assert.Equal(90000, PlayerPrefs.GetInt("TotalCoins"));
        Assert.Equal(1, WarehouseSystem.Instance.items.Single().quantity);
        // The saved warehouse string must reflect the sale too.
        Assert.Contains("绷带", PlayerPrefs.GetString("WarehouseItems"));
        Assert.DoesNotContain("金条", PlayerPrefs.GetString("WarehouseItems"));
    }
}
