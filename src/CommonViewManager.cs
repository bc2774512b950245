using System;
using System.Collections.Generic;
using System.Collections;
using Bones2D;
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
    /// Re-applies to girlArm the makeup that MainRole holds. MainRole holds none until the makeup
    /// level keeps it, so nothing changes yet.
    /// </summary>
    protected void PreLoadByMakeUp()
    {
    }

    /// <summary>
    /// Re-applies to girlArm the clothes and skates that MainRole holds; none are held yet.
    /// </summary>
    protected void PreLoadByCloth()
    {
    }

    /// <summary>
    /// Re-applies to girlArm the hairstyle and hair colour that MainRole holds; none are held yet.
    /// </summary>
    protected void PreLoadByHairUp()
    {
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

    protected void RandomPlayAnimatorByGirl()
    {
        // TODO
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

    protected void BgChangeAni(GameObject oldObj, GameObject newObj, SpriteRenderer whiteSr, Action cb)
    {
        // TODO
    }

    protected void LoadOrReplaceTex(string path, SpriteRenderer sr, Action<Texture2D> cb = null)
    {
        // TODO
    }

    protected void LoadT2DReplaceFrame(string path, Armature arm, string slotName, Action cb = null)
    {
        // TODO
    }

    protected void LoadTexture2DReplaceCloth(string path, Armature arm, string slotName, Action cb = null)
    {
        // TODO
    }
}
