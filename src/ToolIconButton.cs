/*
 * Turns a side icon into a lockable button. In Start, if a lock type is set and UnlockManager
 * reports the icon locked, it adds a lock overlay and makes any Toggle on the object
 * non-interactive. Clicking a locked icon opens a video or purchase popup or shows a full-screen
 * ad, which can lead to Unlock. Clicking an unlocked icon plays a sound and fires onClickEvent,
 * either directly or through the Toggle's change handler.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
	public enum LockType
	{
		None, Iap, Video,FullScreen
	}

	[Header("Unlock Setting")] public string id;
	public LockType lockType;
	public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Decora;
	public float lockImgScale = 1f;
	public Sprite iapUnlockSprite;
	public Sprite adUnlockSprite;
	public Material unlockMat;
	public Vector2 lockImgPos;
	/// <summary>
	/// With a Toggle, true fires the event only on an off-to-on change, while false fires it on
	/// every change.
	/// </summary>
	public bool oneClick = true;
	/// <summary>
	/// When set, clicks play the cycling item_selection sounds instead of the common button sound.
	/// </summary>
	public bool isGoodMusic;

	private Toggle m_tg;
	/// <summary>
	/// Last toggle state seen, used to detect an off-to-on change.
	/// </summary>
	private bool m_tg_default;
	/// <summary>
	/// Non-null only while the icon is locked. Its sprite selects the unlock path in
	/// OnPointerClick.
	/// </summary>
	private Image m_lockImg;


	[Header("Call Funtions")]
	[SerializeField]
	private UnityEvent m_onClick = new UnityEvent();
	public UnityEvent onClickEvent
	{
		get
		{
			return m_onClick;
		}
	}

	void Start()
	{
		m_tg = GetComponent<Toggle>();
		if (m_tg)
		{
			m_tg.onValueChanged.AddListener(OnToggleChange);
			m_tg_default = m_tg.isOn;
		}

		if (lockType != LockType.None)
		{
			// Only Iap uses iapUnlockSprite; Video and FullScreen both use adUnlockSprite.
			var lockSprite = lockType == LockType.Iap ? iapUnlockSprite : adUnlockSprite;
			if (!UnlockManager.instance.GetSideIconUnlockStatus(this))
			{
				var go = new GameObject("lockImg");
				m_lockImg = go.AddComponent<Image>();

				m_lockImg.raycastTarget = false;

				m_lockImg.sprite = lockSprite;
				m_lockImg.material = unlockMat;
				m_lockImg.rectTransform.SetParent(transform);
				m_lockImg.transform.localPosition = new Vector3(lockImgPos.x, lockImgPos.y, -0.01f);
				m_lockImg.transform.localScale = Vector3.one * lockImgScale;
				m_lockImg.SetNativeSize();

				if (m_tg)
				{
					m_tg.interactable = false;
				}
			}
		}
	}

	private void OnEnable()
	{

	}

	private void OnDisable()
	{

	}

	/// <summary>
	/// Unsubscribes on the first ActivateADs result, so one ad unlocks the icon once.
	/// </summary>
	private void AdsRemoveHadler(AdType type)
	{
		if (type == AdType.ActivateADs)
		{
			PluginManager.Instance.OnAdsRemoveHandler -= AdsRemoveHadler;
			OnUnlock();
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Each branch also checks that the overlay sprite matches the lock type. Clicks that end a
		// drag are ignored.
		if (m_lockImg != null && lockType != LockType.None)
		{
			AudioManager.Instance.PlaySoundEffect( "UI/button_common", 1, 0, true);
			if (lockType == LockType.Video && m_lockImg.sprite == adUnlockSprite)
			{
				if (!eventData.dragging)
				{
					ShowVideoAlert();
				}
			}
			else if (lockType == LockType.Iap && m_lockImg.sprite == iapUnlockSprite)
			{
				if (!eventData.dragging)
				{
					ShowIapPopUp();
				}
			}
			else if (lockType == LockType.FullScreen && m_lockImg.sprite == adUnlockSprite)
			{
				if (!eventData.dragging)
				{
					PluginManager.Instance.adsPlugin.ShowAd((int)AdType.ActivateADs);
					// Subscribes after requesting the ad, and AdsRemoveHadler unlocks the icon
					// when the ActivateADs result arrives.
					PluginManager.Instance.OnAdsRemoveHandler += AdsRemoveHadler;
				}
			}
		}
		else
		{
			if (isGoodMusic)
			{
				// The clip index cycles 1 to 3. Example: when clickS is 3, the click plays
				// item_selection_3 and clickS becomes 4, so the next click resets it to 1 and
				// plays item_selection_1.
				if (GameManager.Instance.clickS > 3)
				{
					GameManager.Instance.clickS = 1;
				}
				AudioManager.Instance.PlaySoundEffect("Tools/item_selection_" + GameManager.Instance.clickS, 1, 0, true);
				GameManager.Instance.clickS++;
			}
			else
			{
				AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0, true);
			}

			// With a Toggle, the event fires from OnToggleChange instead, so it does not run
			// twice.
			if (m_tg == null)
			{
				onClickEvent.Invoke();
			}
		}
	}

	private void ShowVideoAlert()
	{
		// Passes this icon's id and OnUnlock, so the popup can unlock this icon after a video.
		Transform miniIapPopup = Instantiate(Resources.Load<Transform>("MiniIapPopup"));
		miniIapPopup.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
		miniIapPopup.localScale = Vector3.one;
		miniIapPopup.localPosition = Vector3.zero;

		IapPopUp script = miniIapPopup.GetComponent<IapPopUp>();
		script.shopType = iapShopType;
		script.SetVideoUnlockCallback(id, OnUnlock);
	}

	private void ShowIapPopUp()
	{
		Transform iapPopUp = Instantiate(Resources.Load<Transform>("IapPopUp"));
		iapPopUp.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
		iapPopUp.localScale = Vector3.one;
		iapPopUp.localPosition = Vector3.zero;
	}

	/// <summary>
	/// The bounce goes to the current x scale plus 0.2 and back. Both targets are read when the
	/// tweens are built, and the y and z scales also take the x value.
	/// </summary>
	private void OnUnlock()
	{
		Unlock();

		AudioManager.Instance.PlaySoundEffect( "Add/unlock_gift", 1, 0, true);

		Transform particle = Instantiate(Resources.Load<Transform>("IconParticle"));
		particle.transform.SetParent(transform);
		particle.transform.localScale = Vector3.one;
		particle.transform.localPosition = Vector3.zero;
		Destroy(particle.gameObject, 3);

		Sequence tween = DOTween.Sequence();
		tween.Append(transform.DOScale(transform.localScale.x + 0.2f, 0.2f));
		tween.Append(transform.DOScale(transform.localScale.x, 0.2f));
		tween.Play();
	}

	/// <summary>
	/// Saves the unlock first, then removes the overlay and re-enables the Toggle. Clearing
	/// m_lockImg sends later clicks down the unlocked branch.
	/// </summary>
	public void Unlock()
	{
		UnlockManager.instance.SaveSideIconUnlock(this);

		if (m_lockImg)
		{
			GameObject.Destroy(m_lockImg.gameObject);
		}

		if (m_tg)
		{
			m_tg.interactable = true;
		}
		m_lockImg = null;
	}

	/// <summary>
	/// Receives every Toggle value change and decides from oneClick whether to fire onClickEvent.
	/// </summary>
	private void OnToggleChange(bool isOn)
	{
		if (oneClick)
		{
			if (isOn && m_tg_default != isOn)
			{
				onClickEvent.Invoke();
			}
			m_tg_default = isOn;
		}
		else
		{
			onClickEvent.Invoke();
		}
	}

}
