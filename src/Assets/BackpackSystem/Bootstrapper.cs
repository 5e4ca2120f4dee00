using UnityEngine;
using UnityEngine.SceneManagement;

public class Bootstrapper
{
    private const string SplashScene = "Splash";

    /// <summary>
    /// Runs before any scene loads and redirects to Splash unless skipped or already there.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void LoadSplashFirst()
    {
        Application.targetFrameRate = -1;   // -1 = 无限制
        QualitySettings.vSyncCount = 0;     // 关闭 vSync 才能自由设帧率

        if (StartMenu.SkipMenu) return;
        if (SceneManager.GetActiveScene().path.Contains(SplashScene)) return;
        SceneManager.LoadScene(SplashScene);
    }
}
