/*
 * Keeps one SoundManager alive across scene loads and plays effect clips through a single shared
 * AudioSource. Each Play method passes its clip to PlaySound, which layers it on the source with
 * PlayOneShot, while StopWheelRotateSound halts the source as a whole.
 */
using UnityEngine;

namespace GrandChance
{
    /// <summary>
    /// A sound singleton that survives scene loads; effects play on one AudioSource.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public AudioSource soundSource;

        [Header("Sound Effects")]
        public AudioClip m_WheelRotateSound;
        public AudioClip m_ButtonClickSound;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;

        public static SoundManager Instance { get; private set; }
        private void Awake()
        {
            // The first instance claims Instance and persists; any copy created later, for example
            // when its scene loads again, is destroyed.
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
            soundSource.PlayOneShot(clip);
        }

        public void PlayWheelRotateSound()
        {
            PlaySound(m_WheelRotateSound);
        }

        public void StopWheelRotateSound()
        {
            // Stops everything on the shared source, not only the wheel clip, which is why
            // Roulette.Win calls this before starting its win or lose sound.
            if (soundSource.isPlaying)
            {
                soundSource.Stop(); // Stop the currently playing sound
            }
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

    }
}
