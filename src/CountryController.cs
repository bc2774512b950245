using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The country picker, opened from the profile. Each flag's button passes its flag's art (a path
/// under streaming assets, set in the inspector); the pick is saved as "RoleCountry" and
/// UPDATE_COUNTRY tells the open profile to show it.
/// </summary>
public class CountryController : MonoBehaviour
{
    public Image maskImg;
    public Transform container;

    private Action<bool> m_callBack;

    public void Show(Action<bool> callBack = null)
    {
        m_callBack = callBack;
        container.localScale = Vector3.zero;
        maskImg.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f);
    }

    public void OnCountryClick(string flagPath)
    {
        PlayerPrefs.SetString("RoleCountry", flagPath);
        PlayerPrefs.Save();
        Messenger.DispatchEvent("UPDATE_COUNTRY");
        if (m_callBack != null)
        {
            m_callBack(true);
        }

        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        container.DOScale(0f, 0.5f).SetEase(Ease.InBack);
        maskImg.DOFade(0f, 0.3f).SetDelay(0.3f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    public static CountryController CreateAlert()
    {
        CountryController prefab = Resources.Load<CountryController>("Country");
        return prefab ? Instantiate(prefab, GameObject.FindGameObjectWithTag("Canvas").transform) : null;
    }
}
