/*
 * Keeps six AudioSources on its object, reusing any already there and adding the rest in Awake.
 * Source 0 carries the music and the sources after it take effects in turn. Every play goes
 * through Play, which sets clip, loop and pitch and then applies the current mute flag for that
 * source's group, so a clip started after a SetEnabled call still follows it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music and effects on the AudioSources of its GameObject. Source 0 plays the music
/// (PlayBGM); the others play effects in turn. Muting follows SetEnabledBGM and SetEnabledSFX.
/// </summary>
public class OAudioMgr : Singleton<OAudioMgr>
{
    private const int SourceCount = 6;

    private List<AudioSource> m_listSources;
    /// <summary>
    /// Index of the effect source used next; it starts at 1 and wraps back to 1, so effects never
    /// land on the music source.
    /// </summary>
    private int m_nextSFX = 1;
    private bool m_isBGMEnabled = true;
    private bool m_isSFXEnabled = true;

    void Awake()
    {
        m_listSources = new List<AudioSource>(GetComponents<AudioSource>());
        // Sources already on the object are kept, and only the shortfall up to six is added; if
        // the object already had more than six, all of them stay in the list.
        while (m_listSources.Count < SourceCount)
        {
            m_listSources.Add(gameObject.AddComponent<AudioSource>());
        }
    }

    public void PlayBGM(AudioClip clip, bool loop)
    {
        Play(m_listSources[0], clip, loop, 1);
    }

    public void PlaySFX(AudioClip clip)
    {
        PlaySFX(clip, false);
    }

    public void PlaySFX(AudioClip clip, bool loop)
    {
        Play(NextSFXSource(), clip, loop, 1);
    }

    public void PlaySFX(AudioClip clip, float pitch)
    {
        Play(NextSFXSource(), clip, false, pitch);
    }

    /// <summary>
    /// Plays on the first effect source whatever it was playing, so the clip is never skipped.
    /// </summary>
    public void PlaySFXHack(AudioClip clip)
    {
        // Always source 1, bypassing the rotation in NextSFXSource, so the clip on source 1 is
        // replaced even if it is mid-play.
        Play(m_listSources[1], clip, false, 1);
    }

    public void Stop(AudioClip clip)
    {
        // Stops every source holding that clip, music included.
        foreach (AudioSource source in m_listSources)
        {
            if (source.clip == clip)
            {
                source.Stop();
            }
        }
    }

    public void SetEnabledBGM(bool isEnabled)
    {
        m_isBGMEnabled = isEnabled;
        m_listSources[0].mute = !isEnabled;
    }

    public void SetEnabledSFX(bool isEnabled)
    {
        m_isSFXEnabled = isEnabled;
        // Starts at 1 so the music source keeps its own mute setting.
        for (int i = 1; i < m_listSources.Count; i++)
        {
            m_listSources[i].mute = !isEnabled;
        }
    }

    public void SetSFXPitch(int index, float pitch)
    {
        // The index is not range-checked, and index 0 changes the music pitch.
        m_listSources[index].pitch = pitch;
    }

    private AudioSource NextSFXSource()
    {
        AudioSource source = m_listSources[m_nextSFX];
        // With six sources the order runs 1, 2, 3, 4, 5, 1, and so on.
        m_nextSFX = m_nextSFX + 1 < m_listSources.Count ? m_nextSFX + 1 : 1;
        return source;
    }

    private void Play(AudioSource source, AudioClip clip, bool loop, float pitch)
    {
        source.clip = clip;
        source.loop = loop;
        source.pitch = pitch;
        // The group is decided by identity with source 0, so only that source follows the music
        // flag.
        source.mute = source == m_listSources[0] ? !m_isBGMEnabled : !m_isSFXEnabled;
        source.Play();
    }
}
