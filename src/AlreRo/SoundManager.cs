/*
 * Keeps one audio player that lasts across scenes. It has a looping music channel and a shared
 * effects channel. The named Play methods feed clips set in the Inspector into the effects
 * channel. Other classes reach it through Instance, which the first copy to wake sets.
 */
using UnityEngine;

namespace AlreRo
{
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

        /// <summary>
        /// Set by the first SoundManager to run Awake. Later copies destroy themselves, so callers
        /// reach the original, which is kept through scene loads.
        /// </summary>
        public static SoundManager Instance { get; private set; }

        void Awake()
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

        public void PlayMusic(AudioClip clip)
        {
            // Passing the clip that is already assigned does nothing, so the track is not
            // restarted. It also means a paused track with that same clip stays paused.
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

        public void MuteSound(bool mute)
        {
            // Only the effects source is muted; music keeps playing.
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
            // Every effect plays as a one-shot on soundSource, so Stop here silences all effects
            // still sounding, not only the wheel clip.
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
