/*
 * Feeds look input to MobileInput: raw mouse axes every frame on other platforms, and touch drag
 * deltas on mobile, where a 20-pixel drag at sensitivity 0.3 gives 6.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchLookArea : MonoBehaviour,
    IDragHandler
{
    public float sensitivity = 0.3f;

    void Update()
    {
        if (Application.isMobilePlatform) return;
        float mx = Input.GetAxis("Mouse X");
        float my = Input.GetAxis("Mouse Y");
        MobileInput.lookDelta = new Vector2(mx, my);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!Application.isMobilePlatform) return;
        MobileInput.lookDelta = eventData.delta * sensitivity;
        MobileInput.lookActive = true;
    }
}
