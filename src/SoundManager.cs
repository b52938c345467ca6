/*
 * Plays clips through a fixed pool of AudioSources on one GameObject that also carries the
 * AudioListener. Play calls take the first source that is idle and has no fade entry. Fades live
 * in a shared list that Update advances and CheckForEndFade prunes. Delayed sounds register
 * callback entries that fire when their source stops. MuteAllAndStore records source indices and
 * volumes so Restore can fade them back, and MuteAllImmediate blocks play calls and silences the
 * listener. OnCreate must run before any other member.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : Singleton<SoundManager>
{
    /// <summary>
    /// Size of the pool. When every source is busy, play calls drop the sound silently.
    /// </summary>
    private readonly int AUDIOSOURCECOUNT = 10;

    AudioSource[] m_AudioSources;
    GameObject m_GameObject;

    /// <summary>
    /// Each Add is preceded by RemoveFade on the same source, so a source has at most one fade
    /// entry.
    /// </summary>
    List<SoundFade> m_Fade;
	List<SoundCallBack> m_lstSoundCallBack;

	/// <summary>
	/// Pairs of source index and volume, filled by MuteAllAndStore and consumed by Restore.
	/// </summary>
	List<SoundStore> m_lstVolumeStore;
	/// <summary>
	/// While true, PlaySoundDelayed starts its sources at volume 0.
	/// </summary>
	bool m_bMuteAllAndStore;
	bool m_bMute;

	/// <summary>
	/// Also resets the global listener volume, which MuteAllImmediate may have set to 0.
	/// </summary>
	protected override void OnCreate()
    {
		AudioListener.volume = 1f;

        m_Fade = new List<SoundFade>();
		m_lstVolumeStore = new List<SoundStore>();
		m_lstSoundCallBack = new List<SoundCallBack>();

        if (m_GameObject == null)
        {
            m_GameObject = new GameObject(GetType().ToString());
        }

        m_GameObject.AddComponent<AudioListener>();
        if (m_AudioSources == null)
        {
            m_AudioSources = new AudioSource[AUDIOSOURCECOUNT];
            for (int i = 0; i < m_AudioSources.Length; i++)
            {
                m_AudioSources[i] = m_GameObject.AddComponent<AudioSource>();
                m_AudioSources[i].playOnAwake = false;
            }
        }
    }

    /// <summary>
    /// Afterwards the pool is null, so OnCreate must run again before the manager is used.
    /// </summary>
    public void OnDelete()
    {
        for (int i = 0; i < m_AudioSources.Length; i++)
        {
            Object.DestroyImmediate(m_AudioSources[i]);
        }
        Object.DestroyImmediate(m_GameObject);
        m_AudioSources = null;
        m_GameObject = null;
    }

    /// <summary>
    /// Matches by clip name on any source in the pool.
    /// </summary>
    public bool IsSoundPlaying(string strName)
    {
        foreach (AudioSource a in m_AudioSources)
        {
            if (a.clip != null && a.isPlaying && a.clip.name == strName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A source still listed in m_Fade is skipped even when it is silent; a finished fade keeps its
    /// source until CheckForEndFade removes the entry. For example, fadeTime 2 with fVolume 0.8
    /// starts at volume 0, reaches 0.4 after one second and 0.8 after two.
    /// </summary>
    public void PlaySound(string strName, bool Loop = false, float fVolume = 1f,float fadeTime = 0f)
    {
		if(m_bMute)
		{
			return;
		}

        foreach (AudioSource a in m_AudioSources)
        {
            bool fadeDontPlay = false;
            foreach (SoundFade f in m_Fade)
            {
                if (f.AudioSrc == a)
                {
                    fadeDontPlay = true;
                }
            }
            if (!fadeDontPlay && !a.isPlaying)
            {
                a.loop = Loop;
                a.clip = ResManager.Instance.GetSound(strName);

                if (fadeTime > 0f)
                {
                    a.volume = 0f;
                    RemoveFade(a);
                    m_Fade.Add(new SoundFade(a, fadeTime, 0f, fVolume, false));
                }
                else
                {
                    a.volume = fVolume;
                }
                a.Play();
                return;
            }
        }
    }

	/// <summary>
	/// Same selection and fade handling as the string overload, but the clip is passed in directly.
	/// </summary>
	public void PlaySound(AudioClip aclip, bool Loop, float fVolume = 1f,float fadeTime = 0f)
	{
		if(m_bMute)
		{
			return;
		}
		
		foreach (AudioSource a in m_AudioSources)
		{
			bool fadeDontPlay = false;
			foreach (SoundFade f in m_Fade)
			{
				if (f.AudioSrc == a)
				{
					fadeDontPlay = true;
				}
			}
			if (!fadeDontPlay && !a.isPlaying)
			{
				a.loop = Loop;
				a.clip = aclip;
				
				if (fadeTime > 0f)
				{
					a.volume = 0f;
					RemoveFade(a);
					m_Fade.Add(new SoundFade(a, fadeTime, 0f, fVolume, false));
				}
				else
				{
					a.volume = fVolume;
				}
				a.Play();
				return;
			}
		}
	}

	/// <summary>
	/// Unlike PlaySound, this ignores fade entries. It always adds a callback entry, even with a
	/// null callback, and Update drops the entry once the source has played and stopped.
	/// </summary>
	public void PlaySoundDelayed(string strName, bool Loop, float delay = 0f, CallBack cb = null)
	{
		if(m_bMute)
		{
			return;
		}

        foreach (var a in m_AudioSources)
		{
			if (!a.isPlaying)
			{
				if(m_bMuteAllAndStore)
				{
					a.volume = 0f;
				}
				else
				{
					a.volume = 1f;
				}

				a.loop = Loop;
				a.clip = ResManager.Instance.GetSound(strName);
				a.PlayDelayed(delay);

				m_lstSoundCallBack.Add(new SoundCallBack(a, cb));
				return;
			}
		}
	}

    /// <summary>
    /// Affects every source holding the named clip, not just the first one.
    /// </summary>
    public void PauseSound(string strName, bool bPause)
    {
		Debug.Log("PauseSound : " + bPause);
		foreach (var a in m_AudioSources)
		{
			if (a.clip != null && a.clip.name == strName)
			{
				if (bPause)
				{
					a.Pause();
				}
				else
				{
					// Only sources that are not playing are restarted.
					if (!a.isPlaying)
					{
						a.Play();
					}
				}
			}
		}
	}

    public void StopSound(string strName, float fadeTime = 0f)
    {
        foreach (var a in m_AudioSources)
        {
            // Only the first source playing that clip is stopped or faded; other copies keep
            // playing. An idle source that still holds the clip is cleared on the way.
            if (a.clip != null && a.clip.name == strName)
            {
                bool bPlaying = a.isPlaying;
                if (fadeTime > 0f && bPlaying)
                {
                    RemoveFade(a);
                    m_Fade.Add(new SoundFade(a, fadeTime, a.volume, 0f, true));
                }
                else
                {
                    a.clip = null;
                    a.loop = false;
                    a.Stop();
                }
                if (bPlaying)
                    return;
            }
        }
    }

    public void ChangeVolume(string strName,float fVolume, float fadeTime = 0f)
    {
        foreach (var a in m_AudioSources)
        {
            if (a.clip != null && a.clip.name == strName)
            {
                if (fadeTime > 0f && a.isPlaying)
                {
                    RemoveFade(a);
                    m_Fade.Add(new SoundFade(a, fadeTime, a.volume, fVolume, false));
                }
                else
                {
                    a.volume = fVolume;
                }
                // An idle source that still holds the clip does not end the search.
                if (a.isPlaying)
                    return;
            }
        }
    }

    /// <summary>
    /// Removes at most one entry, the last match, which the one-fade-per-source rule makes the only
    /// one.
    /// </summary>
    private void RemoveFade(AudioSource a)
    {
        int foundv = -1;
        for (int i = 0; i < m_Fade.Count; i++)
        {
            if (m_Fade[i].AudioSrc == a)
            {
                foundv = i;
            }
        }
        if (foundv >= 0)
        {
            m_Fade.RemoveAt(foundv);
        }
    }

    /// <summary>
    /// Fades are dropped but clips stay assigned. Callback entries whose source had started will
    /// see it stopped and fire.
    /// </summary>
    public void Stop()
    {
        foreach (var a in m_AudioSources)
        {
            a.Stop();
        }
        m_Fade.Clear();
    }

    /// <summary>
    /// A zero fade sets every volume to 0 at once. Otherwise each source fades from its current
    /// volume to 0 without stopping, so it keeps playing silently and stays unavailable to play
    /// calls.
    /// </summary>
    public void Mute(float fFade)
    {
        foreach (var a in m_AudioSources)
        {
            if (fFade == 0f)
            {
                a.volume = 0f;
            }
            else
            {
                RemoveFade(a);
                m_Fade.Add(new SoundFade(a, fFade, a.volume, 0f, false));
            }
        }
    }

	public void MuteAllAndStore(float fFade)
	{
		m_bMuteAllAndStore = true;
		m_lstVolumeStore.Clear();
		
		int id = 0;
		foreach (var a in m_AudioSources)
		{
			// Only audible sources are recorded. For example, source 2 playing at 0.6 is stored as
			// (2, 0.6) and faded from 0.6 to 0.
			if(a.isPlaying && !a.mute && a.clip != null && a.volume != 0f)
			{
				m_lstVolumeStore.Add(new SoundStore(id, a.volume));
				RemoveFade(a);
				m_Fade.Add(new SoundFade(a, fFade, a.volume, 0f, false));
			}
			id++;
		}
	}

	public void MuteAllImmediate (bool bMute)
	{
		m_bMute = bMute;
		AudioListener.volume = bMute ? 0f : 1f;
	}

	/// <summary>
	/// Each recorded source fades from 0 back to its stored volume; a SoundFade applies its start
	/// volume at once. The store is then cleared, so a second Restore does nothing. Indices are
	/// used as they stand, even if the source has since been given a different clip.
	/// </summary>
	public void Restore (float fFade)
	{
		m_bMuteAllAndStore = false;

		for (int i = 0; i < m_lstVolumeStore.Count;i++)
		{
			RemoveFade(m_AudioSources[m_lstVolumeStore[i].AudioSourceID]);
			m_Fade.Add(new SoundFade(m_AudioSources[m_lstVolumeStore[i].AudioSourceID], fFade, 0f, m_lstVolumeStore[i].Volume, false));
		}

		m_lstVolumeStore.Clear();
	}

    public void Update()
    {
        // Pruning runs before the fades advance, so a fade that ends this frame is removed on a
        // later frame, and at most one finished fade is removed per frame.
        CheckForEndFade();
        foreach (var fade in m_Fade)
        {
            fade.Update();
        }

		// Every entry that has finished this frame is removed, so each callback runs once.
		SoundCallBack soundCallBackToRemove = null;
		foreach (var ownSound in m_lstSoundCallBack)
		{
			ownSound.Update();
			if(ownSound.IsFinish())
			{
				soundCallBackToRemove = ownSound;
			}
		}

		if(soundCallBackToRemove != null)
		{
			m_lstSoundCallBack.RemoveAll(ownSound => ownSound.IsFinish());
		}
    }

    /// <summary>
    /// Scans for the first finished fade and removes only that one.
    /// </summary>
    void CheckForEndFade()
    {
        int foundV = 0;
        bool found = false;
        while (!found && m_Fade.Count > foundV)
        {
            if (m_Fade[foundV].IsFinished)
            {
                found = true;
            }
            else
            {
                foundV++;
            }
        }

        if (found)
        {
            m_Fade.RemoveAt(foundV);
        }
    }
}

/// <summary>
/// Watches one source. It counts as launched once the source is seen playing, and as finished once
/// it is launched and no longer playing. If the source never starts, the entry never finishes and
/// stays in the manager's list.
/// </summary>
public class SoundCallBack
{
	private AudioSource m_AudioSource;
	private CallBack cb;

	private bool isLaunch;

	public SoundCallBack(AudioSource audioSource, CallBack callBack)
	{
		m_AudioSource = audioSource;
		cb = callBack;
	}

	public AudioSource AudioSrc
	{
		get { return m_AudioSource; }
	}
	
	public CallBack Cb
	{
		get { return cb; }
	}

	public void Update()
	{
		if(!isLaunch && AudioSrc.isPlaying)
		{
			isLaunch = true;
		}

		// The callback receives the clip name and is skipped when the clip was cleared, as
		// StopSound and a stopping fade both do.
		if(IsFinish() && AudioSrc.clip != null && Cb != null)
		{
			Cb(AudioSrc.clip.name);
		}
	}

	public bool IsFinish()
	{
		return isLaunch && !AudioSrc.isPlaying;
	}
}

/// <summary>
/// Stores a pool index and the volume it had when MuteAllAndStore ran.
/// </summary>
public class SoundStore
{
	private int iAudioSource;
	private float fVolume;
	
	public SoundStore(int audioSource, float volume)
	{
		iAudioSource = audioSource;
		fVolume = volume;
	}
	
	public int AudioSourceID
	{
		get { return iAudioSource; }
	}
	
	public float Volume
	{
		get { return fVolume; }
	}
}

/// <summary>
/// Moves a source's volume linearly from a start value to an end value over a duration measured
/// with Time.time. Since Time.time is scaled time, a time scale of 0 freezes fades.
/// </summary>
public class SoundFade
{
    private AudioSource m_AudioSource;
    private float m_fStartTime;
    private float m_fTimeToFade;
    private float m_StartVolume;
    private float m_EndVolume;
    
    private bool bStart;
    /// <summary>
    /// When true, finishing the fade also clears the clip and stops the source.
    /// </summary>
    private bool bStopAfter;

    /// <summary>
    /// Set once the end volume has been applied. The manager removes finished entries.
    /// </summary>
    public bool IsFinished = false;

    public SoundFade(AudioSource audioSource, float timeToFade, float startVolume, float endVolume, bool stopAfter)
    {
        m_AudioSource = audioSource;
        m_fTimeToFade = timeToFade;
        m_StartVolume = startVolume;
        m_EndVolume = endVolume;
        bStopAfter = stopAfter;
        // The fade starts immediately, so the start volume is applied at construction.
        Start();
    }

    public AudioSource AudioSrc
    {
        get { return m_AudioSource; }
    }

    public void Start()
    {
        IsFinished = false;
        m_fStartTime = Time.time;
        m_AudioSource.volume = m_StartVolume;
        bStart = true;
    }

    public void Update()
    {
        if (!bStart)
            return;
        // A duration of 0 takes this branch on the first update, which applies the end volume
        // without dividing by zero.
        if (Time.time - m_fStartTime >= m_fTimeToFade)
        {
            m_AudioSource.volume = m_EndVolume;
            if (bStopAfter)
            {
                m_AudioSource.clip = null;
                m_AudioSource.loop = false;
                m_AudioSource.Stop();
            }

            IsFinished = true;
            bStart = false;
        }
        else
        {
            // For example, a fade from 1 to 0 over 2 seconds, 0.5 seconds in, gives 1 + (0 − 1) ×
            // 0.25 = 0.75.
            m_AudioSource.volume = m_StartVolume + (m_EndVolume - m_StartVolume) * ((Time.time - m_fStartTime) / m_fTimeToFade);
        }
    }
}
