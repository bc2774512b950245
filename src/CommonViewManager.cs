using System;
using System.Collections.Generic;
using System.Collections;
using Bones2D;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of the page view scripts. The page's controller calls PreLoad, which binds the scene
/// objects (BindController) and loads their art, and StartUp once the loading screen is gone.
/// Touches on the view's sprites arrive by message from the scene's SpriteLayerInputManager.
/// </summary>
public class CommonViewManager : MonoBehaviour
{
    /// <summary>
    /// The girl, dressed as the levels left her.
    /// </summary>
    public Armature girlArm;

    public Transform finger;
    public SpriteRenderer frontHc;
    public SpriteRenderer hc1;
    public SpriteRenderer hc2;
    public SpriteRenderer hc3;
    public SpriteRenderer hc4;
    public Material hairMt;
    public Material hairOtherMt;
    public Material hairColorMt;

    protected int m_soundCount;

    private void Awake()
    {
        if (!FindObjectOfType<SpriteLayerInputManager>())
            gameObject.AddComponent<SpriteLayerInputManager>();
    }

    public virtual void PreLoad()
    {
    }

    public virtual void BindController()
    {
    }

    public virtual void StartUp()
    {
    }

    /// <summary>
    /// Re-applies to girlArm's face meshes the makeup painted in Lv2 that MainRole holds.
    /// </summary>
    protected void PreLoadByMakeUp()
    {
        MainRole mr = MainRole.Instance;
        string[] slots = { "brow", "eyeline", "eye_shadow", "eyelash", "blusher", "mouth_u", "mouth_d" };
        Texture[] texs = { mr.browTex, mr.eyeLineTex, mr.eyeShadowTex, mr.eyeLashTex, mr.blusherTex, mr.lipstickUTex, mr.lipstickDTex };
        for (int i = 0; i < slots.Length; i++)
        {
            if (texs[i] != null)
            {
                girlArm.ChangeSpriteMesh(slots[i], texs[i], null, true);
            }
        }
    }

    /// <summary>
    /// Re-applies to girlArm the clothes and skates chosen in Lv3 that MainRole holds, on the
    /// slots Lv3View puts them on: mesh slots first, then image slots.
    /// </summary>
    protected void PreLoadByCloth()
    {
        MainRole mr = MainRole.Instance;
        string[,] cloths = { { mr.clothPath, "cloth" }, { mr.assPath, "hip" }, { mr.bAssPath, "back_hip" }, { mr.rHipPath, "jeans_r" } };
        string[,] frames =
        {
            { mr.bClothPath, "back_cloth" }, { mr.lHipPath, "jeans_l" },
            { mr.shoesState2Path, "rollshoe_l" }, { mr.shoesState3Path, "rollshoe_r" },
            { mr.shoesState1Path, "shoe_r_c" }, { mr.shoesState1Path, "shoe_l_c" },
            { mr.rollState3Path, "roll_l_q" }, { mr.rollState3Path, "roll_r_q" },
            { mr.rollState1Path, "roll_l_h" }, { mr.rollState1Path, "roll_r_h" },
            { mr.rollState2Path, "roll1_l_q" }, { mr.rollState2Path, "roll1_r_q" }, { mr.rollState2Path, "roll1_r_q2" },
            { mr.rollState4Path, "roll1_r_h" }, { mr.rollState4Path, "roll1_l_h" },
            { mr.shoesState4Path, "back_rollshoer_04" }, { mr.shoesState5Path, "back_rollshoel_04" },
            { mr.earingPath, "xxl" }, { mr.earingPath, "xxr" },
            { mr.headPath, "headwear_04" }, { mr.bHeadPath, "headwear_c_04" },
        };
        for (int i = 0; i < cloths.GetLength(0); i++)
        {
            if (!string.IsNullOrEmpty(cloths[i, 0]))
            {
                LoadTexture2DReplaceCloth(cloths[i, 0], girlArm, cloths[i, 1]);
            }
        }
        for (int i = 0; i < frames.GetLength(0); i++)
        {
            if (!string.IsNullOrEmpty(frames[i, 0]))
            {
                LoadT2DReplaceFrame(frames[i, 0], girlArm, frames[i, 1]);
            }
        }
    }

