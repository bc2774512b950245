using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The book of cities in the competition: one page for each of the seven cities. AutoFlip turns
/// it; the page it lies open at shows on pageImg.
/// </summary>
public class Book : MonoBehaviour
{
    public Image pageImg;

    private List<Sprite> m_pageList = new List<Sprite>();

    /// <summary>
    /// Loads the seven pages' pictures, and opens the book at the first one.
    /// </summary>
    public void SetPic()
    {
        m_pageList.Clear();
        for (int i = 1; i <= 7; i++)
        {
            m_pageList.Add(ResManager.Instance.GetAsset("CTW0022/Lv7/book/" + i + ".png", ResManager.AssetPath.StreamingAssets).sprite);
        }
        ShowPage(1);
    }

    /// <summary>
    /// Shows the picture of page 1..7; a book whose pictures are not loaded keeps its page.
    /// </summary>
    public void ShowPage(int page)
    {
        if (page >= 1 && page <= m_pageList.Count)
        {
            pageImg.sprite = m_pageList[page - 1];
        }
    }
}
