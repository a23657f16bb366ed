/*
 * Keeps one persistent audio player for the game: a music source that loops a single background
 * clip and a sound source that layers short effects. The first instance to wake becomes the static
 * Instance and survives scene loads, and any later copy destroys its own GameObject, so several
 * scenes can each contain one without doubling the audio. The named Play methods only pick an
 * Inspector-assigned clip and pass it to PlaySound, so callers such as UIManager reach every
 * effect through SoundManager.Instance.
 */
using UnityEngine;

namespace HorseRace
{
    public class SoundManager : MonoBehaviour
    {
        public AudioSource musicSource;
        public AudioSource soundSource;

        [Header("Background Music")]
        public AudioClip backgroundMusic; // Assign in Inspector

        [Header("Sound Effects")]
        public AudioClip m_HorseRun; // Assign in Inspector
        public AudioClip m_HorseAtStand; // Assign in Inspector
        public AudioClip m_ButtonClickSound; // Assign in Inspector
        public AudioClip m_TimerSound; // Assign in Inspector
        public AudioClip m_NoMoreSound; // Assign in Inspector

        public AudioClip m_WinSound; // Assign in Inspector
        public AudioClip m_BoosterWinSound; // Assign in Inspector
        public AudioClip m_LoseSound; // Assign in Inspector

        /// <summary>
        /// Set in Awake by the first instance and null until one has woken, which is why UIManager
        /// checks it before playing the booster sound.
        /// </summary>
        public static SoundManager Instance { get; private set; }

        private const string MusicPrefKey = "Music";
        private const string SoundPrefKey = "Sound";

        private void Awake()
        {
            // Singleton Pattern
            if (Instance == null)
            {
                Instance = this;
                // Keeps this object, with both sources and their clips, alive when a new scene is
                // loaded.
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
            // A repeat call with the clip already assigned returns here without calling Play, even
            // if the source is paused or stopped; UnPauseMusic is the way to resume.
            if (musicSource.clip == clip) return; // Avoid replaying same music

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
            // PlayOneShot lets several effects overlap on the one source without replacing its
            // assigned clip.
            soundSource.PlayOneShot(clip);
        }

        public void PlayHorseRun()
        {
            PlaySound(m_HorseRun);
        }

        public void PlayHorseAtStandSound()
        {
            PlaySound(m_HorseAtStand);
        }

        public void StopWheelRotateSound()
        {
            // Stop halts every one-shot still sounding on soundSource, not just one particular
            // clip.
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

        public void PlayBoosterWinSound()
        {
            PlaySound(m_BoosterWinSound);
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
