/*
 * Plays looping background music and one-shot effects through two AudioSources, kept alive across
 * scenes as a single instance. Each named Play method passes one assigned clip to PlaySound on
 * soundSource. Music runs on musicSource and is controlled separately through pause and unpause.
 */
using UnityEngine;

namespace LuckyCards16
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }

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
        private void Awake()
        {
            // The first instance claims Instance and survives scene loads; any later copy destroys
            // itself.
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
            // Asking for the clip already assigned does nothing, so the music does not restart
            // from the beginning.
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
            soundSource.mute = mute;
        }
        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot lets clips overlap on this one source, and MuteSound silences all of
            // them together.
            soundSource.PlayOneShot(clip);
        }
        public void PlayWheelRotateSound()
        {
            PlaySound(m_WheelRotateSound);
        } 
        public void StopWheelRotateSound()
        {
            // Stop halts every clip now playing on soundSource, not only the wheel sound.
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
