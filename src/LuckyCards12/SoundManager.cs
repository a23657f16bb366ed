/*
 * Plays the wheel, button-click, win and lose clips as one-shots through one shared AudioSource,
 * which callers reach through the static Instance that Awake sets and keeps across scene loads.
 */
using UnityEngine;


namespace LuckyCards12
{
    /// <summary>
    /// Persistent singleton playing one-shot effects.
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
        /// <summary>
        /// The first copy to wake claims Instance; any later copy, such as one in a reloaded scene,
        /// destroys its whole GameObject, so Instance keeps pointing at the first.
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
        /// The isPlaying check and Stop act on the whole shared soundSource, not on the wheel clip
        /// alone.
        /// </summary>
        public void StopWheelRotateSound()
        {
            if (soundSource.isPlaying)
                soundSource.Stop();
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
