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

    protected void PlayFinishPs()
    {
        // TODO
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

    protected void ToolFly(Transform trans, Vector3 target, Action cb)
    {
        // TODO
    }

    protected void UnLockTools(List<Transform> tools)
    {
        // TODO
    }

    protected void LockToolsOnlyOne(Transform tool)
    {
        // TODO
    }

    protected void LocalByDifOne(List<Transform> tools, Transform one, Action onBegin, Action onEnd, Action onChange)
    {
        // TODO
    }

    protected void ToolAddListener(Transform tool, Action<Transform> onDrag)
    {
        // TODO
    }

    protected void ToolDoListener(Transform tool, Transform target, string targetName, ref bool trigger, ref Transform selected)
    {
        // TODO
    }

    protected void ToolDoListerByOnly(Transform tool, Transform target, string targetName, ref bool trigger, ref Transform selected)
    {
        // TODO
    }

    protected void DragLister(Transform tool)
    {
        // TODO
    }

    protected void RemoveSdAndBc2d(Transform tool)
    {
        // TODO
    }

    protected void FingerScaleByOne(Vector3 pos, bool show = true)
    {
        // TODO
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
