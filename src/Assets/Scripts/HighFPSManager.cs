using UnityEngine;

/// <summary>
/// 在游戏启动时持久化设置目标帧率，覆盖掉各场景自身的 Inspector 默认值
/// </summary>
public class HighFPSManager : MonoBehaviour
{
    void Start()
    {
        // 默认解除 60FPS 限制
        Application.targetFrameRate = PlayerPrefs.GetInt("TargetFPS", -1);
        QualitySettings.vSyncCount = 0; // 关闭垂直同步

        // 使用 Invoke 来延迟执行，以确保在其他脚本的 Awake/Start 之后再次应用帧率
        Invoke("Reapply", 1.0f);
    }

    void Reapply()
    {
        Application.targetFrameRate = PlayerPrefs.GetInt("TargetFPS", -1);
    }
}
