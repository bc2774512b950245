using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns the book of cities page by page. The page the book lies open at is the chosen city,
/// GameManager.myPage. The swipe sets m_isFigerCompelete as a turn starts; it is cleared when
/// the book lies open at the asked page, so no swipe starts a second turn meanwhile.
/// </summary>
public class AutoFlip : MonoBehaviour
{
    public bool m_isFigerCompelete;

    private const float FlipTime = 0.5f;

    /// <summary>
    /// Turns to page 1..7 when its city is reached (PlayerPrefs "airPort"); a city not reached
    /// yet is not turned to.
    /// </summary>
    public void GoPage(int page)
    {
        if (page < 1 || page > PlayerPrefs.GetInt("airPort", 1))
        {
            m_isFigerCompelete = false;
            return;
        }
        m_isFigerCompelete = true;
        StopAllCoroutines();
        StartCoroutine(FlipTo(page));
    }

    private IEnumerator FlipTo(int page)
    {
        while (GameManager.Instance.myPage != page)
        {
            AudioManager.Instance.PlaySoundEffect("LVAll/toolspageturn");
            yield return new WaitForSeconds(FlipTime);
            GameManager.Instance.myPage += page > GameManager.Instance.myPage ? 1 : -1;
            GetComponent<Book>().ShowPage(GameManager.Instance.myPage);
        }
        // The book's buttons come on at the page, as InBook turns them on at the first city.
        foreach (Button btn in Lv7Controller.Instance.ui.bookRt.GetComponentsInChildren<Button>())
        {
            btn.enabled = true;
        }
        m_isFigerCompelete = false;
    }
}
