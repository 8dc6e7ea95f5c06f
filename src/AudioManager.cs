/*
 * Builds a pool of NumMusicSources AudioSource components on its own GameObject once. It keeps
 * that object across scene loads and exposes it through the static Instance. Music plays only on
 * the first source: PlayMusic stops every source and then starts a Music clip there. The other
 * sources are only stopped or handed out by GetMusicSource.
 */
using UnityEngine;
using System.Collections.Generic;
using WellaZo;

/// <summary>
/// Keeps a fixed pool of music sources, made once and carried across scene loads.
/// </summary>
public class AudioManager : MonoBehaviour
{        
    public AudioClip[] Music;

    private List<AudioSource> MusicSources;
    public int NumMusicSources = 2;

    static AudioManager _instance = null;
    public static AudioManager Instance { get { return _instance; } }
    void Awake()
    {
        // A copy made by loading the scene again destroys itself, so only the kept manager plays.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        MusicSources = new List<AudioSource>();
        // The count is read when Awake runs, so changing NumMusicSources afterwards does not
        // resize the pool.
        for (int i = 0; i < NumMusicSources; i++)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            MusicSources.Add(source);
        }

        DontDestroyOnLoad(gameObject);

        _instance = this;
    }
    public void PlayMusic(int musicIndex, bool loop)
    {
        // With sounds off the call returns early and leaves any music that is already playing
        // untouched.
        if (!GlobalVars.Instance.soundsOn)
        {
            return;
        }

        // An index outside Music is ignored and does not stop the current track.
        if (musicIndex >=0 && musicIndex < Music.Length)
        {
            StopMusic();
            MusicSources[0].clip = Music[musicIndex];
            MusicSources[0].loop = loop;
            MusicSources[0].Play();
        }
    }
    public void StopMusic()
    {
        for (int i = 0; i < MusicSources.Count; i++)
        {
            if (MusicSources[i].isPlaying)
            {
                MusicSources[i].Stop();
            }
        }
    }
    public bool IsMusicPlaying(int musicIndex)
    {
        // Only source 0 is checked, and musicIndex must be a valid index into Music.
        if ((MusicSources[0].isPlaying) && (MusicSources[0].clip == Music[musicIndex]))
        {
            return true;
        }
        return false;
    }
    public AudioSource GetMusicSource(int source)
    {
        if (source < MusicSources.Count && source >=0)
        {
            return MusicSources[source];
        }
        return null;
    }
}
