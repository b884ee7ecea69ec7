// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (Unity engine): sizes, settings and (for
// Texture2D) pixels kept in memory; nothing is drawn or uploaded.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_width = 4;
		internal int m_height = 4;

		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
		public float mipMapBias { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			m_width = width;
			m_height = height;
			this.format = format;
			m_pixels = new Color[Math.Max(0, width * height)];
		}
		internal Texture2D() : this(4, 4) { }

		internal override Object CloneAsset()
		{
			Texture2D copy = (Texture2D)MemberwiseClone();
			copy.m_pixels = (Color[])m_pixels.Clone();
			return copy;
		}

		public TextureFormat format { get; private set; }

		public Color GetPixel(int x, int y)
		{
			if (m_pixels.Length == 0) return Color.clear;
			// Coordinates are always clamped here, unlike Unity, which clamps or repeats them by
			// the texture's wrap mode.
			x = Mathf.Clamp(x, 0, m_width - 1);
			y = Mathf.Clamp(y, 0, m_height - 1);
			return m_pixels[y * m_width + x];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			m_pixels[y * m_width + x] = color;
		}
		public void Apply() { }
		/// <summary>
		/// Gives an empty array in this stub, unlike Unity, which encodes the pixels as PNG bytes.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public class RenderTexture : Texture
	{
		static RenderTexture s_active;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			m_width = width;
			m_height = height;
			this.depth = depth;
			this.format = format;
		}
		internal RenderTexture() : this(256, 256, 24) { }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool useMipMap { get; set; }
		public bool generateMips { get; set; }
		public static RenderTexture active { get { return s_active; } set { s_active = value; } }

		public void Release() { }
		public void DiscardContents(bool discardColor, bool discardDepth) { }
		public void MarkRestoreExpected() { }
		/// <summary>
		/// This always makes a new texture, unlike Unity, which can reuse a released temporary one.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}
	public enum AnisotropicFiltering { Enable = 1 }
	public enum RenderTextureReadWrite { Default = 0 }
	public enum RenderTextureFormat
	{
		ARGB32 = 0, Default = 7
	}
	public enum TextureFormat
	{
		RGBA32 = 4
	}
}
