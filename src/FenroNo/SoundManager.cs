/*
 * Keeps one sound player that lives on across scene loads and plays each game effect as a one-shot
 * on a single shared AudioSource. Each Play method just passes its assigned clip to PlaySound.
 */
using UnityEngine;

namespace FenroNo
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }

        public AudioSource soundSource;

        [Header("Sound Effects")]
        public AudioClip m_WheelRotateSound;
        public AudioClip m_ButtonClickSound;
        public AudioClip m_NoMoreSound;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;

        /// <summary>
        /// The first instance claims Instance and is kept across scenes. Any later copy, such as
        /// one in a reloaded scene, destroys its whole GameObject.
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
        public void PlaySound(AudioClip clip)
        {
            soundSource.PlayOneShot(clip);
        }
        public void PlayWheelRotateSound()
        {
            PlaySound(m_WheelRotateSound);
        } 
        /// <summary>
        /// This acts on the shared soundSource as a whole, not on the wheel clip alone.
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
    }

}
