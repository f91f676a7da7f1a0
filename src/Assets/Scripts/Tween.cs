/*
 * ScaleTo and ImageColorTo record the start value and hand a lerp to Run. Run picks the
 * MonoBehaviour that hosts the Animate coroutine. Animate feeds each frame's eased progress, from
 * 0 to 1, into that lerp.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple tweens: a coroutine lerps the value over time (scaled time).
/// </summary>
public static class Tween
{
    public enum EaseType
    {
        Linear,
        CubeIn
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time, EaseType easeType)
    {
        Transform targetTransform = target.transform;
        Vector3 from = targetTransform.localScale;
        Run(target, time, easeType, t => targetTransform.localScale = Vector3.Lerp(from, scale, t));
    }

    public static void ImageColorTo(GameObject target, Color color, float time, EaseType easeType)
    {
        Image image = target.GetComponent<Image>();
        if (image == null)
        {
            // A target without an Image gets no tween.
            return;
        }
        Color from = image.color;
        Run(target, time, easeType, t => image.color = Color.Lerp(from, color, t));
    }

    /// <summary>
    /// The coroutine runs on a component of the target itself, or on InitializeTTT when the target is inactive.
    /// </summary>
    private static void Run(GameObject target, float time, EaseType easeType, Action<float> apply)
    {
        // Coroutines stop when the host's object is inactive, so an inactive target, or one
        // without any MonoBehaviour, is animated by the persistent InitializeTTT instead.
        MonoBehaviour host = target.activeInHierarchy ? target.GetComponent<MonoBehaviour>() : null;
        if (host == null)
        {
            host = InitializeTTT.Instance;
        }
        host.StartCoroutine(Animate(target, time, easeType, apply));
    }

    private static IEnumerator Animate(GameObject target, float time, EaseType easeType, Action<float> apply)
    {
        float elapsed = 0f;
        while (elapsed < time)
        {
            // The first value is applied a frame after the start. A time of 0 skips the loop and
            // jumps straight to the end value.
            yield return null;
            if (target == null)
            {
                // A destroyed target ends the tween without the final apply.
                yield break;
            }
            elapsed += Time.deltaTime;
            // Progress is clamped to 1 so the last frame does not overshoot; with CubeIn, half the
            // time gives 0.5 cubed, which is 0.125 of the way.
            apply(Ease(Mathf.Clamp01(elapsed / time), easeType));
        }
        // This sets the exact end value after deltaTime steps that don't land on time.
        apply(1f);
    }

    private static float Ease(float t, EaseType easeType)
    {
        switch (easeType)
        {
            case EaseType.CubeIn:
                return t * t * t;
            default:
                return t;
        }
    }
}
