/*
 * Makes an object searchable. Each frame it measures the distance to the object named Player. On
 * entering or leaving searchRadius it tints its renderers and shows or hides a floating prompt
 * built in Start. Pressing F or the mobile search button while in range hides both and asks
 * ContainerLootUI to open this container.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchableContainer : MonoBehaviour
{
    [Header("容器设置")]
    public string containerName = "保险箱";
    public int minItems = 1;
    public int maxItems = 3;
    public float searchRadius = 2.5f;

    [Header("物资池（在编辑器中预填充）")]
    public ItemData[] itemPool;

    [Header("外观")]
    public Color highlightColor = new Color(0.3f, 0.8f, 0.3f, 0.5f);

    private Renderer[] renderers;
    private Color[] originalColors;
    private bool playerInRange = false;
    private GameObject searchPrompt;

    void Start()
    {
        renderers = GetComponentsInChildren<Renderer>();
        // Original colors are saved per renderer so the highlight can be undone. Renderers without
        // _Color keep a default entry and are never tinted.
        originalColors = new Color[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
            if (renderers[i].material.HasProperty("_Color"))
                originalColors[i] = renderers[i].material.color;

        // The prompt is built in code as a child placed 1.5 units above the container, and it
        // starts hidden.
        searchPrompt = new GameObject("SearchPrompt");
        searchPrompt.transform.SetParent(transform, false);
        searchPrompt.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        TextMesh tm = searchPrompt.AddComponent<TextMesh>();
        tm.text = "按 F 搜索";
        tm.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
        tm.fontSize = 64;
        tm.characterSize = 0.05f;
        tm.alignment = TextAlignment.Center;
        tm.color = Color.white;
        tm.anchor = TextAnchor.MiddleCenter;
        MeshRenderer mr = searchPrompt.GetComponent<MeshRenderer>();
        if (mr != null) mr.sortingOrder = 100;
        searchPrompt.SetActive(false);
    }

    void Update()
    {
        if (!StartMenu.IsGameStarted) return;

        GameObject player = GameObject.Find("Player");
        if (player == null) return;

        float dist = Vector3.Distance(transform.position, player.transform.position);
        bool inRange = dist <= searchRadius;

        // Acts only on transitions, so the colors and prompt change once per entry or exit rather
        // than every frame.
        if (inRange && !playerInRange)
        {
            playerInRange = true;
            HighlightContainer(true);
            if (searchPrompt != null) searchPrompt.SetActive(true);
        }
        else if (!inRange && playerInRange)
        {
            playerInRange = false;
            HighlightContainer(false);
            if (searchPrompt != null) searchPrompt.SetActive(false);
        }

        // Each press while in range opens the search again.
        if (inRange && (Input.GetKeyDown(KeyCode.F) || MobileInput.searchDown))
            Search();
    }

    void LateUpdate()
    {
        // Points the prompt's forward direction away from the camera, which is the direction a
        // TextMesh must face to read correctly.
        if (searchPrompt != null && searchPrompt.activeSelf && Camera.main != null)
            searchPrompt.transform.rotation = Quaternion.LookRotation(
                searchPrompt.transform.position - Camera.main.transform.position);
    }

    void HighlightContainer(bool on)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] != null && renderers[i].material.HasProperty("_Color"))
                renderers[i].material.color = on ? highlightColor : originalColors[i];
        }
    }

    void Search()
    {
        // playerInRange stays true, so the prompt and highlight do not return until the player
        // leaves the radius and comes back in.
        if (searchPrompt != null) searchPrompt.SetActive(false);
        HighlightContainer(false);

        ContainerLootUI loot = ContainerLootUI.Instance;
        if (loot != null)
            loot.OpenContainer(this);
    }
}
