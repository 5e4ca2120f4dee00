/*
 * Turns press and release on a UI element into the shared MobileInput flags for jump, sprint or
 * fire.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchButton : MonoBehaviour,
    IPointerDownHandler, IPointerUpHandler
{
    public enum ButtonType { Jump, Sprint, Fire }
    public ButtonType buttonType;

    bool pressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
        ApplyState();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressed = false;
        ApplyState();
    }

    void ApplyState()
    {
        switch (buttonType)
        {
            case ButtonType.Jump:
                // Jump and fire set their one-shot down flags only on press, and release never
                // clears them here; sprintHeld and fireHeld follow the pressed state both ways.
                if (pressed) MobileInput.jumpDown = true;
                break;
            case ButtonType.Sprint:
                MobileInput.sprintHeld = pressed;
                break;
            case ButtonType.Fire:
                if (pressed) MobileInput.fireDown = true;
                MobileInput.fireHeld = pressed;
                break;
        }
    }
}
