using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the page UI scripts. The page's controller calls PreLoad, which binds the child
/// objects (BindController) and loads their art.
/// </summary>
public class CommonUIManager : MonoBehaviour
{
    public virtual void PreLoad()
    {
    }

    public virtual void BindController()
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
