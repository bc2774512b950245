/*
 * Plays one entry of clips on the required AudioSource, chosen by the float playIndex, which
 * Update polls every frame. An index of -1 stops playback, and each accepted index is reported
 * through onChanage. StopAudio and ResumeAudio pause and restart around index changes through the
 * shared m_isStopped and m_cacheIsPlay flags.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[ExecuteInEditMode]
public class AnimationAudios : MonoBehaviour {
	public AudioClip[] clips;

	private AudioSource m_audioSource;
	public float playIndex = -1;

	void Awake()
	{
        m_audioSource = GetComponent<AudioSource> ();
        m_audioSource.playOnAwake = false;
	}

    public System.Action<int> onChanage;
    private int m_currIndex;

	void Start () {
		m_currIndex = Mathf.RoundToInt (playIndex);
		if (m_currIndex == -1) {
			m_audioSource.Stop ();
		} else {
			// A whole index at the start plays its clip, as Update does when the index changes.
			if (m_currIndex < clips.Length) {
				m_audioSource.clip = clips [m_currIndex];
				m_audioSource.Play ();
			}
            if (onChanage != null) {
                onChanage(m_currIndex);
            }
		}
	}

    bool m_isStopped;
    bool m_cacheIsPlay;

	void Update () {
		int newIndex = Mathf.RoundToInt (playIndex);
		// Only a whole value acts, so an index moving through in-between values does nothing: 1.3
		// rounds to 1 but 1 != 1.3, while exactly 2.0 switches to clip 2.
		if (newIndex == playIndex && m_currIndex != newIndex) {
			if (newIndex == -1) {
				m_audioSource.Stop ();
				// A stop while paused must not be undone by ResumeAudio.
				m_cacheIsPlay = false;
			} else {
				if (newIndex < clips.Length) {
					m_audioSource.clip = clips [newIndex];
                    // While stopped, the clip is swapped but not started.
                    if (!m_isStopped) {
                        m_audioSource.Play();
                    }
				}
			}
			m_currIndex = newIndex;
            if (onChanage != null) {
                onChanage(m_currIndex);
            }
		}
	}

    /// <summary>
    /// 终止音频
    /// </summary>
    public void StopAudio()
    {
        m_isStopped = true;
        // Records whether audio was playing so that ResumeAudio restarts only what this pause
        // interrupted.
        m_cacheIsPlay = m_audioSource.isPlaying;
        if (m_audioSource.isPlaying)
        {
            m_audioSource.Pause();
        }
    }

    /// <summary>
    /// 继续音频
    /// </summary>
    public void ResumeAudio()
    {
        m_isStopped = false;
        if (m_cacheIsPlay) {
            m_audioSource.Play();
        }
    }

    void OnAudio(int i)
    {
        playIndex = i;
    }
}
