/*
 * Shared static buffer of virtual controls: input code writes to it each frame, and movement and
 * shooting code read from it.
 */
using UnityEngine;

/// <summary>
/// 静态输入缓存
/// 移动端 UI 写入，PlayerController / Shooting 读取
/// </summary>
public static class MobileInput
{
    public static Vector2 moveAxis;
    public static bool jumpDown;
    public static bool sprintHeld;
    public static bool fireDown;
    public static bool fireHeld;
    public static bool reloadDown;
    public static bool searchDown;
    public static Vector2 lookDelta;
    public static bool lookActive;

    /// <summary>清空单帧事件</summary>
    public static void LateUpdate()
    {
        // Clears the one-frame events and the look delta, including fireHeld, so a held fire must
        // be set again every frame. moveAxis, sprintHeld and lookActive are kept.
        jumpDown = false;
        fireDown = false;
        fireHeld = false;
        reloadDown = false;
        searchDown = false;
        lookDelta = Vector2.zero;
    }
}
