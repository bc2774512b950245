/*
 * Shows a level-picker popup: it starts transparent and 950 units above its resting spot, fades
 * the mask in, and drops the panel into place. The component's own enabled flag serves as an input
 * lock, so clicks count only after the drop ends. Picking a level stores its index and flips that
 * level's icon to reveal a random boy or girl with a random animation and that level's voice line.
 * The popup then shrinks away and spawns a Loading object aimed at the matching scene.
 */
using UnityEngine;

using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

public class LevelSelectPopup : MonoBehaviour
{
	public Image mask;
	public RectTransform container;

	public GameObject boy;
	public GameObject girl;

	/// <summary>
	/// Index 0–3 of the picked level; it chooses both the voice line and the entry of lvs, so an
	/// index outside 0–3 plays no voice and throws when lvs is indexed.
	/// </summary>
	private int m_NextLv;

	void Awake()
	{
		Color c = mask.color;
		c.a = 0;
		mask.color = c;
		container.anchoredPosition = new Vector2(0, 950);
	}

	void Start()
	{
		mask.DOFade(0.5f, 0.25f);
		// The lock stays on for the 0.6 s delay plus the 0.75 s drop; only the tween's completion
		// opens it.
		enabled = false;
		container.DOAnchorPosY(0, 0.75f).SetEase(Ease.OutBack).SetDelay(0.6f).OnComplete(() =>
		{
			enabled = true;
		});
	}

	public void OnClickClose()
	{
		if (enabled == false) return;
		enabled = false;
		AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
		container.DOScale(0, 0.5f).SetEase(Ease.InBack);
		mask.DOFade(0, 0.3f).SetDelay(0.3f).OnComplete(() =>
		{
			Destroy(gameObject);
		});
	}

	public void OnSelectLv(int lv)
	{
		if (enabled == false) return;
		m_NextLv = lv;
		enabled = false;
		AudioManager.Instance.PlaySoundEffect("UI/button_common");
		// The icon is found by child name, e.g. level 2 looks up "L2".
		Transform icon = container.Find("L" + lv);
		StartCoroutine(ShowIcon(icon));
	}

	IEnumerator ShowIcon(Transform icon)
	{
		// The existing boy or girl object is moved under the icon, each with a one-in-two chance,
		// rather than a copy being made.
		Transform child = Random.value > 0.5f ? boy.transform : girl.transform;

		child.parent = icon;
		child.localPosition = Vector3.zero;
		child.localScale = Vector3.one * 100;

		// Scaling X to 0 and back gives a card flip; the "Image" child is removed at the midpoint,
		// while the icon is edge-on.
		yield return icon.DOScaleX(0, 0.5f).WaitForCompletion();

		Destroy(icon.Find("Image").gameObject);
		Animator anim = icon.GetComponentInChildren<Animator>(true);
		anim.gameObject.SetActive(true);
		anim.Play("None");

		yield return icon.DOScaleX(1, 0.5f).WaitForCompletion();

		yield return new WaitForSeconds(0.1f);

		anim.enabled = true;
		
		// The integer Random.Range leaves out its upper bound, so this picks anim1 to anim4.
		int animIdx = Random.Range(1, 5);
		anim.Play("anim" + animIdx);

		if (m_NextLv == 0) {
			AudioManager.Instance.PlaySoundEffect("VO/map/map bath");
		} else if (m_NextLv == 1) {
			AudioManager.Instance.PlaySoundEffect("VO/map/map kitchen");
		} else if (m_NextLv == 2) {
			AudioManager.Instance.PlaySoundEffect("VO/map/map dress up");
		} else if (m_NextLv == 3) {
			AudioManager.Instance.PlaySoundEffect("VO/map/map sleep");
		}

		yield return new WaitForSeconds(1);
		AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
		container.DOScale(0, 0.5f).SetEase(Ease.InBack);
		// Only the fade is awaited; the shrink started above runs alongside it.
		yield return mask.DOFade(0, 0.3f).SetDelay(0.3f).WaitForCompletion();

		string[] lvs = new string[] {
			"lv1",
			"lv2",
			"lv3",
			"lv4"
		};

		Loading loading = Instantiate(Resources.Load<Loading>("Loading"));
		loading.nextScene = lvs[m_NextLv];
	}

	public static void Show()
	{
		// If the prefab can't be loaded, nothing happens and no error is raised.
		RectTransform rt = Resources.Load<RectTransform>("LevelSelectPopup");

		if (rt) {
			RectTransform instance = Instantiate(rt);
			instance.SetParent(GameObject.Find("/Canvas").transform);
			instance.localScale = Vector3.one;
			instance.localPosition = Vector3.zero;
		}
	}
}
