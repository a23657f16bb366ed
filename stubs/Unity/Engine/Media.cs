// Stand-in for Unity's textures and audio: Texture2D keeps real pixels (the barcode printers encode
// them to PNG); audio is silent but takes its clip's time.
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14 }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            m_Pixels = new Color32[width * height];
        }

        /// <summary>
        /// Always reads four bytes a pixel in RGBA order, whatever the texture's format, unlike
        /// Unity, which reads the data by that format.
        /// </summary>
        public void LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < m_Pixels.Length && i * 4 + 3 < data.Length; i++)
                m_Pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }
        /// <summary>
        /// Does nothing here, where Unity uploads the pixels to the GPU; EncodeToPNG reads m_Pixels
        /// as they are.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        /// <summary>Unity's rows run bottom-up; the PNG's run top-down.</summary>
        public byte[] EncodeToPNG()
        {
            using (var bmp = new System.Drawing.Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                var data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                var row = new byte[width * 4];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        var c = m_Pixels[(height - 1 - y) * width + x];
                        row[x * 4] = c.b; row[x * 4 + 1] = c.g; row[x * 4 + 2] = c.r; row[x * 4 + 3] = c.a;
                    }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
                bmp.UnlockBits(data);
                using (var ms = new MemoryStream()) { bmp.Save(ms, ImageFormat.Png); return ms.ToArray(); }
            }
        }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here, while Unity gives the clip's real length in seconds.
        /// </summary>
        public float length => 1f;
    }

    /// <summary>Silent, but plays for its clip's length as Unity's does: isPlaying is true while
    /// the clip (or a one-shot) has time left, or for ever while a looping clip plays.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        float m_Until, m_Paused = -1f;
        public float time { get; set; }
        public bool isPlaying => m_Paused < 0 && (Time.time < m_Until);
        float Length(AudioClip c) => c.length;
        public void Play()
        {
            m_Paused = -1f;
            m_Until = clip == null ? 0f : loop ? float.PositiveInfinity : Time.time + Length(clip);
        }
        public void Play(ulong delay) => Play();
        public void PlayOneShot(AudioClip c) { if (c != null) { m_Paused = -1f; m_Until = Math.Max(m_Until, Time.time + Length(c)); } }
        public void PlayOneShot(AudioClip c, float volumeScale) => PlayOneShot(c);
        public void Stop() { m_Until = 0f; m_Paused = -1f; }
        public void Pause() { if (isPlaying) m_Paused = m_Until - Time.time; }
        public void UnPause() { if (m_Paused >= 0) { m_Until = Time.time + m_Paused; m_Paused = -1f; } }
    }
}
