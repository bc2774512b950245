using System;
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
}
