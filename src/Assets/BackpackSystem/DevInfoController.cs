/*
 * Shows an info panel when the open button is clicked and hides it when the close button is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevInfoController : MonoBehaviour
{
    public GameObject infoPanel;
    public Button openButton;
    public Button closeButton;
    public GameObject startPanel;

    void Start()
    {
        // The panel starts hidden whatever its state in the scene.
        if (infoPanel != null)
            infoPanel.SetActive(false);

        if (openButton != null)
            openButton.onClick.AddListener(ShowPanel);

        if (closeButton != null)
            closeButton.onClick.AddListener(HidePanel);
    }

    void ShowPanel()
    {
        if (infoPanel != null)
            infoPanel.SetActive(true);
    }

    void HidePanel()
    {
        if (infoPanel != null)
            infoPanel.SetActive(false);
    }
}
