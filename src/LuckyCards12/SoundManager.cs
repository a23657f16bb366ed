using UnityEngine;


namespace LuckyCards12
{
    /// <summary>
    /// Persistent singleton with separate sources for looping music and one-shot effects.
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
            // The first instance is kept; later copies from reloaded scenes destroy themselves.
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
        public void PlayMusic(AudioClip clip)
        {
            // Asking for the clip already set does nothing, so the music isn't restarted.
            if (musicSource.clip == clip) return;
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
        public void MuteSound(bool mute)
        {
            soundSource.mute = mute;
        }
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
            // Stop halts every effect playing on soundSource, not only the wheel sound, since all
            // effects share this source.
            if (soundSource.isPlaying)
                soundSource.Stop();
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
