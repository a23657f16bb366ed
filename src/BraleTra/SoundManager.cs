/*
 * Plays looping background music and one-shot effects through two AudioSources, using a single
 * instance that survives scene loads. Each named helper plays one fixed clip on the effects
 * source.
 */
using UnityEngine;

namespace BraleTra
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
        void Awake()
        {
            // The first instance is kept across scene changes. Any later copy, such as one in a
            // reloaded scene, destroys its own GameObject.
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
            // Passing the clip that is already assigned does nothing, so a track that is playing
            // isn't restarted from the beginning.
            if (musicSource.clip != clip)
            {
                musicSource.clip = clip;
                musicSource.loop = true;
                musicSource.Play();

            }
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
            // Only the effects source is muted; music is left unchanged.
            soundSource.mute = mute;
        }

        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot lets several effects overlap on the same source.
            soundSource.PlayOneShot(clip);
        }

        public void PlayWheelRotateSound()
        {
            PlaySound(m_WheelRotateSound);
        }

        public void StopWheelRotateSound()
        {
            if (soundSource.isPlaying)
            {
                // Stop halts everything on the effects source, including one-shot clips other than
                // the wheel sound.
                soundSource.Stop();
            }
        }

        public void PlayNoMoreSound()
        {
            PlaySound(m_NoMoreSound);
        }

        public void BraleTraSound()
        {
            // Plays the win clip.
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
