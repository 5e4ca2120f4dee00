/*
 * Decides once at startup whether the mobile or the PC interface is used. It activates the
 * matching canvas and controls and gives both canvases the same scaling. Other scripts read
 * IsMobile and the active canvas through its static members.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlatformUIManager : MonoBehaviour
{
    public static PlatformUIManager Instance;
    public Canvas mobileCanvas;
    public Canvas pcCanvas;
    public GameObject mobileControls;
    [Header("Editor Debug")]
    [Tooltip("编辑器里强制模拟移动端 UI（仅调试用）")]
    public bool editorForceMobile = false;

    void Awake()
    {
        // Instance is set before ApplyPlatform so that IsMobile already sees editorForceMobile.
        Instance = this;
        ApplyPlatform();
    }

    public static bool IsMobile
    {
        get
        {
            // True on a mobile device, or anywhere when the debug flag is on. Before any instance
            // exists, only the platform counts.
            return Application.isMobilePlatform || (Instance != null && Instance.editorForceMobile);
        }
    }

    void ApplyPlatform()
    {
        bool mobile = IsMobile;

        if (mobileCanvas != null)
        {
            mobileCanvas.gameObject.SetActive(mobile);
            var scaler = mobileCanvas.GetComponent<CanvasScaler>();
            if (scaler != null)
            {
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                scaler.referenceResolution = new Vector2(1920, 1080);
                // Scales against a 1920x1080 reference, weighting width and height equally.
                scaler.matchWidthOrHeight = 0.5f;
            }
        }
        if (pcCanvas != null)
        {
            pcCanvas.gameObject.SetActive(!mobile);
            var scaler = pcCanvas.GetComponent<CanvasScaler>();
            if (scaler != null)
            {
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                scaler.referenceResolution = new Vector2(1920, 1080);
                scaler.matchWidthOrHeight = 0.5f;
            }
        }
        if (mobileControls != null)
        {
            mobileControls.SetActive(mobile);
        }
    }

    /// <summary>获取当前平台激活的 Canvas</summary>
    public static Canvas GetActiveCanvas()
    {
        // Returns null when no manager exists yet; the chosen canvas field may also be null.
        if (Instance == null) return null;
        return IsMobile ? Instance.mobileCanvas : Instance.pcCanvas;
    }

    /// <summary>获取当前平台激活的 Canvas GameObject</summary>
    public static GameObject GetActiveCanvasObject()
    {
        if (Instance == null) return null;
        return IsMobile
            ? (Instance.mobileCanvas != null ? Instance.mobileCanvas.gameObject : null)
            : (Instance.pcCanvas != null ? Instance.pcCanvas.gameObject : null);
    }
}
