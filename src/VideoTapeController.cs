using DG.Tweening;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup that ends the competition: it plays the frames that Lv7View recorded of the show
/// (LocalSave/0..SaveSprCount-1) over and over, offers to save them into one of the two video
/// slots (MoveSave1, MoveSave2) with the save-progress popup, and on close dispatches
/// LAST_LV_FINISH.
/// </summary>
public class VideoTapeController : MonoBehaviour
{
    public Image maskImg;
    public Transform container;
    public Image videoImg;

    /// <summary>
    /// The show was recorded a frame every 0.1 s, and plays back at that pace.
    /// </summary>
    private const float FrameTime = 0.1f;

    private string m_path;
    private int m_count;
    private Texture2D m_tex2d;
    private Sprite m_sprite;
    private bool m_saved;
    private Action<bool> m_callBack;

    /// <summary>
    /// Needs the "VideoTape" prefab in Resources and an object tagged Canvas. Returns null when the
    /// prefab is missing.
    /// </summary>
    public static VideoTapeController CreateAlert()
    {
        RectTransform prefab = Resources.Load<RectTransform>("VideoTape");
        if (prefab)
        {
            RectTransform trans = Instantiate(prefab);
            trans.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            trans.localScale = Vector3.one;
            trans.localPosition = Vector3.zero;
            return trans.GetComponent<VideoTapeController>();
        }
        return null;
    }

    /// <summary>
    /// Pops in and starts the playback. callBack gets, after the close, whether the video was
    /// saved.
    /// </summary>
    public void Show(Action<bool> callBack = null)
    {
        m_callBack = callBack;
        m_path = Application.persistentDataPath + "/LocalSave/";
        m_count = PlayerPrefs.GetInt("SaveSprCount", 0);
        // Closed until the pop-in ends, as the other popups are.
        enabled = false;
        container.localScale = Vector3.zero;
        maskImg.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(() =>
        {
            enabled = true;
        });
        StartCoroutine(PlayFrames());
    }

    private IEnumerator PlayFrames()
    {
        m_tex2d = new Texture2D(2, 2);
        for (int i = 0; m_count > 0; i = (i + 1) % m_count)
        {
            m_tex2d.LoadImage(File.ReadAllBytes(m_path + i + ".png"));
            if (m_sprite == null)
            {
                m_sprite = Sprite.Create(m_tex2d, new Rect(0, 0, m_tex2d.width, m_tex2d.height), Vector2.one * 0.5f);
                videoImg.sprite = m_sprite;
            }
            yield return new WaitForSeconds(FrameTime);
        }
    }

    /// <summary>
    /// Saves the video once. The popup cannot close until the save-progress popup has closed.
    /// </summary>
    public void OnClickSave()
    {
        if (!enabled || m_saved)
            return;
        m_saved = true;
        enabled = false;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        GameManager.Instance.saveValue = 0;
        SaveVideoController bar = SaveVideoController.CreateAlert();
        bar.Show("Saving...", () =>
        {
            StartCoroutine(SaveFrames(bar));
        }, () =>
        {
            enabled = true;
        });
    }

    /// <summary>
    /// Copies the frames, ten a frame, into the empty slot, or into the one saved longer ago when
    /// both hold a video. saveValue follows the copy, and the save-progress popup closes itself
    /// at 1.
    /// </summary>
    private IEnumerator SaveFrames(SaveVideoController bar)
    {
        string slot = Application.persistentDataPath + "/MoveSave1/";
        string slot2 = Application.persistentDataPath + "/MoveSave2/";
        if (Directory.GetFiles(slot).Length > 0 && (Directory.GetFiles(slot2).Length == 0
            || Directory.GetLastWriteTime(slot2) < Directory.GetLastWriteTime(slot)))
        {
            slot = slot2;
        }
        foreach (string file in Directory.GetFiles(slot))
        {
            File.Delete(file);
        }
        // The recording may have written its last frame after the popup opened.
        int count = PlayerPrefs.GetInt("SaveSprCount", 0);
        for (int i = 0; i < count; i++)
        {
            File.Copy(m_path + i + ".png", slot + i + ".png");
            GameManager.Instance.saveValue = (float)i / count;
            bar.CreateBar();
            if (i % 10 == 9)
            {
                yield return null;
            }
        }
        GameManager.Instance.saveValue = 1;
        bar.CreateBar();
    }

    public void OnClickClose()
    {
        if (!enabled)
            return;
        enabled = false;
        AudioManager.Instance.PlaySoundEffect("UI/button_shop_close");
        container.DOScale(0, 0.5f).SetEase(Ease.InBack);
        maskImg.DOFade(0f, 0.3f).SetDelay(0.3f).OnComplete(() =>
        {
            Destroy(gameObject);
            Messenger.DispatchEvent(GameManager.LAST_LV_FINISH);
            if (m_callBack != null)
            {
                m_callBack(m_saved);
            }
        });
    }

    void OnDestroy()
    {
        if (m_sprite != null)
        {
            DestroyImmediate(m_sprite);
        }
        if (m_tex2d != null)
        {
            DestroyImmediate(m_tex2d);
        }
    }
}
