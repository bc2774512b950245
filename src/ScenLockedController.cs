/*
 * Places a lock over a scene: it fades in a mask, pops and pulses a lock button, and opens a
 * purchase popup that offers a video unlock. The lock leaves through Remove, reached either by a
 * finished video unlock, which also saves the scene as unlocked, or by the EVENT_UNLOCK_LEVEL
 * message.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityCommonAPI;

public class ScenLockedController : MonoBehaviour
{
	public static ScenLockedController Instance;
	public Image mask;
	public Transform lockBtn;
	[HideInInspector]
	public string unlockId;
	public Action removed;
	private Tween m_yoyoTween;
	private Vector3 m_LockSc;
	/// <summary>
	/// m_LockSc keeps the scale set in the prefab, so the pop and the 1.1 times pulse are relative
	/// to it. The button stays disabled until the fade, the pop and a 0.25-second pause are over.
	/// </summary>
	IEnumerator Start ()
	{
		Instance = this;
		m_LockSc = lockBtn.localScale;
		mask.color = new Color (0, 0, 0, 0);
		lockBtn.localScale = Vector3.zero;
		lockBtn.GetComponent<Button> ().enabled = false;
		yield return mask.DOFade (0.7f, 0.25f).WaitForCompletion ();
		yield return lockBtn.DOScale (m_LockSc, 0.5f).SetEase (Ease.OutBack).WaitForCompletion ();
		m_yoyoTween = lockBtn.transform.DOScale (m_LockSc * 1.1f, 1f).SetLoops (-1, LoopType.Yoyo);
		yield return new WaitForSeconds (0.25f);
		ShowVideoAlert ();
		lockBtn.GetComponent<Button> ().enabled=true;
		Messenger.AddListener("EVENT_UNLOCK_LEVEL",Remove);
	}
	void ShowVideoAlert ()
	{
		string perfabName="MiniIapPopup";
		Transform indicator=(Transform)Instantiate(Resources.Load<Transform>(perfabName));
		indicator.SetParent(transform.parent);
		indicator.localScale=Vector3.one;
		indicator.localPosition=Vector3.zero;
		IapPopUp iap=indicator.GetComponent<IapPopUp>();
		iap.shopType=IapPopUp.IapShopType.Full_Level;
		iap.SetVideoUnlockCallback(unlockId,OnUnlock);
	}
	void OnUnlock ()
	{
		UnlockManager.instance.SaveMapSceneUnlocked(unlockId);
        Remove();
	}

	public void OnClickLock ()
	{
		// m_yoyoTween is set only after the intro and cleared in Remove, so clicks during either
		// one do nothing.
		if (this.enabled&&m_yoyoTween!=null) {
			AudioManager.Instance.PlaySoundEffect("UI/button_common",1);
			ShowVideoAlert ();
		}
	}
	/// <summary>
	/// Unsubscribes first so a later message cannot start a second removal. The removed callback
	/// runs before the object is destroyed.
	/// </summary>
	public void Remove ()
	{
		AudioManager.Instance.PlaySoundEffect("UI/congratulations",1);
		Messenger.RemoveListener("EVENT_UNLOCK_LEVEL",Remove);
        this.enabled = false;
        m_yoyoTween.Kill(false);
        m_yoyoTween = null;
        lockBtn.DOScale(0, 0.4f).SetEase(Ease.InBack);
        mask.DOFade(0f, 0.25f).SetDelay(0.3f).OnComplete(() =>
        {
            if (removed != null)
                removed();
            Destroy(gameObject);
            Instance = null;
        });
	}

	void OnDestroy ()
	{
		// A lock destroyed with its scene, before Remove, drops its unlock listener too.
		Messenger.RemoveListener("EVENT_UNLOCK_LEVEL",Remove);
	}
}
