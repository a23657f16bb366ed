/*
 * Plays clips assigned in the inspector. Each named Play method passes one clip field to
 * PlaySound, which sends it to soundSource, and Instance points at the first SoundManager to wake.
 */
using UnityEngine;

namespace PingPong2
{
    /// <summary>
    /// Scene-persistent singleton with one source for overlapping one-shot effects.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Shared by every play call and by StopWheelRotateSound, so it must be assigned before any
        /// of them runs.
        /// </summary>
        public AudioSource soundSource;

        [Header("Sound Effects")]
        public AudioClip m_ButtonClickSound;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;
        public AudioClip m_TicSound;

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

        public static SoundManager Instance { get; private set; }

        private void Awake()
        {
            // A later copy destroys its whole GameObject, including any other components on it.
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

        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot leaves the source's own clip unchanged and lets a new clip start while
            // earlier ones are still sounding.
            soundSource.PlayOneShot(clip);
        }

        public void StopWheelRotateSound()
        {
            // Stops the whole shared source, not just one clip.
            if (soundSource.isPlaying)
            {
                soundSource.Stop();
            }
        }
        public void BraleTraSound()
        {
            // Plays m_WinSound; PlayLooseSound below is the counterpart that plays m_LoseSound.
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

        public void PlayTicSound()
        {
            PlaySound(m_TicSound);
        }
        /// <summary>
        /// Each of the twelve animal methods from here down plays only its own clip field through
        /// PlaySound.
        /// </summary>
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
