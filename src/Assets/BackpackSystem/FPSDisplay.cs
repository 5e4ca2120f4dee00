/*
 * Shows a smoothed frame rate, but only on the canvas that matches the current platform. The
 * component disables itself on the other canvases.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
    public Text fpsText;

    private float deltaTime = 0f;

    void Start()
    {
        // Only show FPS on the active platform's Canvas
        if (PlatformUIManager.Instance != null)
        {
            // On mobile, both Canvas_Mobile and Canvas qualify. If no PlatformUIManager exists,
            // the check is skipped and the display stays on.
            bool shouldShow = (PlatformUIManager.IsMobile && (gameObject.name == "Canvas_Mobile" || gameObject.name == "Canvas"))
                           || (!PlatformUIManager.IsMobile && gameObject.name == "Canvas_PC");
            if (!shouldShow)
            {
                this.enabled = false;
                return;
            }
        }
    }

    void Update()
    {
        // Exponential moving average of the unscaled frame time with weight 0.1. From 0.016 s, a
        // 0.026 s frame moves it to 0.017 s, which shows as 59 FPS.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        int fps = Mathf.RoundToInt(1f / deltaTime);
        if (fpsText != null)
            fpsText.text = "FPS: " + fps;
    }
}
