using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Full-screen coloured layer that blocks input, on an overlay canvas above the page (shown black
/// before an interstitial ad).
/// </summary>
public class NewBlockLayer : MonoBehaviour {

    private static NewBlockLayer m_instance;

    private Image mask;

    void Awake()
    {
        m_instance = this;
        Canvas canvas = gameObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.sortingOrder = 1000;
        GameObject maskObj = new GameObject("Mask");
        RectTransform rect = maskObj.AddComponent<RectTransform>();
        rect.SetParent(transform, false);
        // The overlay canvas measures the screen in pixels, so this size covers all of it.
        rect.sizeDelta = new Vector2(Screen.width, Screen.height);
        mask = maskObj.AddComponent<Image>();
    }

    /// <summary>
    /// Shows the layer in the given colour, fading in over 0.5 s when isFade; callBack runs once it
    /// is fully shown.
    /// </summary>
    public static void Show(Color color, bool isFade, Action callBack)
    {
        if (!m_instance) {
            new GameObject("NewBlockLayer").AddComponent<NewBlockLayer>();
        }

        m_instance.mask.DOKill(false);
        if (isFade) {
            m_instance.mask.color = new Color(color.r, color.g, color.b, 0);
            m_instance.mask.DOFade(color.a, 0.5f).OnComplete(() => {
                if (callBack != null) {
                    callBack();
                }
            });
        } else {
            m_instance.mask.color = color;
            if (callBack != null) {
                callBack();
            }
        }
    }

    /// <summary>
    /// Removes the layer after delay seconds of scaled time, fading out over 0.5 s when isFade.
    /// </summary>
    public static void Remove(float delay = 0, bool isFade = true)
    {
        if (m_instance) {
            m_instance.StartCoroutine(m_instance.Dispose(delay, isFade));
        }
    }

    IEnumerator Dispose(float delay, bool isFade)
    {
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }
        if (isFade) {
            yield return mask.DOFade(0, 0.5f).WaitForCompletion();
        }
        if (m_instance == this) {
            m_instance = null;
        }
        Destroy(gameObject);
    }
}
