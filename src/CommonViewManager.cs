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

    protected void RandomPlayAnimatorByGirl()
    {
        // TODO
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
        {
            SpriteDrag drag = tool.GetComponent<SpriteDrag>();
            if (drag != null)
                drag.enabled = true;
            BoxCollider2D bc2d = tool.GetComponent<BoxCollider2D>();
            if (bc2d != null)
                bc2d.enabled = true;
        }
    }

    /// <summary>
    /// Locks one tool: it cannot be dragged, and the sprites of its tool group are tinted grey.
    /// </summary>
    protected void LockToolsOnlyOne(Transform tool)
    {
        SpriteDrag drag = tool.GetComponent<SpriteDrag>();
        if (drag != null)
            drag.enabled = false;
        BoxCollider2D bc2d = tool.GetComponent<BoxCollider2D>();
        if (bc2d != null)
            bc2d.enabled = false;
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
