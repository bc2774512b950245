using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

/// <summary>
/// IOS 非抢占通知内部黑屏遮罩
/// </summary>
public class IOSResumeBlockLayer : MonoBehaviour {

    /// <summary>
    /// Instantiate runs the prefab's Awake before it returns, and Awake sets m_instance, so the
    /// code below can use it at once.
    /// </summary>
    private static IOSResumeBlockLayer m_instance;

    [SerializeField]
    private Image mask;
    [SerializeField]
    private Image image;

    void Awake()
    {
        m_instance = this;
    }

    /// <summary>
    /// 创建一个遮罩
    /// </summary>
    /// <param name="isFade">是否有淡入效果</param>
    /// <param name="callBack"></param>
    public static void Show(bool isFade = false, Action callBack = null)
    {
        if (!m_instance) {
            Instantiate (Resources.Load<IOSResumeBlockLayer> ("CTW0022/IOSResumeBlockLayer"));
        }
        // A removal still waiting out its delay would destroy the layer being shown again.
        m_instance.StopAllCoroutines ();

        if (isFade) {
            // Killing without completing drops a pending fade-out, so its OnComplete never
            // destroys the layer while it is being shown again.
            m_instance.image.DOKill (false);
            m_instance.image.color = new Color (1, 1, 1, 0);
            m_instance.image.DOFade (1, 0.5f);
            m_instance.mask.DOKill (false);
            m_instance.mask.color = new Color (1, 1, 1, 0);
            m_instance.mask.DOFade (1, 0.5f).OnComplete (() => {
                if (callBack != null) {
                    callBack ();
                }
            });
        } else {
            // Without a fade, only the mask is made opaque; the image keeps its current colour.
            // A pending fade-out of the mask is dropped, so it cannot destroy the layer.
            m_instance.mask.DOKill (false);
            m_instance.mask.color = Color.white;
            if (callBack != null) {
                callBack ();
            }
        }
    }

    /// <summary>
    /// 移除遮罩
    /// </summary>
    /// <param name="delay">移除的延迟时间</param>
    /// <param name="isFade">是否有淡出效果</param>
    /// <param name="callBack">遮罩隐藏后的回调</param>
    public static void Remove(float delay = 0f,bool isFade = false, Action callBack = null)
    {
        if (m_instance) {
            m_instance.StartCoroutine (m_instance.Dispose (delay,isFade,callBack));
        }
    }

    IEnumerator Dispose(float delay,bool isFade,Action callBack)
    {
        // WaitForSeconds counts scaled time, so the delay depends on Time.timeScale.
        yield return new WaitForSeconds (delay);
        if (isFade) {
            m_instance.image.DOKill (false);
            m_instance.image.DOFade (0,0.5f);

            m_instance.mask.DOKill (false);
            m_instance.mask.DOFade (0,0.5f).OnComplete (()=>{
                if (callBack != null) {
                    callBack();
                }
                // The callback runs while the layer still exists; the layer is destroyed after it.
                Destroy (m_instance.gameObject);
                m_instance = null;
            });
        } else {
            if (callBack != null) {
                callBack ();
            }
            Destroy (m_instance.gameObject);
            m_instance = null;
        }
    }
}
