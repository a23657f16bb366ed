/*
 * Plays looping background music on one audio source and one-shot effects on another, reached
 * through a single instance that persists across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DusKaDum{
    public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }
    
    // Audio sources for background music and sound effects
    public AudioSource musicSource;
    public AudioSource soundSource;
    
    // Background music
    [Header("Background Music")]
    public AudioClip backgroundMusic;
    
    // Sound effects
    [Header("Sound Effects")]
    public AudioClip m_WheelRotateSound;
    public AudioClip m_ButtonClickSound;
    public AudioClip m_TimerSound;
    public AudioClip m_NoMoreSound;
    public AudioClip m_WinSound;
    public AudioClip m_LoseSound;
    
    // PlayerPrefs keys
    private const string MusicPrefKey = "Music";
    private const string SoundPrefKey = "Sound";
    
    /// <summary>
    /// The first instance becomes Instance and survives scene loads; any later copy destroys its
    /// own game object, so its Inspector clips are never used.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
    private void Start()
    {
    }
    
    public void PlayMusic(AudioClip clip)
    {
        // Passing the clip already assigned returns early, so repeated calls do not restart the
        // track.
        if (musicSource.clip == clip)
            return;
        
        musicSource.clip = clip;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void PauseMusic()
    {
        musicSource.Pause();
    }
     public void UnPauseMusic()
    {
        musicSource.UnPause();
    }

    /// <summary>
    /// Mutes only the effects source; music keeps playing.
    /// </summary>
    public void MuteSound(bool mute)
    {
        soundSource.mute = mute;  // Just toggle mute/unmute
    }
    
    public void PlaySound(AudioClip clip)
    {
        soundSource.PlayOneShot(clip);
    }

    public void PlayWheelRotateSound()
    {
        PlaySound(m_WheelRotateSound);
    }

    /// <summary>
    /// Stop halts everything on the shared effects source, so other effects started through
    /// PlaySound are cut off along with the wheel sound.
    /// </summary>
    public void StopWheelRotateSound()
    {
        if (soundSource.isPlaying)
        {
            soundSource.Stop();
        }
    }

    public void PlayNoMoreSound()
    {
        PlaySound(m_NoMoreSound);
    }

    public void BraleTraSound()
    {
        PlaySound(m_WinSound);
    }

    public void PlayLooseSound()
    {
        PlaySound(m_LoseSound);
    }

    public void PlayButtonClickSound()
    {
        PlaySound(m_ButtonClickSound);
    }

    public void PlayTimerSound()
    {
        PlaySound(m_TimerSound);
    }
}
}
