using UnityEngine;

namespace FenroNo
{
    /// <summary>
    /// Scene-persistent singleton with two sources: one looping music source and one source for
    /// overlapping one-shot effects.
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

        [Header("Animal Sound Effects")]
        public AudioClip m_Lion;
        public AudioClip m_Sparrow;
        public AudioClip m_Cat;
        public AudioClip m_Sparrow2;
        public AudioClip m_Crow;
        public AudioClip m_Goat;
        public AudioClip m_Chicken;
        public AudioClip m_Horse;
        public AudioClip m_Dog;
        public AudioClip m_Cow;
        public AudioClip m_Monkey;
        public AudioClip m_Elephant;

        const string MusicPrefKey = "Music";
        const string SoundPrefKey = "Sound";

        public static SoundManager Instance { get; private set; }

        private void Awake()
        {
            // The first instance wins. Later copies destroy their whole GameObject.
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

        /// <summary>
        /// Assigning the clip already set is ignored, so the track does not restart. A paused track
        /// with that clip stays paused.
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

        /// <summary>
        /// Affects only the effects source. Music keeps playing.
        /// </summary>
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

        /// <summary>
        /// Stop halts every one-shot on the effects source, not only the wheel sound.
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
        public void PlayLionSound()
        {
            PlaySound(m_Lion);
        }
        public void PlaySparrowSound()
        {
            PlaySound(m_Sparrow);
        }
        public void PlayCatSound()
        {
            PlaySound(m_Cat);
        }
        public void PlaySparrow2Sound()
        {
            PlaySound(m_Sparrow2);
        }
        public void PlayCrowSound()
        {
            PlaySound(m_Crow);
        }
        public void PlayGoatSound()
        {
            PlaySound(m_Goat);
        }
        public void PlayChickenSound()
        {
            PlaySound(m_Chicken);
        }
        public void PlayHorseSound()
        {
            PlaySound(m_Horse);
        }
        public void PlayDogSound()
        {
            PlaySound(m_Dog);
        }
        public void PlayCowSound()
        {
            PlaySound(m_Cow);
        }
        public void PlayMonkeySound()
        {
            PlaySound(m_Monkey);
        }
        public void PlayElephantSound()
        {
            PlaySound(m_Elephant);
        }
    }
}
