/*
 * Turns raw touches, or the mouse and keyboard on PC, into MobileInput fields each frame. Update
 * clears the per-frame events and ProcessTouches then refills them. The early execution order lets
 * this run before components with a later order read the values. On a touch screen each finger
 * gets a role on its first frame, by button hit tests first and then by screen side. Its finger ID
 * is kept until the touch ends, so later frames send its motion to the joystick, look, sprint or
 * fire. The joystick graphic appears where the move finger lands.
 */
using UnityEngine;

/// <summary>
/// 移动端虚拟摇杆与按钮管理器。
/// 使用 Unity 原生 Touch API，不依赖新的 Input System。
/// </summary>
[DefaultExecutionOrder(-100)]
public class MobileInputManager : MonoBehaviour
{
    public RectTransform joystickBg;
    public RectTransform joystickHandle;
    /// <summary>
    /// Drag distance in screen pixels that maps to a full axis value of 1; it is also the largest
    /// offset the handle is drawn at.
    /// </summary>
    public float joystickMaxRadius = 80f;

    [Header("Button Rect Transforms")]
    public RectTransform sprintButton;
    public RectTransform jumpButton;
    public RectTransform fireButton;
    public RectTransform reloadButton;
    public RectTransform searchButton;

    public float lookSensitivity = 0.3f;

    // --- 追踪多指触摸ID ---
    private int moveFingerId = -1;
    /// <summary>
    /// A value of -1 means the role has no finger. Each role holds at most one finger at a time.
    /// </summary>
    private int lookFingerId = -1;
    private int sprintFingerId = -1;
    private int fireFingerId = -1;

    private Vector2 moveStartPos;
    private Vector2 lookLastPos;
    private Vector2 fireLastPos;
    /// <summary>
    /// Set by a mouse press outside the jump and sprint buttons and cleared on release, so fireHeld
    /// can be restored every frame in between.
    /// </summary>
    private bool pcFiring;

    void Start()
    {
        // 初始隐藏摇杆
        if (joystickBg != null) joystickBg.gameObject.SetActive(false);
        if (joystickHandle != null) joystickHandle.gameObject.SetActive(false);
    }

    void Update()
    {
        // Before the game starts nothing is reset or refilled, so MobileInput keeps whatever
        // values it last had.
        if (!StartMenu.IsGameStarted) return;

        // 每帧重置临时事件
        MobileInput.fireDown = false;
        MobileInput.fireHeld = false;
        MobileInput.jumpDown = false;
        MobileInput.reloadDown = false;
        MobileInput.searchDown = false;
        MobileInput.lookDelta = Vector2.zero;

        ProcessTouches();
    }

    void ProcessTouches()
    {
        // --- PC 鼠标按钮映射 ---
        if (!PlatformUIManager.IsMobile)
        {
            // 将鼠标移动值映射到 lookDelta
            MobileInput.lookDelta = new Vector2(
                Input.GetAxis("Mouse X"),
                Input.GetAxis("Mouse Y"));

            Vector2 mousePos = Input.mousePosition;
            // Either mouse button counts as a press, so the on-screen buttons can be clicked with
            // the left or the right button.
            bool mouseDown = Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1);
            bool mouseUp = Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1);

            if (mouseDown)
            {
                // A press on jump or sprint is used up by that button; any other press starts
                // firing.
                if (IsTouchOn(jumpButton, mousePos)) MobileInput.jumpDown = true;
                else if (IsTouchOn(sprintButton, mousePos)) MobileInput.sprintHeld = !MobileInput.sprintHeld;
                else { MobileInput.fireDown = true; pcFiring = true; }
            }
            if (mouseUp) pcFiring = false;
            // Update cleared fireHeld, so it is restored here on every frame while pcFiring stays
            // true.
            if (pcFiring) MobileInput.fireHeld = true;

