/*
 * Asset that lists item and backpack definitions and finds either kind by its display name.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "ItemDatabase", menuName = "搜刮系统/物资数据库")]
public class ItemDatabase : ScriptableObject
{
    public static ItemDatabase Instance;
    public List<ItemData> allItems = new List<ItemData>();
    public List<BackpackData> allBackpacks = new List<BackpackData>();

    public ItemData GetItemByName(string name)
    {
        // A linear scan that skips null slots and returns the first exact name match, so any later
        // duplicates are never reached; with no match it returns null. GetBackpackByName works the
        // same way.
        foreach (var d in allItems)
            if (d != null && d.itemName == name) return d;
        return null;
    }

    public BackpackData GetBackpackByName(string name)
    {
        foreach (var d in allBackpacks)
            if (d != null && d.backpackName == name) return d;
        return null;
    }
}
