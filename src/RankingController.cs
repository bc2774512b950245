using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ranking window on the map: the player's rank and fans. The map makes it on loading, with its
/// root at zero scale, and shows it from the ranking button or after a competition. Closing it
/// dispatches MAP_RANKING_AFTER, on which the map goes on.
/// </summary>
public class RankingController : MonoBehaviour
{
    public Image maskImg;
    public Transform container;

    public Text rankTxt;
    public Text fansTxt;

    private Action<bool> m_callBack;

    public static RankingController CreateAlert()
    {
        RankingController prefab = Resources.Load<RankingController>("Ranking");
        return prefab ? Instantiate(prefab, GameObject.FindGameObjectWithTag("Canvas").transform) : null;
    }

    public void Show(Action<bool> callBack = null)
    {
        Messenger.DispatchEvent("MAP_WINDOW_OPEN");
        m_callBack = callBack;

        rankTxt.text = MainRole.Instance.rank.ToString();
        fansTxt.text = MainRole.Instance.role.fans.ToString();

        transform.localScale = Vector3.one;
        container.localScale = Vector3.zero;
        maskImg.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f);
        // Dragging comes back when the map goes on after MAP_RANKING_AFTER.
        GameManager.Instance.canDrag = false;
    }

    public void OnClickClose()
    {
        if (!enabled)
        {
            return;
        }
        enabled = false;
        AudioManager.Instance.PlaySoundEffect("UI/button_shop_close");
        container.DOScale(0f, 0.5f).SetEase(Ease.InBack);
        maskImg.DOFade(0f, 0.3f).SetDelay(0.3f).OnComplete(() =>
        {
            Destroy(gameObject);
            if (m_callBack != null)
            {
                m_callBack(true);
            }
            Messenger.DispatchEvent("MAP_WINDOW_CLOSE");
            Messenger.DispatchEvent("MAP_RANKING_AFTER");
        });
    }
}
