using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map's overlay: the level objects' colliders, the buttons, the coach who announces a newly
/// opened level, the text of the intro dialogue and the portrait on the profile button.
/// </summary>
public class MapUi : CommonUIManager
{
    /// <summary>
    /// Parts of the overlay hidden while the coach speaks.
    /// </summary>
    public GameObject hideObj;

    /// <summary>
    /// The coach's line for each level, by level - 1: her bubble, and its voice on an AudioSource.
    /// </summary>
    public List<GameObject> coatchLineList;

    public TextMesh startTxtMesh;

    public Image roleImg;
    public Image tempImg;

    /// <summary>
    /// Seconds the coach's line stays before the map goes on.
    /// </summary>
    private const float COATCHTIME = 3f;

    private List<BoxCollider2D> m_lvBc2dList = new List<BoxCollider2D>();
    private GameObject m_coatchLine;

    public override void PreLoad()
    {
        BindController();

        foreach (GameObject line in coatchLineList)
        {
            line.SetActive(false);
        }

        // The competition may have changed the figures since the last visit.
        SetRoleInfo();
    }

    /// <summary>
    /// The level objects Lv1Obj..Lv7Obj are found by name: the map's view meets them only through
    /// the ray cast.
    /// </summary>
    public override void BindController()
    {
        for (int i = 1; i <= 7; i++)
        {
            m_lvBc2dList.Add(GameObject.Find("Lv" + i + "Obj").GetComponent<BoxCollider2D>());
        }
    }

    public void ShowClickBc2d(bool show)
    {
        foreach (BoxCollider2D bc2d in m_lvBc2dList)
        {
            bc2d.enabled = show;
        }
    }

    public void ShowObj()
    {
        hideObj.SetActive(true);
    }

    public void ShowBtnClick()
    {
        SetBtnClick(true);
    }

    private void SetBtnClick(bool click)
    {
        foreach (Button btn in GetComponentsInChildren<Button>(true))
        {
            btn.interactable = click;
        }
    }

    /// <summary>
    /// The overlay steps back and the coach says the line of the level, then cb. The line stays
    /// until OverCoatchPlay.
    /// </summary>
    public void PlayByCoatch(int lv, Action cb)
    {
        hideObj.SetActive(false);
        SetBtnClick(false);

        m_coatchLine = coatchLineList[lv - 1];
        m_coatchLine.SetActive(true);
        m_coatchLine.GetComponent<AudioSource>().Play();

        AfterTime(COATCHTIME, cb);
    }

    public void OverCoatchPlay()
    {
        m_coatchLine.SetActive(false);
    }

    public void SetStartTxtMesh(string txt)
    {
        startTxtMesh.text = txt;
    }

    /// <summary>
    /// The profile's figures, from what the competition saved: the fans ("RoleFans", 25000 before
    /// any competition) and the rank ("GYMRank").
    /// </summary>
    public void SetRoleInfo()
    {
        MainRole.Instance.role.fans = PlayerPrefs.GetInt("RoleFans", 25000);
        MainRole.Instance.rank = PlayerPrefs.GetInt("GYMRank", 0);
    }

    public void SetRoleImg(Sprite roleSpr, Sprite tempRoleSpr)
    {
        roleImg.sprite = roleSpr;
        tempImg.sprite = tempRoleSpr;
    }
}
