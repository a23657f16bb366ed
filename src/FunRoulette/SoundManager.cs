/*
 * Plays audio through two AudioSources: background music looped on musicSource and effects as
 * overlapping one-shots on soundSource. It keeps the first instance alive across scene loads as a
 * static singleton. The named Play methods each pass one assigned clip to PlaySound. PlayTickSound
 * picks its clip from a flag on ApiHandler.Instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FunRoulette
{
    public class SoundManager : MonoBehaviour
    {

        public AudioSource musicSource;
        public AudioSource soundSource;

        [Header("Background Music")]
        public AudioClip backgroundMusic;

        [Header("Sound Effects")]
        public AudioClip m_WheelRotateSound;
        public AudioClip m_WheelStopSound;
        public AudioClip m_ButtonClickSound;
        public AudioClip m_TimerSound;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;
        public AudioClip m_BetSound;
        public AudioClip m_TakeButton;

        public AudioClip m_TakeCollect;
        public AudioClip m_WelcomeSound;
        public AudioClip m_WheelEndSound;

        private const string MusicPrefKey = "Music";
        private const string SoundPrefKey = "Sound";

        public static SoundManager Instance { get; private set; }

        private void Awake()
        {
            // The first instance is kept across scene loads, and any later copy destroys its own
            // GameObject, so Instance always points at the survivor.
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

        // Start is called before the first frame update
        void Start()

        {

        }

        public void PlayMusic(AudioClip clip)
        {
            // If the clip is already assigned, the method returns without restarting, even when
            // the music is paused.
            if (musicSource.clip == clip)
                return;

            musicSource.clip = clip;
            musicSource.loop = true;
            musicSource.Play();
        }

        public void PauseMusic() {  musicSource.Pause(); }
        public void UnPauseMusic() { musicSource.UnPause(); }
        /// <summary>
        /// Only soundSource is muted; musicSource keeps playing.
        /// </summary>
        public void MuteSound(bool mute) {  soundSource.mute = mute; }

        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot layers clips on the same source, so rapid calls overlap instead of
            // cutting each other off.
            soundSource.PlayOneShot(clip);
        }

        public void PlayWheelRotateSound()
        {
            PlaySound(m_WheelRotateSound);
        }

        public void StopWheelRotateSound()
        {
            // Stop halts every one-shot on soundSource, not just the rotate sound.
            if (soundSource.isPlaying)
            {
                soundSource.Stop();
            }
        }

        public void PlayTakeButtonSound()
        {
            PlaySound(m_TakeButton);
        }

        public void PlayWelcomeSound()
        {
            PlaySound(m_WelcomeSound);
        }

        public void BraleTraSound()
        {
            PlaySound(m_WinSound);
        }

        public void PlayWheelEndSound()
        {
            PlaySound(m_WheelEndSound);
        }

        public void PlayLooseSound()
        {
            PlaySound(m_LoseSound);
        }

        public void PlayButtonClickSound()
        {
            PlaySound(m_ButtonClickSound);
        }

        public void PlayWheelStopSound()
        {
            PlaySound(m_WheelStopSound);
        }

        public void PlayTimerSound()
        {
            PlaySound(m_TimerSound);
        }

        public void PlayBetSound ()
        {
            PlaySound(m_BetSound);
        }

        public void PlayTickSound()
        {
            // With isPrinterEnabled set, the tick plays m_TakeCollect; otherwise it reuses the bet
            // clip.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                PlaySound(m_TakeCollect);
            }
            else
            {
                PlaySound(m_BetSound);
            }
        }

    }
}