            // 键盘备用 + 冲刺按住
            if (Input.GetKeyDown(KeyCode.Space)) MobileInput.jumpDown = true;
            if (Input.GetKeyDown(KeyCode.R)) MobileInput.reloadDown = true;
            if (Input.GetKeyDown(KeyCode.F)) MobileInput.searchDown = true;
            MobileInput.sprintHeld = Input.GetKey(KeyCode.LeftShift);
            return;
        }

        // --- 移动端触摸 ---
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.GetTouch(i);
            Vector2 pos = t.position;

            // Each touch is handled by its phase. A continue inside the switch skips to the next
            // touch.
            switch (t.phase)
            {
                case TouchPhase.Began:
                    // --- 按钮判定优先（按钮区内触摸不算摇杆/视角） ---
                    if (IsTouchOn(jumpButton, pos))
                    {
                        // The order of these tests decides priority where buttons overlap: jump,
                        // then reload, search, fire and finally sprint. A touch that starts on any
                        // button never becomes a joystick or look finger.
                        MobileInput.jumpDown = true;
                        continue;
                    }
                    if (IsTouchOn(reloadButton, pos))
                    {
                        MobileInput.reloadDown = true;
                        continue;
                    }
                    if (IsTouchOn(searchButton, pos))
                    {
                        MobileInput.searchDown = true;
                        continue;
                    }
                    if (IsTouchOn(fireButton, pos))
                    {
                        MobileInput.fireDown = true;
                        MobileInput.fireHeld = true;
                        // Storing the finger ID lets the fire touch keep fireHeld set and aim by
                        // dragging in later frames.
                        fireFingerId = t.fingerId;
                        fireLastPos = pos;
                        continue;
                    }
                    if (IsTouchOn(sprintButton, pos))
                    {
                        sprintFingerId = t.fingerId;
                        MobileInput.sprintHeld = true;
                        continue;
                    }

                    // --- 左半屏 = 摇杆区 ---
                    if (pos.x < Screen.width * 0.4f && moveFingerId == -1)
                    {
                        // The left 40 percent of the screen starts the joystick, for example x
                        // below 768 on a screen 1920 pixels wide, but only when no move finger is
                        // active. The touch-down point becomes the joystick center.
                        moveFingerId = t.fingerId;
                        moveStartPos = pos;
                        ShowJoystick(pos);
                        MobileInput.moveAxis = Vector2.zero;
                        continue;
                    }

                    // --- 右半屏（非按钮区）= 自由视角 ---
                    if (pos.x >= Screen.width * 0.4f && lookFingerId == -1)
                    {
                        // The start position seeds lookLastPos, so the first move frame gives only
                        // the drag made since touch-down.
                        lookFingerId = t.fingerId;
                        lookLastPos = pos;
                        continue;
                    }
                    // A second finger on the left while the joystick is taken, or on the right
                    // while a look finger exists, reaches this break and is ignored for its whole
                    // life.
                    break;

                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                {
                    // --- 移动摇杆 ---
                    if (t.fingerId == moveFingerId)
                    {
                        // The offset is measured from the touch-down point, not from the previous
                        // frame, so holding still keeps the last direction.
                        Vector2 delta = pos - moveStartPos;
                        // With radius 80, a drag of (40, 0) gives an axis of (0.5, 0), and a drag
                        // of (120, 0) is clamped to (1, 0). A magnitude over 0.7, meaning more
                        // than 56 pixels here, also turns on sprint.
                        Vector2 clamped = Vector2.ClampMagnitude(delta / joystickMaxRadius, 1f);
                        MobileInput.moveAxis = clamped;

                        // 摇杆手柄视觉
                        if (joystickHandle != null)
                            joystickHandle.anchoredPosition = clamped * joystickMaxRadius;

                        // 推满摇杆 → 自动冲刺
                        MobileInput.sprintHeld = clamped.magnitude > 0.7f;
                    }

                    // --- 视角拖动 ---
                    if (t.fingerId == lookFingerId)
                    {
                        // The change since the previous frame, scaled by lookSensitivity; a
                        // Stationary touch gives zero.
                        MobileInput.lookDelta = (pos - lookLastPos) * lookSensitivity;
                        lookLastPos = pos;
                    }

                    // --- 按住冲刺 ---
                    if (t.fingerId == sprintFingerId)
                    {
                        // Whichever of the joystick finger and the sprint finger comes later in
                        // the touch loop decides sprintHeld for this frame.
                        MobileInput.sprintHeld = true;
                    }

                    // --- 开火按住 + 拖动瞄准 ---
                    if (t.fingerId == fireFingerId)
                    {
                        MobileInput.fireHeld = true;
                        // Adds to lookDelta instead of replacing it, so dragging the fire finger
                        // aims together with any look finger.
                        MobileInput.lookDelta += (pos - fireLastPos) * lookSensitivity;
                        fireLastPos = pos;
                    }
                    break;
                }

                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                {
                    if (t.fingerId == moveFingerId)
                    {
                        moveFingerId = -1;
                        MobileInput.moveAxis = Vector2.zero;
                        // Releasing the joystick also drops sprint, because a full push may have
                        // turned it on.
                        MobileInput.sprintHeld = false;
                        HideJoystick();
                    }
                    if (t.fingerId == lookFingerId)
                        lookFingerId = -1;
                    if (t.fingerId == sprintFingerId)
                    {
                        sprintFingerId = -1;
                        MobileInput.sprintHeld = false;
                    }
                    if (t.fingerId == fireFingerId)
                        fireFingerId = -1;
                    // fireHeld is cleared whenever any touch ends in this frame. It comes back
                    // only if a later touch in the loop sets it again.
                    MobileInput.fireHeld = false;
                    break;
                }
            }
        }
    }

    /// <summary>判断屏幕坐标是否落在给定 RectTransform 上</summary>
    bool IsTouchOn(RectTransform rt, Vector2 screenPos)
    {
        // A null camera suits a Screen Space Overlay canvas, where screen points and canvas points
        // share one space.
        if (rt == null) return false;
        Vector2 local;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, screenPos, null, out local))
            return false;
        // The point is first converted into the rect's local space, so pivot and scale are taken
        // into account.
        return rt.rect.Contains(local);
    }

    void ShowJoystick(Vector2 pos)
    {
        if (joystickBg != null)
        {
            joystickBg.gameObject.SetActive(true);
            // Moves the graphic to the touch point in world space, which is the same as screen
            // space on an overlay canvas.
            joystickBg.position = pos;
        }
        if (joystickHandle != null)
        {
            joystickHandle.gameObject.SetActive(true);
            joystickHandle.position = pos;
        }
    }

    void HideJoystick()
    {
        if (joystickBg != null) joystickBg.gameObject.SetActive(false);
        if (joystickHandle != null) joystickHandle.gameObject.SetActive(false);
    }
}