    /// <summary>
    /// Re-applies the hairstyle and hair colour chosen in Lv4 that MainRole holds: the front hair
    /// and colour sprites, the hair meshes of girlArm, and the hue and saturation of the hair
    /// materials.
    /// </summary>
    protected void PreLoadByHairUp()
    {
        MainRole mr = MainRole.Instance;
        string[] sprPaths = { mr.headStyleFront, mr.headColorFrontPath, mr.headColorPath1, mr.headColorPath2, mr.headColorPath3 };
        SpriteRenderer[] srs = { frontHc, hc1, hc2, hc3, hc4 };
        for (int i = 0; i < srs.Length; i++)
        {
            if (!string.IsNullOrEmpty(sprPaths[i]))
            {
                LoadOrReplaceTex(sprPaths[i], srs[i]);
            }
        }
        string[,] cloths =
        {
            { mr.headStyleFrontD, "head1_hair2" }, { mr.headStyle1Path, "head2_hair1" }, { mr.headStyle1DPath, "head2_hair2" },
            { mr.headStyle2Path, "head3_hair1" }, { mr.headStyle2DPath, "head3_hair2" }, { mr.headStyle3Path, "head4_hair1" },
        };
        for (int i = 0; i < cloths.GetLength(0); i++)
        {
            if (!string.IsNullOrEmpty(cloths[i, 0]))
            {
                LoadTexture2DReplaceCloth(cloths[i, 0], girlArm, cloths[i, 1]);
            }
        }
        if (null != hairMt)
        {
            hairMt.SetFloat("_Hue", mr.headH);
            hairMt.SetFloat("_Saturation", mr.headS);
            hairOtherMt.SetFloat("_Hue", mr.headH);
            hairOtherMt.SetFloat("_Saturation", mr.headS);
            hairColorMt.SetFloat("_Hue", mr.headColorH);
            hairColorMt.SetFloat("_Saturation", mr.headColorS);
        }
    }

    /// <summary>
    /// Runs cb after the given seconds of scaled time, as a coroutine of this component, so
    /// StopAllCoroutines cancels it.
    /// </summary>
    protected void AfterTime(float seconds, Action cb)
    {
        StartCoroutine(AfterTimeRoutine(seconds, cb));
    }

