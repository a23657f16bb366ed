using UnityEngine;

namespace FunTarget
{
    /// <summary>
    /// Persistent singleton holding one music source and one effects source. Volume choices are
    /// keyed by MusicPrefKey and SoundPrefKey.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }

        public AudioSource musicSource;            // Music source
        [Header("Background Music")]
        public AudioClip backgroundMusic;          // Music clip

        public AudioSource soundSource;            // Sound Source
        [Header("Sound Effects")]
        public AudioClip m_WheelRotateSound;       // Wheel Rotation Sound
        public AudioClip m_ButtonClickSound;       // Button Click Sound
        public AudioClip m_TimerSound;             // Timer Sound
        public AudioClip m_NoMoreSound;            // No More Sound
        public AudioClip m_WinSound;               // Win Sound
        public AudioClip m_LoseSound;              // Lose Sound

        private const string MusicPrefKey = "Music";
        private const string SoundPrefKey = "Sound";

        private void Awake()
        {
            // Singleton pattern
            if (Instance == null)
            {
                Instance = this;
                // Survives scene loads so audio continues across scenes. Any duplicate created by
                // a later scene load destroys itself.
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

        /// <summary>
        /// Play background music
        /// </summary>
        /// <param name="clip">Background Music AudioClip</param>
        public void PlayMusic(AudioClip clip)
        {
            // Comparing clips avoids restarting a track that is already playing. Passing the
            // current clip again is a no-op even when the source is paused.
            if (musicSource.clip == clip) return; // Avoid restarting the same clip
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
        /// Mute or unmute sound effects
        /// </summary>
        /// <param name="mute">bool value</param>
        public void MuteSound(bool mute)
        {
            soundSource.mute = mute;
        }

        /// <summary>
        /// Play a sound effect
        /// </summary>
        /// <param name="clip">Sound Effect AudioClip</param>
        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot layers clips on one source, so they can overlap.
            soundSource.PlayOneShot(clip);
        }

        public void PlayWheelRotateSound()
        {
            PlaySound(m_WheelRotateSound);
        }

        public void StopWheelRotateSound()
        {
            if (soundSource.isPlaying)
            {
                // Stop() halts every clip on soundSource, including win, click and timer sounds,
                // not only the wheel loop.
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
