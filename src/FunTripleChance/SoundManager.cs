using UnityEngine;

namespace FunTripleChance
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }
        [Header("Background Music")]
        public AudioClip backgroundMusic;
        [Header("Sound Effects")]
        public AudioClip m_WheelRotateSound;
        public AudioClip m_ButtonClickSound;
        public AudioClip m_TimerSound;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;
        public AudioClip m_BetSound;
        public AudioClip m_TakeButton;
        public AudioClip m_WheelStop;
        public AudioClip m_TakeCollect;
        public AudioClip m_WelcomeSound;

        private const string MusicPrefKey = "Music";
        private const string SoundPrefKey = "Sound";


        public AudioSource musicSource;
        public AudioSource soundSource;

        /// <summary>
        /// Keeps one instance across scene loads. Later copies destroy themselves, along with their
        /// own audio sources.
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

        void Start()
        {
        }

        /// <summary>
        /// Requesting the clip that is already set does nothing, so the track is not restarted from
        /// the beginning.
        /// </summary>
        public void PlayMusic(AudioClip clip)
        {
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

        // Mute or UnMute Sound Effects
        public void MuteSound(bool mute)
        {
            soundSource.mute = mute;
        }


        /// <summary>
        /// PlayOneShot lets effects overlap on the single sound source and respects its mute flag.
        /// </summary>
        public void PlaySound(AudioClip clip)
        {
            soundSource.PlayOneShot(clip);
        }

        public void PlayWheelRotateSound()
        {
            PlaySound(m_WheelRotateSound);
        }

        public void PlayWelcomeSound()
        {
            PlaySound(m_WelcomeSound);
        }

        /// <summary>
        /// Stops everything on soundSource, including any one-shot effects playing at the same
        /// time, not only the wheel clip.
        /// </summary>
        public void StopWheelRotateSound()
        {
            if (soundSource.isPlaying)
            {
                soundSource.Stop();
            }
        }

        public void PlayTakeButtonSound()
        {
            PlaySound(m_TakeButton);
        }
        public void PlayWheelStopSound()
        {
            PlaySound(m_WheelStop);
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

        public void PlayBetSound()
        {
            PlaySound(m_BetSound);
        }

        /// <summary>
        /// Plays the bet clip, so the tick and bet sounds are the same effect.
        /// </summary>
        public void PlayTickSound()
        {
            PlaySound(m_BetSound);
        }

    }
}
