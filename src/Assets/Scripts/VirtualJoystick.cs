/*
 * Shows a floating joystick where the pointer goes down and writes the handle offset, capped at
 * length 1, into MobileInput.moveAxis until release zeroes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VirtualJoystick : MonoBehaviour,
    IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public float maxRadius = 100f;
    public Image background;
    public Image handle;

    Vector2 input;

    void Start()
    {
        background.gameObject.SetActive(false);
        handle.gameObject.SetActive(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        background.gameObject.SetActive(true);
        handle.gameObject.SetActive(true);
        background.rectTransform.position = eventData.position;
        handle.rectTransform.position = eventData.position;
        // Running the drag logic here sets moveAxis to zero, because the pointer sits exactly at
        // the new center.
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 pos = eventData.position - (Vector2)background.rectTransform.position;
        // The offset is divided by maxRadius and then clamped: 150 px right with maxRadius 100
        // gives (1.5, 0), clamped to (1, 0), with the handle 100 from its anchor.
        input = Vector2.ClampMagnitude(pos / maxRadius, 1f);
        handle.rectTransform.anchoredPosition = input * maxRadius;
        MobileInput.moveAxis = input;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        background.gameObject.SetActive(false);
        handle.gameObject.SetActive(false);
        input = Vector2.zero;
        MobileInput.moveAxis = Vector2.zero;
    }
}
