/*
 * Provides a singleton that persists across scenes and plays each game effect as a one-shot
 * through one shared AudioSource. Each Play method passes its assigned clip to PlaySound.
 */
using UnityEngine;

namespace FunTripleChance
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }
        [Header("Sound Effects")]
        public AudioClip m_WheelRotateSound;
        public AudioClip m_ButtonClickSound;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;
        public AudioClip m_BetSound;


        public AudioSource soundSource;

        /// <summary>
        /// Only the first instance is kept and carried across scene loads. A later one destroys its
        /// own GameObject.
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

        public void PlayBetSound()
        {
            PlaySound(m_BetSound);
        }

        /// <summary>
        /// This plays m_BetSound, the same clip PlayBetSound plays, so the two calls cannot be told
        /// apart by ear.
        /// </summary>
        public void PlayTickSound()
        {
            PlaySound(m_BetSound);
        }

    }
}
