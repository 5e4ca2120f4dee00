/*
 * Item asset created by designers that holds display text, an icon, an economic value, a capacity
 * and a grid footprint, plus a tint derived from the value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewItem", menuName = "搜刮系统/物资")]
public class ItemData : ScriptableObject
{
    [Header("基本信息")]
    public string itemName = "新物资";
    public string description = "";
    public Sprite icon;
    /// <summary>
    /// The tint comes from value, not from rarity: below 3000 it is near-white, below 10000 purple,
    /// below 100000 gold, and red otherwise; a value of 5000 gives purple.
    /// </summary>
    public Color GetRarityColor()
    {
        if (value < 3000) return new Color(0.9f, 0.9f, 0.9f);
        if (value < 10000) return new Color(0.7f, 0.3f, 1f);
        if (value < 100000) return new Color(1f, 0.8f, 0.1f);
        return new Color(1f, 0.2f, 0.2f);
    }

    [Header("稀有度")]
    public Rarity rarity = Rarity.Common;

    [Header("经济属性")]
    public int value = 10;
    public int capacity = 1;

    [Header("网格尺寸")]
    public int gridWidth = 1;
    public int gridHeight = 1;

    public enum Rarity { Common, Uncommon, Rare, Epic, Legendary }
}
