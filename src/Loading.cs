using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;

/// <summary>
/// Loading screen (the "Loading" prefab) that changes scenes. The caller sets nextScene and delay
/// on a new instance. It outlives the scene change: after delay seconds it loads nextScene, runs
/// its progress bar, and stays until the new page calls Remove.
/// </summary>
public class Loading : MonoBehaviour
{
    /// <summary>
    /// The loading screen now shown, or null.
    /// </summary>
    public static Loading current { get; private set; }

    public string nextScene;
    public float delay;

    /// <summary>
    /// Seconds the progress bar takes to fill.
    /// </summary>
    private const float progressTime = 1f;

    private float m_progress;

    public bool loadingProgressIsEnd { get; private set; }

    /// <summary>
    /// Raised when the progress bar is full.
    /// </summary>
    public event Action<Loading> OnLoadEnd;

    /// <summary>
    /// Raised when Remove has taken the loading screen away.
    /// </summary>
    public event Action<Loading> OnRemoved;

    void Awake()
    {
        current = this;
        DontDestroyOnLoad(gameObject);
    }

    IEnumerator Start()
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        SceneManager.LoadScene(nextScene);
        while (m_progress < 1f)
        {
            yield return null;
            m_progress = Mathf.Min(1f, m_progress + Time.deltaTime / progressTime);
        }
        loadingProgressIsEnd = true;
        if (OnLoadEnd != null)
        {
            OnLoadEnd(this);
        }
    }

    public void Remove()
    {
        if (current == this)
        {
            current = null;
        }
        Destroy(gameObject);
        if (OnRemoved != null)
        {
            OnRemoved(this);
        }
    }
}
