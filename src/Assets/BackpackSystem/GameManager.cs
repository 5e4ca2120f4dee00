/*
 * Runs endless enemy waves and the coin count. Update spawns the first wave once StartMenu reports
 * that the game has started, and every kill adds coins for this run. When the live count reaches
 * zero, the next wave spawns. The run's coins stay separate from the total saved in PlayerPrefs
 * until CommitCoinsToTotal adds them. The coin labels are looked up under the active platform
 * canvas at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance wins.
    /// </summary>
    public static GameManager Instance;

    public GameObject enemyPrefab;
    public int enemiesPerWave = 10;
    public float spawnRange = 18f;

    public int coinsPerKill = 5;
    public Text coinText;
    public Text menuCoinText;

    private int currentEnemies = 0;
    private bool gameStarted = false;
    private int totalCoins = 0;      // 累计已提交的金币
    private int sessionCoins = 0;    // 本局未提交的金币

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // 启动时从 PlayerPrefs 加载累计金币
        totalCoins = PlayerPrefs.GetInt("TotalCoins", 0);

        // The labels are found by path under the active canvas. A path that is missing sets the
        // label to null, even if it was assigned in the Inspector.
        GameObject root = PlatformUIManager.GetActiveCanvasObject();
        if (root != null)
        {
            Transform rootTr = root.transform;
            coinText = rootTr.Find("CoinText")?.GetComponent<Text>();
            menuCoinText = rootTr.Find("StartPanel/TotalCoinText")?.GetComponent<Text>();
        }
    }

    /// <summary>
    /// Clearing gameStarted lets Update spawn a fresh first wave the next time StartMenu reports
    /// the game as started.
    /// </summary>
    public void ResetGame()
    {
        gameStarted = false;
        currentEnemies = 0;
        sessionCoins = 0;
        UpdateCoinText();
    }

    void SpawnWave()
    {
        for (int i = 0; i < enemiesPerWave; i++)
        {
            SpawnEnemy();
        }
    }

    void SpawnEnemy()
    {
        Vector3 pos = Vector3.zero;
        // Tries up to 30 random spots for one where a one-unit box at height 1 touches no
        // collider. If all 30 fail, the enemy spawns at the last spot tried.
        for (int attempt = 0; attempt < 30; attempt++)
        {
            pos = new Vector3(
                Random.Range(-spawnRange, spawnRange),
                1f,
                Random.Range(-spawnRange, spawnRange)
            );
            if (!Physics.CheckBox(pos, Vector3.one * 0.5f, Quaternion.identity))
                break;
        }

        Instantiate(enemyPrefab, pos, Quaternion.identity);
        currentEnemies++;
    }

    /// <summary>
    /// Each kill adds coinsPerKill to this run's coins, for example 10 kills at 5 give 50.
    /// </summary>
    public void EnemyKilled()
    {
        currentEnemies--;
        sessionCoins += coinsPerKill;
        UpdateCoinText();

        // A new wave of enemiesPerWave spawns only after the last live enemy is killed.
        if (currentEnemies <= 0)
        {
            SpawnWave();
        }
    }

    void UpdateCoinText()
    {
        if (coinText != null)
            coinText.text = "金币: " + sessionCoins + "\n累计: " + totalCoins;
        if (menuCoinText != null)
            menuCoinText.text = "累计金币: " + totalCoins;
    }

    /// <summary>
    /// 提交本局金币到累计
    /// </summary>
    public void CommitCoinsToTotal()
    {
        // Saves the new total to PlayerPrefs at once, so it survives a scene load or quit.
        totalCoins += sessionCoins;
        PlayerPrefs.SetInt("TotalCoins", totalCoins);
        PlayerPrefs.Save();
        UpdateCoinText();
    }

    /// <summary>
    /// 刷新菜单金币显示
    /// </summary>
    public void RefreshTotalCoins()
    {
        // Reloads the saved total, replacing any value held in memory.
        totalCoins = PlayerPrefs.GetInt("TotalCoins", 0);
        UpdateCoinText();
    }

    /// <summary>
    /// 清零累计金币
    /// </summary>
    public void ClearTotalCoins()
    {
        // Clears both the run's coins and the saved total.
        totalCoins = 0;
        sessionCoins = 0;
        PlayerPrefs.SetInt("TotalCoins", 0);
        PlayerPrefs.Save();
        UpdateCoinText();
    }

    void Update()
    {
        // Acts on the false-to-true change of the game's started state, so the first wave spawns
        // only once per start.
        if (!gameStarted && StartMenu.IsGameStarted)
        {
            gameStarted = true;
            SpawnWave();
        }
    }
}
