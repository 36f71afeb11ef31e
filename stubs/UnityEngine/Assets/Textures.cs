// Part of the stand-in for Unity's engine (headless, no renderer): textures have a size, no pixels.
namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		Color[] pixels;

		/// <summary>The pixels, row by row from the bottom; clear until set (nothing is drawn into textures).</summary>
		public Color[] GetPixels()
		{
			if (pixels == null || pixels.Length != width * height)
				pixels = new Color[width * height];
			return (Color[])pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != width * height)
				throw new System.ArgumentException("Array size must be at least width*height");
			pixels = (Color[])colors.Clone();
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		/// <summary>
		/// Does nothing: Unity copies pixels from the active render target into this texture, while
		/// here GetPixels keeps its previous contents.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }

		/// <summary>Takes the size from a PNG or JPEG header; false when the data is neither.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h))
				return false;
			width = w;
			height = h;
			return true;
		}

		internal static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null)
				return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return true;
			}
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
				return false;
			for (int i = 2; i + 9 < d.Length;)
			{
				if (d[i] != 0xFF)
					return false;
				int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = d[i + 5] << 8 | d[i + 6];
					w = d[i + 7] << 8 | d[i + 8];
					return true;
				}
				i += 2 + len;
			}
			return false;
		}
	}

	public sealed class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		RenderTexture(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public bool Create() { return true; }
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}
}
