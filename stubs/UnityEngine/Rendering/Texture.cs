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
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
		public Vector2 texelSize { get { return new Vector2(1f / width, 1f / height); } }
		public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
		public static int masterTextureLimit { get; set; }
		public static AnisotropicFiltering anisotropicFiltering { get; set; }
		public static void SetGlobalAnisotropicFilteringLimits(int forcedMin, int globalMax) { }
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
		public int mipmapCount { get { return 1; } }

		public Color GetPixel(int x, int y)
		{
			if (m_pixels.Length == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, m_width - 1);
			y = Mathf.Clamp(y, 0, m_height - 1);
			return m_pixels[y * m_width + x];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			m_pixels[y * m_width + x] = color;
		}
		public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * m_width), (int)(v * m_height)); }
		public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
		public Color[] GetPixels(int miplevel) { return GetPixels(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					result[j * blockWidth + i] = GetPixel(x + i, y + j);
			return result;
		}
		public void SetPixels(Color[] colors) { SetPixels(0, 0, m_width, m_height, colors); }
		public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					if (j * blockWidth + i < colors.Length) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}
		public Color32[] GetPixels32()
		{
			Color32[] result = new Color32[m_pixels.Length];
			for (int i = 0; i < m_pixels.Length; i++) result[i] = m_pixels[i];
			return result;
		}
		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < colors.Length && i < m_pixels.Length; i++) m_pixels[i] = colors[i];
		}
		/// <summary>Reads pixels from the active render texture: nothing is rendered, so they are clear.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, Color.clear);
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = new Color[width * height];
			return true;
		}
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return Resize(width, height);
		}
		public void Compress(bool highQuality) { }
		/// <summary>Image data is not decoded: returns false and keeps the texture as it is.</summary>
		public bool LoadImage(byte[] data) { return false; }
		public byte[] EncodeToPNG() { return new byte[0]; }
		public byte[] EncodeToJPG() { return new byte[0]; }
		public static Texture2D whiteTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Fill(16, Color.white)); return t; } }
		public static Texture2D blackTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Fill(16, Color.black)); return t; } }
		static Color[] Fill(int n, Color c) { Color[] a = new Color[n]; for (int i = 0; i < n; i++) a[i] = c; return a; }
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
		public bool isPowerOfTwo { get; set; }
		public bool isCubemap { get; set; }
		public bool enableRandomWrite { get; set; }
		public int antiAliasing { get; set; } = 1;
		public int volumeDepth { get; set; }
		public static RenderTexture active { get { return s_active; } set { s_active = value; } }

		bool m_created;
		public bool Create() { m_created = true; return true; }
		public void Release() { m_created = false; }
		public bool IsCreated() { return m_created; }
		public void DiscardContents() { }
		public void DiscardContents(bool discardColor, bool discardDepth) { }
		public void MarkRestoreExpected() { }
		public void SetGlobalShaderProperty(string propertyName) { }
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) { return new RenderTexture(width, height, depthBuffer, format, readWrite); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing) { return new RenderTexture(width, height, depthBuffer, format, readWrite); }
		public static void ReleaseTemporary(RenderTexture temp) { }
		public static bool SupportsStencil(RenderTexture rt) { return true; }
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
	public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
	public enum RenderTextureFormat
	{
		ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7,
		ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16,
		ARGBInt = 17, RGInt = 18, RInt = 19, BGRA32 = 20
	}
	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12,
		RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20,
		PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36,
		ETC2_RGB = 45, ETC2_RGBA8 = 47
	}
}
