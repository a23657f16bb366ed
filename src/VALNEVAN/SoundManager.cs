/*
 * Plays looping background music on one AudioSource and one-shot effects on another, from a single
 * instance kept across scenes. Effect clips are set in the inspector. Each named Play method
 * forwards its clip to PlaySound, and Awake binds the public Action fields to those methods so
 * callers can trigger effects through delegates.
 */
using System;
using UnityEngine;

namespace VALNEVAN
{
    public class SoundManager : MonoBehaviour
    {
        public AudioSource musicSource;
        public AudioSource soundSource;

        [Header("Background Music")]
        public AudioClip backgroundMusic;
        [Header("Sound Effects")]
        public AudioClip m_ButtonClickSound;
        public AudioClip m_BetPlaceSound;
        public AudioClip m_CoinSelectSound;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;


        const string MusicPrefKey = "Music";
        const string SoundPrefKey = "Sound";

        public static SoundManager Instance { get; private set; }
        public Action OnWinSound;
        public Action OnLoseSound;
        public Action OnButtonClickSound;
        public Action OnBetPlaceSound;
        public Action OnCoinSelectSound;

        private void Awake()
        {
            // Only the surviving first instance binds the Action fields; duplicates are destroyed
            // before doing so.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                InitSoundActions();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        void Start()
        {

        }

        /// <summary>
        /// Mutes or unmutes both sources together. Each source is null-checked, so a missing one is
        /// skipped.
        /// </summary>
        void ApplySoundState(bool isOn)
        {
            if (soundSource != null)
                soundSource.mute = !isOn;

            if (musicSource != null)
                musicSource.mute = !isOn;
        }

        public void PlayMusic(AudioClip clip)
        {
            // Asking for the clip already assigned returns early, so the music keeps playing
            // instead of restarting from the start.
            if (musicSource.clip == clip) return;
            musicSource.clip = clip;
            musicSource.loop = true; // background should loop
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
        /// Affects only the effects source; music is left as it is.
        /// </summary>
        public void MuteSound(bool mute)
        {
            soundSource.mute = mute;
        }

        // ✅ This one should always use soundSource (non-looping effects)
        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot lets effects overlap and leaves the source's assigned clip unchanged.
            soundSource.PlayOneShot(clip);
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

        /// <summary>
        /// Falls back to 0 when no click clip is assigned, so callers waiting this long do not wait
        /// at all.
        /// </summary>
        public float ButtonClickLength => m_ButtonClickSound != null ? m_ButtonClickSound.length : 0f;

        public void PlayBetPlaceSound()
        {
            PlaySound(m_BetPlaceSound);
        }

        public void PlayCoinSelectSound()
        {
            PlaySound(m_CoinSelectSound);
        }

        /// <summary>
        /// Invoking an Action, e.g. OnWinSound, plays the matching clip through PlaySound. The
        /// fields are public, so other code can reassign them.
        /// </summary>
        private void InitSoundActions()
        {
            OnWinSound = BraleTraSound;
            OnLoseSound = PlayLooseSound;
            OnButtonClickSound = PlayButtonClickSound;
            OnBetPlaceSound = PlayBetPlaceSound;
            OnCoinSelectSound = PlayCoinSelectSound;

        }
    }
}
