using UnityEngine;

namespace GrandChance
{
    /// <summary>
    /// A sound singleton that survives scene loads. Music and effects use separate AudioSources.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public AudioSource musicSource;
        public AudioSource soundSource;

        [Header("Background Music")]
        public AudioClip backgroundMusic;

        [Header("Sound Effects")]
        public AudioClip m_WheelRotateSound;
        public AudioClip m_ButtonClickSound;
        public AudioClip m_TimerSound;
        public AudioClip m_NoMoreSound;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;
        
        private const string MusicPrefKey = "Music";
        private const string SoundPrefKey = "Sound";

        public static SoundManager Instance { get; private set; }
        private void Awake()
        {
            // The first instance is kept, and any later copy, for example from reloading a scene,
            // destroys itself.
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
            // Asking for the clip that is already assigned does not restart it.
            if (musicSource.clip == clip)
            {
                return;
            }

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
        /// Only the effects source is affected. Music keeps playing.
        /// </summary>
        public void MuteSound(bool mute)
        {
            soundSource.mute = mute;
        }

        /// <summary>
        /// PlayOneShot lets clips overlap on the same source.
        /// </summary>
        public void PlaySound(AudioClip clip)
        {
            soundSource.PlayOneShot(clip);
        }

        public void PlayWheelRotateSound()
        {
            PlaySound(m_WheelRotateSound);
        }

        public void StopWheelRotateSound()
        {
            // Stop halts every clip playing on soundSource, not just the wheel sound.
            if (soundSource.isPlaying)
            {
                soundSource.Stop(); // Stop the currently playing sound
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
