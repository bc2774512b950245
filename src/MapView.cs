/*
 * Drives a two-page level map. It restores the saved page, tints the level entries by unlock
 * state, turns vertical swipes into page scrolls, and turns a press-and-release on a level entry
 * into a scene load. On start it runs one of two entry flows: a new ranking result first opens the
 * ranking window, and otherwise it goes straight to the star award and level reveal chain. Both
 * flows end in UnLockAllDo, which gives back dragging and clicks. Progress lives in PlayerPrefs
 * keys such as CurPage, OpenLv, WriteLv{n}, GYMStar/MAPStar, GYMRank/MAPRank, FirLv7 and
 * candyStart, which several methods read and write, so changing one key's meaning touches all of
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bones2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using JsonObject = System.Collections.Generic.Dictionary<string, object>;
using StringLongDict = System.Collections.Generic.Dictionary<string, long>;


public class MapView : CommonViewManager
{
    /// <summary>
    /// Set once a level tap has started loading its scene, and also by EVENT_OPENYES. While true,
    /// OnUpOut ignores further taps, and only EVENT_CLOSEYES clears it.
    /// </summary>
    private bool m_isClick = false;
    /// <summary>
    /// True while a swipe-triggered page tween runs. LeftOrRightByFinger ignores touches until the
    /// tween's completion resets it.
    /// </summary>
    private bool m_isFigerCompelete = false;

    /// <summary>
    /// Touch position at TouchPhase.Began and the latest touch position, in screen pixels, compared
    /// each frame to detect a swipe.
    /// </summary>
    private Vector3 m_startFingerPos;
    private Vector3 m_endFingerPos;

    /// <summary>
    /// Minimum vertical travel in screen pixels before a touch counts as a page swipe.
    /// </summary>
    public float fingerDistance = 50f;

    /// <summary>
    /// Map root that is tweened vertically to show page 1 or page 2.
    /// </summary>
    public Transform moveTargetTrans;

    /// <summary>
    /// Ranking window created hidden in SetRankingInfo and reused by OnRankingClick.
    /// </summary>
    private RankingController m_rankingAlert;

    /// <summary>
    /// Temporary render target that exists only during the role snapshot; it is released and nulled
    /// right after.
    /// </summary>
    private RenderTexture m_Rt;
    /// <summary>
    /// Cropped role snapshot and its silhouette copy, built by ScreenPlayShow and passed to the
    /// role info UI. OnDestroy frees them together with their textures.
    /// </summary>
    private Sprite m_roleSpr;
    private Sprite m_tempRoleSpr;

    public GameObject bgObj;
    public Transform rolePos;
    public Camera camera;
    public SpriteMask mapMask;

    /// <summary>
    /// Star counts read from GYMStar and MAPStar. A star is animated only when the gym count is
    /// exactly one ahead of the map count.
    /// </summary>
    private int m_gymStar = 0;
    private int m_mapStar = 0;

    /// <summary>
    /// Rank values read from GYMRank and MAPRank; a difference means there is a new ranking to
    /// show.
    /// </summary>
    private int m_gymRank = 0;
    private int m_mapRank = 0;

    /// <summary>
    /// Star markers, lit in order by SetStarGray and FlyStarAnimator.
    /// </summary>
    public Transform star1;
    public Transform star2;
    public Transform star3;

    /// <summary>
    /// ps plays while the flying star appears. ps2 plays when a new rank arrives and when the third
    /// star lands.
    /// </summary>
    public ParticleSystem ps;
    public ParticleSystem ps2;

    /// <summary>
    /// Star that flies from the world origin to its marker.
    /// </summary>
    public Transform playStar;

    /// <summary>
    /// In-memory page, 1 or 2, mirroring the CurPage preference.
    /// </summary>
    private int m_page = 1;

    private int m_soundCount = 0;

    /// <summary>
    /// Cleared between MAP_WINDOW_OPEN and MAP_WINDOW_CLOSE. Both pointer handlers return early
    /// while it is false.
    /// </summary>
    private bool m_canClickByWindow = true;

    private Transform m_bgTrans;

    /// <summary>
    /// Number of level entries; CheakLvState walks levels 2 through this value.
    /// </summary>
    private const int MAXLVCOUNT = 7;

    /// <summary>
    /// Level armatures indexed by level minus one, so the list needs at least MAXLVCOUNT entries.
    /// </summary>
    [SerializeField]
    public List<Armature> lvArmList;

    /// <summary>
    /// Armature of the competition entry. It stays grey until MAPStar reaches 3.
    /// </summary>
    public Armature gymCompetetionArm;

    public override void PreLoad()
    {
        // Unloads unreferenced assets and forces a collection before the preload calls below
        // allocate more.
        Resources.UnloadUnusedAssets();
        GC.Collect();

        PreLoadByMakeUp();
        PreLoadByCloth();
        PreLoadByHairUp();

        // Restores the saved page and snaps the map to it without a tween, so the view opens on
        // that page.
        UpdateCurPage();
        moveTargetTrans.localPosition = GetPosByPage(m_page);

        CheakLvState();

        // BindController must run before the next line, which dereferences m_bgTrans.
        BindController();
        m_bgTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Map/bg.png", ResManager.AssetPath.StreamingAssets).sprite;
        GameManager.Instance.canClick = true;

        // Creates the hidden ranking window now; the role snapshot is scheduled for one second
        // later.
        SetRankingInfo();
        SetRoleAboutInfo();
    }

    /// <summary>
    /// Frees the render texture if it is still held, then the two sprites from ScreenPlayShow
    /// together with their Texture2D objects, then disposes the ResManager assets.
    /// </summary>
    private void OnDestroy()
    {
        if (m_Rt != null)
        {
            DestroyImmediate(m_Rt);
            m_Rt = null;
        }

        if (m_tempRoleSpr != null)
        {
            DestroyImmediate(m_tempRoleSpr.texture);
            DestroyImmediate(m_tempRoleSpr);
        }

        if (m_roleSpr != null)
        {
            DestroyImmediate(m_roleSpr.texture);
            DestroyImmediate(m_roleSpr);
        }

        ResManager.Instance.DisposeAll(false);
    }

    public override void BindController()
    {
        // Found by path under this object. PreLoad sets its sprite right after, so the path must
        // match the hierarchy.
        m_bgTrans = transform.Find("MoveObj/BgObj/bgSpr");
    }

    /// <summary>
    /// One-shot guard: any later StartUp call does nothing.
    /// </summary>
    private bool m_canStartUp = true;
    public void StartUp()
    {
        if (!m_canStartUp)
        {
            return;
        }
        m_canStartUp = false;

        // The rate prompt is checked first, then the entry flow starts.
        SetRateUsInfo();

        StartByNew();
    }

    /// <summary>
    /// Release handler for a level entry. It acts only if the press began on the same entry, as
    /// recorded by OnDownClick in m_clickName, so sliding from one entry to another does nothing.
    /// m_clickName is cleared on every call.
    /// </summary>
    private void OnUpOut(GameObject lvObj)
    {
        if (m_clickName != lvObj.name)
        {
            m_clickName = string.Empty;
            return;
        }

        m_clickName = string.Empty;

        if (lvObj == null)
        {
            return;
        }
        if (m_isClick)
        {
            return;
        }

        float scale = 1f;

        Sequence seq = DOTween.Sequence();
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0, true);

        // A level counts as locked when its armature is not plain white. Unlocked levels are set
        // white and locked ones grey 150/255 elsewhere. Locked entries get a squash-and-stretch
        // around scale 1, and the competition entry also shows a message.
        if (lvObj.GetComponentInChildren<Armature>().color != new Color(1, 1, 1))
        {
            seq.Append(lvObj.transform.DOScale(new Vector3(scale + 0.05f, scale - 0.05f, 1), 0.15f));
            seq.Append(lvObj.transform.DOScale(new Vector3(scale - 0.05f, scale + 0.05f, 1), 0.2f));
            seq.Append(lvObj.transform.DOScale(new Vector3(scale, scale, 1), 0.15f));
            seq.Play();

            if (lvObj.name.Equals("Lv7Obj"))
            {
                ConfirmPopUpByYesController.CreateAlert().Show("Win more stars to unlock the competition!", (result) =>
                  {
                      if (result)
                      {
                          return;
                      }
                  });
            }
            return;
        }

        // Unlocked: the same squash is centred on 1.05, so the entry stays slightly enlarged. The
        // press animation plays, and m_isClick blocks further taps while the scene loads.
        scale = 1.05f;

        seq = DOTween.Sequence();

        seq.Append(lvObj.transform.DOScale(new Vector3(scale + 0.05f, scale - 0.05f, 1), 0.15f));
        seq.Append(lvObj.transform.DOScale(new Vector3(scale - 0.05f, scale + 0.05f, 1), 0.2f));
        seq.Append(lvObj.transform.DOScale(new Vector3(scale, scale, 1), 0.15f));
        seq.Play();

        lvObj.transform.GetComponentInChildren<Animator>().Play("dianji");

        m_isClick = true;

        CheakLv(lvObj.name);
    }

    /// <summary>
    /// Runs on mouse button release. It casts a 2D ray from the pointer's world position and passes
    /// the first level collider hit, if any, to OnUpOut; hits on other colliders are skipped.
    /// </summary>
    private void OnUpClick()
    {
        if (!m_canClickByWindow)
        {
            return;
        }

        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        Vector2 pos = new Vector2(mousePosition.x, mousePosition.y);

        Vector3 direction = mousePosition - Camera.main.transform.position;

        RaycastHit2D[] hit2D = Physics2D.RaycastAll(pos, direction);

        for (int i = 0; i < hit2D.Length; i++)
        {
            string name = hit2D[i].collider.name;

            if (name.Equals("Lv1Obj") || name.Equals("Lv2Obj") || name.Equals("Lv3Obj") || name.Equals("Lv4Obj") || name.Equals("Lv5Obj") || name.Equals("Lv6Obj") || name.Equals("Lv7Obj"))
            {
                OnUpOut(hit2D[i].collider.gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// Name of the level collider under the pointer at press time; empty when there was none.
    /// </summary>
    private string m_clickName = string.Empty;
    /// <summary>
    /// Press half of a tap: remembers which level entry the pointer went down on, for OnUpOut to
    /// compare at release.
    /// </summary>
    private void OnDownClick()
    {
        if (!m_canClickByWindow)
        {
            return;
        }

        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        Vector2 pos = new Vector2(mousePosition.x, mousePosition.y);

        Vector3 direction = mousePosition - Camera.main.transform.position;

        RaycastHit2D[] hit2D = Physics2D.RaycastAll(pos, direction);

        for (int i = 0; i < hit2D.Length; i++)
        {
            string name = hit2D[i].collider.name;

            if (name.Equals("Lv1Obj") || name.Equals("Lv2Obj") || name.Equals("Lv3Obj") || name.Equals("Lv4Obj") || name.Equals("Lv5Obj") || name.Equals("Lv6Obj") || name.Equals("Lv7Obj"))
            {
                m_clickName = name;
                break;
            }
        }
    }

    /// <summary>
    /// Every level entered from the map sets its "WriteLv{n}" flag to 1. CheakLvState and
    /// PlayStarsAndLevelReveal read that flag later to decide whether the level is shown unlocked.
    /// </summary>
    private void CheakLv(string lvName)
    {
        switch (lvName)
        {
            case "Lv1Obj":
                PlayerPrefs.SetInt("WriteLv1", 1);
                NextScene("Lv1", 1.5f);
                break;
            case "Lv2Obj":
                PlayerPrefs.SetInt("WriteLv2", 1);
                NextScene("Lv2", 1.5f);
                break;
            case "Lv3Obj":
                PlayerPrefs.SetInt("WriteLv3", 1);
                NextScene("Lv3", 1.5f);
                break;
            case "Lv4Obj":
                PlayerPrefs.SetInt("WriteLv4", 1);
                NextScene("Lv4", 1.5f);
                break;
            case "Lv5Obj":
                PlayerPrefs.SetInt("WriteLv5", 1);
                NextScene("Lv5", 1.5f);
                break;
            case "Lv6Obj":
                PlayerPrefs.SetInt("WriteLv6", 1);
                NextScene("Lv6", 1.5f);
                break;
            case "Lv7Obj":
                PlayerPrefs.SetInt("WriteLv7", 1);
                NextScene("Lv7", 1.5f);
                break;
            // Unknown names do nothing, so no scene is loaded.
            default:
                break;
        }
    }

    private int GetLvByName(string lvName)
    {
        int lv = 1;

        switch (lvName)
        {
            case "Lv1Obj":
                lv = 1;
                break;
            case "Lv2Obj":
                lv = 2;
                break;
            case "Lv3Obj":
                lv = 4;
                break;
            case "Lv4Obj":
                lv = 3;
                break;
            case "Lv5Obj":
                lv = 5;
                break;
            case "Lv6Obj":
                lv = 6;
                break;
            case "Lv7Obj":
                lv = 7;
                break;
            default:
                break;
        }

        return lv;
    }

    /// <summary>
    /// Spawns the Loading prefab from Resources and hands it the target scene and delay. This
    /// method does not load the scene itself.
    /// </summary>
    private void NextScene(string sceneName, float time)
    {
        var fader = Instantiate<Loading>(Resources.Load<Loading>("Loading"));

        fader.nextScene = sceneName;
        fader.delay = time;
    }

    /// <summary>
    /// Turns a vertical swipe on the first touch into a page change; horizontal motion never
    /// changes the page. Example: start y 400 and current y 320 give 80, which is more than 50, and
    /// start minus current is more than 50, so page 1 becomes 2 and the map tweens to y -9.5 over 1
    /// s. The result is clamped to pages 1 and 2.
    /// </summary>
    private void LeftOrRightByFinger()
    {
        if (m_isFigerCompelete)
        {
            return;
        }

        if (Input.touchCount <= 0)
        {
            return;
        }

        if (Input.GetTouch(0).phase == TouchPhase.Began)
        {
            m_startFingerPos = Input.GetTouch(0).position;
        }

        m_endFingerPos = Input.GetTouch(0).position;

        // On release the start is reset to the end point, so the equality check below stops
        // further processing until a new Began.
        if (Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            m_startFingerPos = m_endFingerPos;
            return;
        }

        if (m_startFingerPos == m_endFingerPos)
        {
            return;
        }

        float xOffset = Mathf.Abs(m_startFingerPos.x - m_endFingerPos.x);

        float yOffset = Mathf.Abs(m_startFingerPos.y - m_endFingerPos.y);

        // The swipe fires as soon as it passes the threshold during the drag, not on release. The
        // flag then blocks repeats until the tween finishes.
        if (yOffset > xOffset && yOffset > fingerDistance)
        {
            m_isFigerCompelete = true;

            int page = m_page;

            int nextPage = page;

            if (m_startFingerPos.y - m_endFingerPos.y > fingerDistance)
            {
                nextPage++;
            }
            else
            {
                nextPage--;
            }

            if (nextPage >= 2)
            {
                nextPage = 2;
            }

            if (nextPage <= 1)
            {
                nextPage = 1;
            }

            // Already at the first or last page: the flag is cleared so the next swipe is
            // accepted.
            if (page == nextPage)
            {
                m_isFigerCompelete = false;
                return;
            }

            // Kills any running map tween without completing it, so its OnComplete does not fire.
            moveTargetTrans.DOKill(false);

            Vector3 targetPos = Vector3.zero;

            // Same positions as GetPosByPage.
            switch (nextPage)
            {
                case 1:
                    targetPos = new Vector3(0f, -0.6f, 0f);
                    break;
                case 2:
                    targetPos = new Vector3(0f, -9.5f, 0f);
                    break;
                default:
                    break;
            }

            // Click feedback is hidden during the scroll and restored in the completion, where the
            // new page is also saved to CurPage.
            MapController.Instance.ui.ShowClickBc2d(false);

            moveTargetTrans.DOLocalMove(targetPos, 1.0f).OnComplete(() =>
            {
                m_page = nextPage;
                m_isFigerCompelete = false;

                PlayerPrefs.SetInt("CurPage", m_page);

                MapController.Instance.ui.ShowClickBc2d(true);
            });
        }
    }

    private void Update()
    {
        // Swipes are read only while GameManager allows dragging. StartByNew turns dragging off
        // and UnLockAllDo turns it back on.
        if (GameManager.Instance.canDrag)
        {
            LeftOrRightByFinger();
        }

        // Release is checked before press within the same frame.
        if (Input.GetMouseButtonUp(0))
        {
            OnUpClick();
        }
        if (Input.GetMouseButtonDown(0))
        {
            OnDownClick();
        }
    }

    /// <summary>
    /// Shows the ranking window created in SetRankingInfo, or creates a new one if that window is
    /// null. RankingAnimatorByNew also calls this method, so the button sound plays then too.
    /// </summary>
    public void OnRankingClick()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0, true);

        if (null != m_rankingAlert)
        {
            m_rankingAlert.Show(null);
        }
        else
        {
            RankingController.CreateAlert().Show(null);
        }

        GameManager.Instance.isUp = false;
    }

    /// <summary>
    /// Renders the camera view into m_Rt, which must already exist, and reads it into two Texture2D
    /// copies. roleTexture keeps the pixels as rendered. In silhouetteTexture every pixel with
    /// alpha between 0 and 1 exclusive becomes opaque white, while fully transparent and fully
    /// opaque pixels keep their colour. Both textures are cropped to the same square to build
    /// m_roleSpr and m_tempRoleSpr.
    /// </summary>
    private void ScreenPlayShow()
    {
        // Clears the target first so nothing from an earlier use of the temporary texture shows in
        // the capture.
        RenderTexture.active = m_Rt;
        GL.Clear(true, true, Color.clear);
        RenderTexture.active = null;

        camera.targetTexture = m_Rt;
        camera.Render();
        camera.targetTexture = null;

        Texture2D roleTexture = new Texture2D(m_Rt.width, m_Rt.height, TextureFormat.RGBA32, false);

        RenderTexture.active = m_Rt;
        roleTexture.ReadPixels(new Rect(0.0f, 0.0f, m_Rt.width, m_Rt.height), 0, 0);
        roleTexture.Apply();

        Texture2D silhouetteTexture = new Texture2D(m_Rt.width, m_Rt.height, TextureFormat.RGBA32, false);
        silhouetteTexture.ReadPixels(new Rect(0, 0, m_Rt.width, m_Rt.height), 0, 0);
        silhouetteTexture.Apply();

        silhouetteTexture.ReadPixels(new Rect(0, 0, m_Rt.width, m_Rt.height), 0, 0);
        RenderTexture.active = null;
        Color[] allColor = silhouetteTexture.GetPixels();
        for (int i = 0; i < allColor.Length; i++)
        {
            if (allColor[i].a > 0 && allColor[i].a < 1)
            {
                allColor[i] = new Color(1, 1, 1, 1);
            }
        }
        silhouetteTexture.SetPixels(allColor);
        silhouetteTexture.Apply();

        Vector3 pos = Camera.main.WorldToScreenPoint(rolePos.position);

        // The crop is a square sized to the screen height. On an 800 px-tall screen it is 160 px,
        // and on a 1600 px-tall screen it is 320 px. Its bottom-left corner sits at rolePos
        // projected into screen space, moved inside the texture where the square would not fit.
        pos.x = Mathf.Clamp(pos.x, 0, m_Rt.width - 160 * Screen.height / 800);
        pos.y = Mathf.Clamp(pos.y, 0, m_Rt.height - 160 * Screen.height / 800);
        // Each sprite references its own Texture2D, and OnDestroy frees both.
        m_roleSpr = Sprite.Create(roleTexture, new Rect(pos.x, pos.y, (160 * Screen.height / 800), (160 * Screen.height / 800)), Vector2.zero);

        m_tempRoleSpr = Sprite.Create(silhouetteTexture, new Rect(pos.x, pos.y, (160 * Screen.height / 800), (160 * Screen.height / 800)), Vector2.zero);

        Debug.Log("OK");
    }

    /// <summary>
    /// Both sprites stay null until the snapshot one second after PreLoad has run.
    /// </summary>
    public void OnRoleInfoClick()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0, true);
        RoleInfoController.CreateAlert().Show(m_roleSpr, m_tempRoleSpr, null);
    }

    private IEnumerator CircleAnimator(float xValue, float yValue, float whValue, float targetW, Action callBack = null)
    {
        yield return new WaitForSeconds(0.01f);

        float x = mapMask.maskSize.x;
        float y = mapMask.maskSize.y;

        float w = mapMask.maskSize.width + whValue;

        if (w >= targetW && whValue >= 0)
        {
            w = targetW;
        }

        if (w <= targetW && whValue < 0)
        {
            w = targetW;
        }

        float h = w;

        mapMask.maskSize = new Rect(x + xValue, y + yValue, w, h);

        if (mapMask.maskSize.width != targetW)
        {
            StartCoroutine(CircleAnimator(xValue, yValue, whValue, targetW, callBack));
        }
        else
        {
            if (callBack != null)
            {
                callBack();
            }
        }
    }

    public void OnVideoClick()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0, true);
        VideoShowController.CreateAlert().Show(null);
    }

    /// <summary>
    /// One-shot guard, like m_canStartUp.
    /// </summary>
    private bool m_canStartByNew = true;
    private void StartByNew()
    {
        if (!m_canStartByNew)
        {
            return;
        }

        m_canStartByNew = false;

        // The competition entry starts grey; StarAnimatorByNew lights it once MAPStar reaches 3.
        gymCompetetionArm.color = new Color(150 / 255f, 150 / 255f, 150 / 255f, 1);

        // Clicks and dragging stay off until UnLockAllDo runs at the end of whichever flow
        // follows.
        MapController.Instance.ui.ShowClickBc2d(false);
        GameManager.Instance.canDrag = false;

        // A new ranking result takes priority. In that case the star and unlock flow waits for
        // MAP_RANKING_AFTER, which calls OnRankingAfter.
        if (PlayerPrefs.GetInt("GYMRank", 0) != PlayerPrefs.GetInt("MAPRank", 0))
        {
            RankingAnimatorByNew();
        }
        else
        {
            PlayStarsAndLevelReveal();
        }
    }

    /// <summary>
    /// Runs the star award, then reveals the level stored in OpenLv unless its WriteLv flag shows
    /// it was entered or revealed before. OpenLv must be 1 to 7 because it indexes lvArmList.
    /// </summary>
    private void PlayStarsAndLevelReveal()
    {
        int curOpenLv = PlayerPrefs.GetInt("OpenLv", 1);

        if (PlayerPrefs.GetInt("WriteLv" + curOpenLv, 0) == 1)
        {
            StarAnimatorByNew(() =>
            {
                UnLockAllDo();
            });
        }
        else
        {
            // The level is marked before any animation, so on a later visit this reveal branch is
            // skipped.
            PlayerPrefs.SetInt("WriteLv" + curOpenLv, 1);
            StarAnimatorByNew(() =>
            {
                // FirLv7 is 1 only when FlyStarAnimator has just revealed the competition during
                // this star animation. In that case the open level is lit without its own reveal,
                // and FirLv7 moves to 2 so this branch never repeats. The level's WriteLv flag is
                // cleared, so its reveal plays on a later visit.
                if (PlayerPrefs.GetInt("FirLv7", 0) == 1)
                {
                    PlayerPrefs.SetInt("FirLv7", 2);
                    lvArmList[curOpenLv - 1].color = new Color(1, 1, 1, 1);
                    PlayerPrefs.SetInt("WriteLv" + curOpenLv, 0);
                    UnLockAllDo();
                }
                else
                {
                    PlayLvAnimator(curOpenLv, () =>
                    {
                        UnLockAllDo();
                    });
                }
            });
        }
    }

    /// <summary>
    /// Common end of both entry flows: gives back click feedback and dragging, and calls ShowObj on
    /// the UI.
    /// </summary>
    private void UnLockAllDo()
    {
        MapController.Instance.ui.ShowClickBc2d(true);
        GameManager.Instance.canDrag = true;
        MapController.Instance.ui.ShowObj();
    }

    /// <summary>
    /// Scrolls to the page holding lv (1 to 4 on page 1, 5 to 7 on page 2), then centres the map
    /// mask on that level's spot and runs the mask reveal. For lv outside 1 to 7 no case matches
    /// and cb is never called.
    /// </summary>
    private void PlayLvAnimator(int lv, Action cb = null)
    {
        MoveByPage(GetCurPage(), GetToPage(lv), () =>
        {
            mapMask.gameObject.SetActive(true);
            switch (lv)
            {
                case 1:
                    PlayLvMaskAnimator(lv, new Vector3(1.3f, -2.6f, 0f), cb);
                    break;
                case 2:
                    PlayLvMaskAnimator(lv, new Vector3(-2f, -0.4f, 0f), cb);
                    break;
                case 3:
                    PlayLvMaskAnimator(lv, new Vector3(1f, 1.9f, 0f), cb);
                    break;
                case 4:
                    PlayLvMaskAnimator(lv, new Vector3(-1.4f, 4.1f, 0f), cb);
                    break;
                case 5:
                    PlayLvMaskAnimator(lv, new Vector3(1f, 7.2f, 0f), cb);
                    break;
                case 6:
                    PlayLvMaskAnimator(lv, new Vector3(-1.7f, 9.7f, 0f), cb);
                    break;
                case 7:
                    PlayLvMaskAnimator(lv, new Vector3(-0.5f, 13f, 0f), cb);
                    break;
            }
        });
    }

    /// <summary>
    /// Saved page, defaulting to 1. MoveByPage and the swipe completion keep it in step with
    /// m_page.
    /// </summary>
    private int GetCurPage()
    {
        return PlayerPrefs.GetInt("CurPage", 1);
    }

    private int GetToPage(int lv)
    {
        // Stays 0 for a level outside 1 to 7.
        int toPage = 0;

        switch (lv)
        {
            case 1:
            case 2:
            case 3:
            case 4:
                toPage = 1;
                break;
            case 5:
            case 6:
            case 7:
                toPage = 2;
                break;
        }

        return toPage;
    }

    private void UpdateCurPage()
    {
        m_page = PlayerPrefs.GetInt("CurPage", 1);
    }

    private void SetCurPage(int page)
    {
        PlayerPrefs.SetInt("CurPage", page);
    }

    /// <summary>
    /// Tweens the map to toPage at 1.5 s per page of distance, so 1 to 2 takes 1.5 s, then saves
    /// the page and refreshes m_page before cb. When already on that page, cb runs at once,
    /// synchronously.
    /// </summary>
    private void MoveByPage(int fromPage, int toPage, Action cb = null)
    {
        if (fromPage != toPage)
        {
            // Stops a running map tween without its completion callback.
            moveTargetTrans.DOKill(false);

            Vector3 pos = GetPosByPage(toPage);

            float duration = Mathf.Abs(fromPage - toPage) * 1.5f;

            moveTargetTrans.DOLocalMove(pos, duration).OnComplete(() =>
            {
                SetCurPage(toPage);
                UpdateCurPage();
                if (cb != null)
                {
                    cb();
                }
            });
        }
        else
        {
            if (cb != null)
            {
                cb();
            }
        }
    }

    /// <summary>
    /// Local position of the map root for each page; any other page maps to the origin.
    /// </summary>
    private Vector3 GetPosByPage(int page)
    {
        Vector3 pos = Vector3.zero;

        switch (page)
        {
            case 1:
                pos = new Vector3(0f, -0.6f, 0f);
                break;
            case 2:
                pos = new Vector3(0f, -9.5f, 0f);
                break;
        }

        return pos;
    }

    /// <summary>
    /// Chains the reveal: the mask scales to 1 at targetPos, the coach plays for lv, then the mask
    /// grows back out and the UI returns. Deactivating the mask and the unlock burst on
    /// lvArmList[lv - 1] happen only when cb is given; both callers here pass one.
    /// </summary>
    private void PlayLvMaskAnimator(int lv, Vector3 targetPos, Action cb = null)
    {
        ShowMask(targetPos, () =>
        {
            MapController.Instance.ui.PlayByCoatch(lv, () =>
            {
                MapController.Instance.ui.OverCoatchPlay();

                HideMask(() =>
                {
                    MapController.Instance.ui.ShowObj();
                    MapController.Instance.ui.ShowBtnClick();

                    if (cb != null)
                    {
                        mapMask.gameObject.SetActive(false);
                        PlayPsByLv(lvArmList[lv - 1], null);
                        cb();
                    }
                });
            });
        }, 1);
    }

    /// <summary>
    /// Places the mask at pos at once, dropping z through the Vector2 parameter, and scales it to
    /// scale over 1 s. Killing earlier mask tweens without completing them keeps a pending HideMask
    /// callback from firing.
    /// </summary>
    private void ShowMask(Vector2 pos, Action cb = null, float scale = 1)
    {
        mapMask.transform.DOKill(false);

        mapMask.transform.localPosition = pos;

        mapMask.transform.DOScale(Vector3.one * scale, 1).OnComplete(() =>
        {
            if (cb != null)
            {
                cb();
            }
        });
    }

    /// <summary>
    /// Grows the mask to six times unit scale over 1 s, then runs cb.
    /// </summary>
    private void HideMask(Action cb = null)
    {
        mapMask.transform.DOKill(false);

        mapMask.transform.DOScale(Vector3.one * 6, 1).OnComplete(() =>
        {
            if (cb != null)
            {
                cb();
            }
        });
    }

    /// <summary>
    /// One second after PreLoad, renders the role into a screen-sized temporary texture with bgObj
    /// hidden so it is left out of the snapshot. It then hands the sprites to the UI and releases
    /// the texture. The sprites hold their own Texture2D copies, so releasing m_Rt does not affect
    /// them.
    /// </summary>
    private void SetRoleAboutInfo()
    {
        AfterTime(1f, () =>
        {
            m_Rt = RenderTexture.GetTemporary(Screen.width, Screen.height, 0);
            bgObj.SetActive(false);
            ScreenPlayShow();
            // girlArm is hidden after the capture and is not re-enabled here.
            girlArm.gameObject.SetActive(false);
            bgObj.SetActive(true);


            MapController.Instance.ui.SetRoleInfo();
            MapController.Instance.ui.SetRoleImg(m_roleSpr, m_tempRoleSpr);

            RenderTexture.ReleaseTemporary(m_Rt);
            m_Rt = null;
        });
    }

    /// <summary>
    /// Creates the ranking window once and hides it by scaling it to zero; OnRankingClick shows it
    /// later.
    /// </summary>
    private void SetRankingInfo()
    {
        m_rankingAlert = RankingController.CreateAlert();

        if (m_rankingAlert != null)
        {
            m_rankingAlert.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Does nothing once rateUsOk is set. Otherwise, when the rateUs counter reaches 7, it resets
    /// the counter to 0 and shows the popup centred at unit scale under the object tagged Canvas.
    /// </summary>
    private void SetRateUsInfo()
    {
        int rateUsOk = PlayerPrefs.GetInt("rateUsOk", 0);
        if (rateUsOk == 0)
        {
            int rateUs = PlayerPrefs.GetInt("rateUs", 0);

            if (rateUs >= 7)
            {
                PlayerPrefs.SetInt("rateUs", 0);
                RateUsPopUp rateUsPopUp = Instantiate<RateUsPopUp>(Resources.Load<RateUsPopUp>("RateUsPopUp"));
                rateUsPopUp.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
                rateUsPopUp.transform.localScale = Vector3.one;
                rateUsPopUp.transform.localPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Lights the stars already earned, then animates at most one new star. Example: GYMStar 2 and
    /// MAPStar 1 save MAPStar 2, scroll to page 2 and fly star2. With GYMStar 3 and MAPStar 1 the
    /// gap is 2, so nothing is saved or animated and cb runs at once.
    /// </summary>
    private void StarAnimatorByNew(Action cb = null)
    {
        m_gymStar = PlayerPrefs.GetInt("GYMStar", 0);
        m_mapStar = PlayerPrefs.GetInt("MAPStar", 0);

        SetStarGray();

        if (m_mapStar >= 3)
        {
            gymCompetetionArm.color = new Color(1, 1, 1, 1);
        }

        if ((m_gymStar - m_mapStar == 1) && (m_gymStar <= 3) && (m_gymStar >= 0))
        {
            // Saved before the animation, so leaving early still counts the star as shown.
            PlayerPrefs.SetInt("MAPStar", m_gymStar);
            MoveByPage(m_page, 2, () =>
             {
                 FlyStarAnimator(() =>
                 {
                     if (cb != null)
                     {
                         cb();
                     }
                 });
             });
        }
        else
        {
            if (cb != null)
            {
                cb();
            }
        }
    }

    /// <summary>
    /// Grows playStar at the world origin to 1.5 over 1 s, then shrinks it back while spinning once
    /// and flying for 0.5 s to the marker for m_mapStar, which is then lit. On the third star it
    /// also bursts the competition entry. The first time WriteLv7 is still 0, it runs the level 7
    /// reveal before cb.
    /// </summary>
    private void FlyStarAnimator(Action cb = null)
    {
        m_mapStar = m_gymStar;

        Vector3 targetPos = Vector3.zero;

        Transform targetStar = null;

        switch (m_mapStar)
        {
            case 1:
                targetPos = star1.transform.localPosition;
                targetStar = star1;
                break;
            case 2:
                targetPos = star2.transform.localPosition;
                targetStar = star2;
                break;
            case 3:
                targetPos = star3.transform.localPosition;
                targetStar = star3;
                break;
            default:
                break;
        }

        // Set in world space, while the flight target is the marker's local position.
        playStar.transform.position = Vector3.zero;
        playStar.gameObject.SetActive(true);
        ps.Play();
        AudioManager.Instance.PlaySoundEffect("Tools/particle", 1, 0, true);

        playStar.DOKill(false);

        playStar.DOScale(Vector3.one * 1.5f, 1f).OnComplete(() =>
        {
            playStar.DOScale(Vector3.one, 0.5f);
            playStar.DOLocalRotate(new Vector3(0, 0, 360f), 0.5f, RotateMode.LocalAxisAdd);

            playStar.DOLocalMove(targetPos, 0.5f).OnComplete(() =>
            {
                playStar.gameObject.SetActive(false);
                targetStar.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                if (m_mapStar >= 3)
                {
                    PlayPsByLv(gymCompetetionArm, ps2);

                    // Reaching three stars reveals the competition level once. "FirLv7" is set to
                    // 1 on the first reveal so that PlayStarsAndLevelReveal will not play it a
                    // second time.
                    if (PlayerPrefs.GetInt("WriteLv7", 0) == 0)
                    {
                        if (PlayerPrefs.GetInt("FirLv7", 0) == 0)
                        {
                            PlayerPrefs.SetInt("FirLv7", 1);
                        }

                        PlayerPrefs.SetInt("WriteLv7", 1);
                        PlayLvAnimator(7, () =>
                        {
                            if (cb != null)
                            {
                                cb();
                            }
                        });
                    }
                    else
                    {
                        if (cb != null)
                        {
                            cb();
                        }
                    }
                }
                else
                {
                    if (cb != null)
                    {
                        cb();
                    }
                }
            });
        });
    }

    /// <summary>
    /// Unlock burst: lights arm, plays a ParticleSystem named ps under the same parent if present,
    /// plays the sound, squashes the parent around scale 1, and plays the optional extra particle
    /// system.
    /// </summary>
    private void PlayPsByLv(Armature arm, ParticleSystem ps = null)
    {
        arm.color = new Color(1, 1, 1, 1);

        if (arm.transform.parent != null)
        {
            if (arm.transform.parent.Find("ps") != null)
            {
                if (arm.transform.parent.Find("ps").GetComponent<ParticleSystem>() != null)
                {
                    arm.transform.parent.Find("ps").GetComponent<ParticleSystem>().Play();
                }
            }
        }

        AudioManager.Instance.PlaySoundEffect("Tools/particle", 1, 0, true);

        float scale = 1f;

        Sequence seq = DOTween.Sequence();

        seq.Append(arm.transform.parent.DOScale(new Vector3(scale + 0.05f, scale - 0.05f, 1), 0.15f));
        seq.Append(arm.transform.parent.DOScale(new Vector3(scale - 0.05f, scale + 0.05f, 1), 0.2f));
        seq.Append(arm.transform.parent.DOScale(new Vector3(scale, scale, 1), 0.15f));
        seq.Play();



        if (ps != null)
        {
            ps.Play();
        }
    }

    /// <summary>
    /// Lights the first m_mapStar markers. It never greys any, and values outside 1 to 3 change
    /// nothing.
    /// </summary>
    private void SetStarGray()
    {
        switch (m_mapStar)
        {
            case 1:
                star1.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                break;
            case 2:
                star1.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                star2.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                break;
            case 3:
                star1.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                star2.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                star3.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Copies GYMRank into MAPRank so the new rank is shown only once, then plays ps2 and the sound
    /// and opens the ranking window.
    /// </summary>
    private void RankingAnimatorByNew()
    {
        m_gymRank = PlayerPrefs.GetInt("GYMRank", 0);
        m_mapRank = PlayerPrefs.GetInt("MAPRank", 0);

        if (m_mapRank != m_gymRank)
        {
            m_mapRank = m_gymRank;
            PlayerPrefs.SetInt("MAPRank", m_mapRank);
            ps2.Play();
            AudioManager.Instance.PlaySoundEffect("Tools/particle", 1, 0, true);
            OnRankingClick();
        }
    }

    /// <summary>
    /// Tints levels 2 to 7 and leaves level 1 as it is. A level up to OpenLv is white when CandyLv
    /// is 1 or its WriteLv flag is set, otherwise grey; levels above OpenLv are grey. Example:
    /// OpenLv 3, WriteLv2 1 and WriteLv3 0 leave level 2 white and levels 3 to 7 grey, with level 3
    /// awaiting its reveal. It is also re-run on EVENT_UNLOCK_CANDYLV.
    /// </summary>
    private void CheakLvState()
    {
        int openLv = PlayerPrefs.GetInt("OpenLv", 1);

        for (int i = 2; i <= MAXLVCOUNT; i++)
        {
            if (i <= openLv)
            {
                if (PlayerPrefs.GetInt("CandyLv", 0) == 1)
                {
                    lvArmList[i - 1].color = new Color(1, 1, 1, 1);
                }
                else
                {
                    if (PlayerPrefs.GetInt("WriteLv" + i, 0) == 1)
                    {
                        lvArmList[i - 1].color = new Color(1, 1, 1, 1);
                    }
                    else
                    {
                        lvArmList[i - 1].color = new Color(150 / 255f, 150 / 255f, 150 / 255f, 1);
                    }
                }
            }
            else
            {
                lvArmList[i - 1].color = new Color(150 / 255f, 150 / 255f, 150 / 255f, 1);
            }
        }
    }

    /// <summary>
    /// Each subscription here is removed in OnDisable with the same handler, so no handler stays
    /// registered after the component is disabled.
    /// </summary>
    private void OnEnable()
    {
        Messenger.AddListener("EVENT_OPENYES", DoNotClick);
        Messenger.AddListener("EVENT_CLOSEYES", DoClick);

        Messenger.AddListener("MAP_WINDOW_OPEN", OnWindowOpen);
        Messenger.AddListener("MAP_WINDOW_CLOSE", OnWindowClose);
        Messenger.AddListener("MAP_RANKING_AFTER", OnRankingAfter);

        Messenger.AddListener("EVENT_UNLOCK_CANDYLV", CheakLvState);
    }

    /// <summary>
    /// Handles MAP_RANKING_AFTER. While candyStart is still 0, it sets the key and plays the intro
    /// dialogue before the star and reveal chain; after that it goes straight to the chain.
    /// </summary>
    private void OnRankingAfter()
    {
        if (PlayerPrefs.GetInt("candyStart", 0) == 0)
        {
            PlayerPrefs.SetInt("candyStart", 1);
            StartAnimator(() =>
            {
                PlayStarsAndLevelReveal();

            });
        }
        else
        {
            PlayStarsAndLevelReveal();
        }
    }

    /// <summary>
    /// Blocks level taps between EVENT_OPENYES and EVENT_CLOSEYES.
    /// </summary>
    public void DoNotClick()
    {
        m_isClick = true;
    }

    public void DoClick()
    {
        m_isClick = false;
    }

    /// <summary>
    /// Blocks both pointer handlers while a map window is open.
    /// </summary>
    private void OnWindowOpen()
    {
        m_canClickByWindow = false;
    }

    private void OnWindowClose()
    {
        m_canClickByWindow = true;
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("EVENT_OPENYES", DoNotClick);
        Messenger.RemoveListener("EVENT_CLOSEYES", DoClick);

        Messenger.RemoveListener("MAP_WINDOW_OPEN", OnWindowOpen);
        Messenger.RemoveListener("MAP_WINDOW_CLOSE", OnWindowClose);
        Messenger.RemoveListener("MAP_RANKING_AFTER", OnRankingAfter);
        Messenger.RemoveListener("EVENT_UNLOCK_CANDYLV", CheakLvState);
    }

    /// <summary>
    /// Intro dialogue objects: startAniObj holds the group, sani1 to sani3 are the three speakers,
    /// and startDLTrans is scaled in and out for each line. lObj and rObj are toggled between
    /// lines.
    /// </summary>
    public GameObject startAniObj;
    public Animator sani1;
    public Animator sani2;
    public Animator sani3;
    public Transform startDLTrans;
    public GameObject lObj;
    public GameObject rObj;

    /// <summary>
    /// Slides the three speakers in over 1 s, then shows four lines in turn. Each line sets the
    /// text, scales startDLTrans to 1.3 over 0.5 s, plays one speaker's animation and voice, waits
    /// through AfterTime with 2, 4, 2 and 2, and shrinks startDLTrans over 0.5 s before the next
    /// line. After the last line the group is hidden and cb runs.
    /// </summary>
    public void StartAnimator(Action cb = null)
    {
        startAniObj.SetActive(true);
        sani1.transform.DOLocalMoveX(-2.2f, 1f);
        sani2.transform.DOLocalMoveX(2.54f, 1f);
        // Only the third slide drives the sequence; the other two use the same 1 s duration, so
        // all three finish together.
        sani3.transform.DOLocalMoveX(1.01f, 1f).OnComplete(() =>
        {
            MapController.Instance.ui.SetStartTxtMesh("We're getting more\nand more popular!");
            lObj.SetActive(true);
            rObj.SetActive(false);
            startDLTrans.DOScale(Vector3.one * 1.3f, 0.5f);
            sani1.Play("022_guide_airport2");
            AudioManager.Instance.PlaySoundEffect("VO/2 - conversation/rank/1 -(A) We're getting more and more popular!", 1, 0, true);

            AfterTime(2f, () =>
            {
                startDLTrans.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
                {
                    MapController.Instance.ui.SetStartTxtMesh("This is great! I got so many \ncalls to invite us to show\nour roller skating moves\nin their city.");
                    lObj.SetActive(false);
                    rObj.SetActive(true);
                    startDLTrans.DOScale(Vector3.one * 1.3f, 0.5f);
                    sani3.Play("022_guide_makeup");
                    AudioManager.Instance.PlaySoundEffect("VO/2 - conversation/rank/2 -(C) This is great! I got so many calls to invite us to show our roller skating moves in their city", 1, 0, true);
                    AfterTime(4f, () =>
                    {
                        startDLTrans.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
                        {
                            MapController.Instance.ui.SetStartTxtMesh("So, are we going\nto be superstars.");
                            startDLTrans.DOScale(Vector3.one * 1.3f, 0.5f);
                            sani2.Play("022_guide_hair");
                            AudioManager.Instance.PlaySoundEffect("VO/2 - conversation/rank/3 -(N) So, are we going to be superstars", 1, 0, true);
                            AfterTime(2f, () =>
                            {
                                startDLTrans.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
                                {
                                    lObj.SetActive(true);
                                    rObj.SetActive(false);
                                    MapController.Instance.ui.SetStartTxtMesh("That's really a\ndream come true.");
                                    startDLTrans.DOScale(Vector3.one * 1.3f, 0.5f);
                                    sani1.Play("022_guide_airport2");
                                    AudioManager.Instance.PlaySoundEffect("VO/2 - conversation/rank/4 -(A) That's really a dream come true", 1, 0, true);
                                    AfterTime(2f, () =>
                                    {
                                        startDLTrans.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
                                        {
                                            startAniObj.SetActive(false);

                                            if (cb != null)
                                            {
                                                cb();
                                            }
                                        });
                                    });
                                });
                            });
                        });
                    });
                });
            });
        });
    }
}
