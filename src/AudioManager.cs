using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Central audio. It makes itself on first use, on a GameObject kept across scene loads, and plays
/// clips loaded from Resources by path: one-shot sound effects, looping sounds identified by a GUID
/// string, and one background music track.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager m_Instance;
    public static AudioManager Instance
    {
        get
        {
            if (!m_Instance)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<AudioManager>();
            }
            return m_Instance;
        }
    }

    private AudioSource m_effectSource;
    private AudioSource m_bgSource;
    private Dictionary<string, AudioSource> m_musicSources = new Dictionary<string, AudioSource>();
    private Dictionary<AudioSource, float> m_sourceVolumes = new Dictionary<AudioSource, float>();
    private float m_volume = 1f;

    void Awake()
    {
        // The sound setting saved by the home screen's toggle ("audio": 1 on, 0 muted) applies from
        // the start.
        AudioListener.volume = PlayerPrefs.GetInt("audio", 1) == 0 ? 0 : 1;
        m_effectSource = NewSource();
        m_bgSource = NewSource();
    }

    /// <summary>
    /// Master volume of every sound this manager plays, on top of each play's own volume.
    /// </summary>
    public float volume
    {
        get { return m_volume; }
        set
        {
            m_volume = value;
            foreach (KeyValuePair<AudioSource, float> pair in m_sourceVolumes)
            {
                pair.Key.volume = pair.Value * m_volume;
            }
        }
    }

    /// <summary>
    /// Plays a one-shot clip from Resources, after delay seconds of scaled time. flag is not used.
    /// </summary>
    public void PlaySoundEffect(string path, float volume = 1, float delay = 0, bool flag = false)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (delay > 0)
        {
            StartCoroutine(PlayEffectAfter(clip, volume, delay));
        }
        else
        {
            m_effectSource.PlayOneShot(clip, volume * m_volume);
        }
    }

    private IEnumerator PlayEffectAfter(AudioClip clip, float volume, float delay)
    {
        yield return new WaitForSeconds(delay);
        m_effectSource.PlayOneShot(clip, volume * m_volume);
    }

    /// <summary>
    /// Starts a sound on a source of its own and returns the GUID that StopMusicByGUID takes.
    /// audioSoource and flag are not used.
    /// </summary>
    public string PlayMusic(string path, float volume = 1, bool loop = true, bool audioSoource = true, bool flag = false)
    {
        AudioSource source = NewSource();
        SetVolume(source, volume);
        source.clip = Resources.Load<AudioClip>(path);
        source.loop = loop;
        source.Play();
        string guid = Guid.NewGuid().ToString();
        m_musicSources[guid] = source;
        return guid;
    }

    public void StopMusicByGUID(string guid)
    {
        AudioSource source;
        if (m_musicSources.TryGetValue(guid, out source))
        {
            m_musicSources.Remove(guid);
            m_sourceVolumes.Remove(source);
            source.Stop();
            Destroy(source);
        }
    }

    /// <summary>
    /// Replaces the background music. The flag of the path overload is not used.
    /// </summary>
    public void PlayBgMusic(AudioClip clip, bool loop = true)
    {
        m_bgSource.Stop();
        SetVolume(m_bgSource, 1f);
        m_bgSource.clip = clip;
        m_bgSource.loop = loop;
        m_bgSource.Play();
    }

    public void PlayBgMusic(string path, bool loop = true, bool flag = false)
    {
        m_bgSource.Stop();
        SetVolume(m_bgSource, 1f);
        m_bgSource.clip = Resources.Load<AudioClip>(path);
        m_bgSource.loop = loop;
        m_bgSource.Play();
    }

    /// <summary>
    /// Stops the background music, every sound started by PlayMusic, and the sound effects,
    /// including those still waiting for their delay. flag is not used.
    /// </summary>
    public void StopAll(bool flag = true)
    {
        StopAllCoroutines();
        m_effectSource.Stop();
        m_bgSource.Stop();
        foreach (string guid in new List<string>(m_musicSources.Keys))
        {
            StopMusicByGUID(guid);
        }
    }

    private AudioSource NewSource()
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        SetVolume(source, 1f);
        return source;
    }

    private void SetVolume(AudioSource source, float volume)
    {
        m_sourceVolumes[source] = volume;
        source.volume = volume * m_volume;
    }
}
