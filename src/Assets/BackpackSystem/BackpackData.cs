/*
 * Asset holding one backpack type's name, icon, description, rarity, capacity and price, created
 * from the editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewBackpack", menuName = "搜刮系统/背包")]
public class BackpackData : ScriptableObject
{
    [Header("基本信息")]
    public string backpackName = "新背包";
    public Sprite icon;
    public string description = "";

    [Header("稀有度")]
    public ItemData.Rarity rarity;

    [Header("属性")]
    public int capacity = 100;
    public int price = 0;
}