    private IEnumerator AfterTimeRoutine(float seconds, Action cb)
    {
        yield return new WaitForSeconds(seconds);
        if (cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// The level's finish celebration, when LV_FINISH comes: the view's FinishPs particles and
    /// their sound.
    /// </summary>
    protected void PlayFinishPs()
    {
        Transform ps = transform.Find("FinishPs");
        if (ps == null)
            return;
        ps.gameObject.SetActive(true);
        ps.GetComponent<ParticleSystem>().Play();
        AudioManager.Instance.PlaySoundEffect("Tools/particle");
    }

    protected void ResetSoundCount()
    {
        m_soundCount = 0;
    }

    private int m_animatorCount;

    /// <summary>
    /// The girl strikes one of her three poses on the fourth call, then on every third call after
    /// it, as Lv2Ui's own copy counts.
    /// </summary>
    protected void RandomPlayAnimatorByGirl()
    {
        if (m_animatorCount >= 3)
        {
            girlArm.GetComponent<Animator>().Play("022_girl_lv2_breath_" + UnityEngine.Random.Range(1, 4));
            m_animatorCount = 0;
        }
        m_animatorCount++;
    }

    /// <summary>
    /// Flies a tray, the girl or a board to its local target in one second, then runs cb.
    /// </summary>
    protected void ToolFly(Transform trans, Vector3 target, Action cb)
    {
        trans.DOLocalMove(target, 1f).OnComplete(delegate
        {
            if (cb != null)
                cb();
        });
    }

    /// <summary>
    /// Makes the tools draggable again where they still have their SpriteDrag and collider. The
    /// tint stays: the level's own unlock pulse turns each tool white.
    /// </summary>
    protected void UnLockTools(List<Transform> tools)
    {
        foreach (Transform tool in tools)
            SetDraggable(tool, true);
    }

    private static void SetDraggable(Transform tool, bool on)
    {
        SpriteDrag drag = tool.GetComponent<SpriteDrag>();
        if (drag != null)
            drag.enabled = on;
        BoxCollider2D bc2d = tool.GetComponent<BoxCollider2D>();
        if (bc2d != null)
            bc2d.enabled = on;
    }

    /// <summary>
    /// Locks one tool: it cannot be dragged, and the sprites of its tool group are tinted grey.
    /// </summary>
    protected void LockToolsOnlyOne(Transform tool)
    {
        SetDraggable(tool, false);
        foreach (SpriteRenderer sr in tool.parent.GetComponentsInChildren<SpriteRenderer>())
            sr.color = new Color(LOCK_GREY, LOCK_GREY, LOCK_GREY, sr.color.a);
    }

    private const float LOCK_GREY = 0.588f;

    /// <summary>
    /// Hooks a tool's drag: while it is dragged the other tools are locked (until the next
    /// UnLockTools), onBegin runs when it is picked up, onChange on every move and onEnd when it
    /// is dropped.
    /// </summary>
    protected void LocalByDifOne(List<Transform> tools, Transform one, Action onBegin, Action onEnd, Action onChange)
    {
        DragLister(one);
        SpriteDrag drag = one.GetComponent<SpriteDrag>();
        drag.OnDragStartAction += delegate
        {
            foreach (Transform tool in tools)
            {
                SpriteDrag other = tool.GetComponent<SpriteDrag>();
                if (tool != one && other != null)
                    other.enabled = false;
            }
            if (onBegin != null)
                onBegin();
        };
        drag.OnDragAction += delegate
        {
            if (onChange != null)
                onChange();
        };
        drag.OnDragEndAction += delegate
        {
            if (onEnd != null)
                onEnd();
        };
    }

    /// <summary>
    /// Runs onDrag with the tool on every move of its drag.
    /// </summary>
    protected void ToolAddListener(Transform tool, Action<Transform> onDrag)
    {
        tool.GetComponent<SpriteDrag>().OnDragAction += delegate
        {
            onDrag(tool);
        };
    }

    /// <summary>
    /// trigger tells whether the probe is over the target's live collider now; while it is, the
    /// probe is the hit.
    /// </summary>
    protected void ToolDoListener(Transform tool, Transform target, string targetName, ref bool trigger, ref Transform selected)
    {
        trigger = IsOver(tool, target);
        if (trigger)
            selected = tool;
    }

    /// <summary>
    /// One target among several: the probe over the target's live collider selects the target,
    /// unless another is already selected. The callers clear the selection and the trigger.
    /// </summary>
    protected void ToolDoListerByOnly(Transform tool, Transform target, string targetName, ref bool trigger, ref Transform selected)
    {
        if (IsOver(tool, target) && (selected == null || selected == target))
        {
            selected = target;
            trigger = true;
        }
    }

    private static bool IsOver(Transform probe, Transform target)
    {
        Collider2D c2d = target.GetComponent<Collider2D>();
        return c2d != null && c2d.enabled && target.gameObject.activeInHierarchy && c2d.OverlapPoint(probe.position);
    }

    /// <summary>
    /// A dragged tool is drawn above the others, and drops back to its own order when released.
    /// Code that takes a tool over during a drag puts its order back itself.
    /// </summary>
    protected void DragLister(Transform tool)
    {
        SpriteRenderer sr = tool.GetComponent<SpriteRenderer>();
        SpriteDrag drag = tool.GetComponent<SpriteDrag>();
        int order = 0;
        drag.OnDragStartAction += delegate
        {
            order = sr.sortingOrder;
            sr.sortingOrder = order + DRAG_ORDER_RAISE;
        };
        drag.OnDragEndAction += delegate
        {
            sr.sortingOrder = order;
        };
    }

    private const int DRAG_ORDER_RAISE = 5;

    /// <summary>
    /// A finished tool can no longer be dragged: its SpriteDrag (disabled first, which ends a drag
    /// in progress) and its collider go for good.
    /// </summary>
    protected void RemoveSdAndBc2d(Transform tool)
    {
        SpriteDrag drag = tool.GetComponent<SpriteDrag>();
        if (drag != null)
        {
            drag.enabled = false;
            Destroy(drag);
        }
        BoxCollider2D bc2d = tool.GetComponent<BoxCollider2D>();
        if (bc2d != null)
            Destroy(bc2d);
    }

    /// <summary>
    /// Shows the hint finger at a local position, pulsing, or hides it.
    /// </summary>
    protected void FingerScaleByOne(Vector3 pos, bool show = true)
    {
        finger.DOKill();
        finger.gameObject.SetActive(show);
        if (!show)
            return;
        finger.localPosition = pos;
        finger.localScale = Vector3.one;
        finger.DOScale(Vector3.one * 0.8f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// The white flash fades in over the old background, the new one takes its place, and the
    /// flash fades out before cb.
    /// </summary>
    protected void BgChangeAni(GameObject oldObj, GameObject newObj, SpriteRenderer whiteSr, Action cb)
    {
        whiteSr.DOKill();
        whiteSr.color = new Color(1f, 1f, 1f, 0f);
        whiteSr.DOFade(1f, 0.5f).OnComplete(() =>
        {
            oldObj.SetActive(false);
            newObj.SetActive(true);
            whiteSr.DOFade(0f, 0.5f).OnComplete(() =>
            {
                if (cb != null)
                {
                    cb();
                }
            });
        });
    }

    /// <summary>
    /// Loads the image under the streaming assets (blank when the art is absent) onto sr, then
    /// hands its texture to cb.
    /// </summary>
    protected void LoadOrReplaceTex(string path, SpriteRenderer sr, Action<Texture2D> cb = null)
    {
        ResManager.Asset asset = ResManager.Instance.GetAsset(path, ResManager.AssetPath.StreamingAssets);
        sr.sprite = asset.sprite;
        if (cb != null)
        {
            cb(asset.texture);
        }
    }

    /// <summary>
    /// Loads the image under the streaming assets onto the armature's image attachment of that
    /// slot, then calls cb.
    /// </summary>
    protected void LoadT2DReplaceFrame(string path, Armature arm, string slotName, Action cb = null)
    {
        arm.ChangeSpriteFrame(slotName, ResManager.Instance.GetAsset(path, ResManager.AssetPath.StreamingAssets).texture);
        if (cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// Loads the image under the streaming assets onto the armature's mesh attachment of that
    /// slot, then calls cb.
    /// </summary>
    protected void LoadTexture2DReplaceCloth(string path, Armature arm, string slotName, Action cb = null)
    {
        arm.ChangeSpriteMesh(slotName, ResManager.Instance.GetAsset(path, ResManager.AssetPath.StreamingAssets).texture, null, true);
        if (cb != null)
        {
            cb();
        }
    }
}
