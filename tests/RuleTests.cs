/*
 * Xunit tests of the rules behind the screens: backpack capacity and removal, the value bands for
 * rarity colors, and how the container grid places large items.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
    static ItemData Item(string name) => ItemDatabase.Instance.GetItemByName(name);

    [Fact]
    public void AddItem_RefusesPastBackpackCapacity_TakesItOnceRemoveItemMadeRoom()
    {
        Game.Menu();
        var inv = InventorySystem.Instance;
        Assert.Equal(10, inv.MaxCapacity);
        // Three "机密硬盘" use 9 of 10 units, so each takes 3; "金条" needs 2 and is refused with 1
        // free.
        Assert.True(inv.AddItem(Item("机密硬盘"), 3));
        Assert.False(inv.AddItem(Item("金条")));
        Assert.Equal(9, inv.UsedCapacity);
        Assert.True(inv.RemoveItem(Item("机密硬盘")));
        // Removing one disk frees 3 units, so "金条" fits: 6 + 2 = 8.
        Assert.True(inv.AddItem(Item("金条")));
        Assert.Equal(8, inv.UsedCapacity);
    }

    [Fact]
    public void RemoveItem_RefusesMoreThanItHoldsOrAnItemItLacks()
    {
        Game.Menu();
        var inv = InventorySystem.Instance;
        inv.AddItem(Item("绷带"), 2);
        // Removing 3 of 2, or an item that isn't held, fails and leaves the stack of 2 unchanged.
        Assert.False(inv.RemoveItem(Item("绷带"), 3));
        Assert.False(inv.RemoveItem(Item("金条")));
        Assert.Equal(2, inv.backpack.Single().quantity);
        Assert.True(inv.RemoveItem(Item("绷带"), 2));
        Assert.Empty(inv.backpack);
    }

    [Theory]
    [InlineData(2999, 0.9f, 0.9f, 0.9f)]
    [InlineData(3000, 0.7f, 0.3f, 1f)]
    [InlineData(10000, 1f, 0.8f, 0.1f)]
    [InlineData(100000, 1f, 0.2f, 0.2f)]
    public void RarityColor_HasFourValueBands(int value, float r, float g, float b)
    {
        var item = ScriptableObject.CreateInstance<ItemData>();
        item.value = value;
        Assert.Equal(new Color(r, g, b), item.GetRarityColor());
    }

    [Fact]
    public void ContainerGrid_PlacesLargeItemsWithoutOverlap_StopsWhenFull()
    {
        Game.Play(0);
        var container = Object.FindObjectsOfType<SearchableContainer>().First();
        container.itemPool = new[] { Item("机密硬盘") };   // 2 x 2
        // Asks for 20 items, more than the grid can take, so placement has to stop once it is
        // full.
        container.minItems = container.maxItems = 20;
        ContainerLootUI.Instance.OpenContainer(container);

        var cells = Game.Canvas.Find("ContainerLootPanel/GridContainer");
        // Cell indexes run row by row, 8 to a row: the corner (2, 2) is 2 × 8 + 2 = 18, and (6, 4)
        // is 38.
        var used = Enumerable.Range(0, cells.childCount).Where(i => cells.GetChild(i).childCount > 0).ToArray();
        // 8 x 6 格：2 x 2 的物品只放得下 12 个，左上角依次为 (0,0) (2,0) ... (6,4)
        Assert.Equal(new[] { 0, 2, 4, 6, 16, 18, 20, 22, 32, 34, 36, 38 }, used);
        Assert.Equal(new Vector2(180f, 180f).ToString(),
            ((RectTransform)cells.GetChild(0).GetChild(0)).sizeDelta.ToString());
    }
}
