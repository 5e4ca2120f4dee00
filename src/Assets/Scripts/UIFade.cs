/*
 * Fades a CanvasGroup's alpha over fadeDuration in a coroutine, turning the object on before a
 * fade in and off after a fade out.
 */
using UnityEngine;
using System.Collections;

public class UIFade : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public float fadeDuration = 0.25f;

    private Coroutine fadeRoutine;

    public void FadeIn(System.Action onComplete = null)
    {
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
            canvasGroup = gameObject.AddComponent<CanvasGroup>();

        gameObject.SetActive(true);
        // Any running fade is stopped first, so two fades never drive the alpha at once.
        if (fadeRoutine != null)
            StopCoroutine(fadeRoutine);
        fadeRoutine = StartCoroutine(Fade(0f, 1f, onComplete));
    }

    public void FadeOut(System.Action onComplete = null)
    {
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
            canvasGroup = gameObject.AddComponent<CanvasGroup>();

        if (fadeRoutine != null)
            StopCoroutine(fadeRoutine);
        fadeRoutine = StartCoroutine(Fade(1f, 0f, () =>
        {
            gameObject.SetActive(false);
            if (onComplete != null)
                onComplete();
        }));
    }

    IEnumerator Fade(float from, float to, System.Action onComplete)
    {
        float elapsed = 0f;
        canvasGroup.alpha = from;
        while (elapsed < fadeDuration)
        {
            // Unscaled time lets fades run while Time.timeScale is 0, as on the start menu; 0.25 s
            // at 60 fps takes about 15 frames.
            elapsed += Time.unscaledDeltaTime;
            canvasGroup.alpha = Mathf.Lerp(from, to, elapsed / fadeDuration);
            yield return null;
        }
        // Snapping to the end value covers a fadeDuration of zero or less, where the loop never
        // runs.
        canvasGroup.alpha = to;
        if (onComplete != null)
            onComplete();
    }
}
