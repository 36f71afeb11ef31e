using UnityEngine;

namespace LanteTra.Images.Filter
{
	/// <summary>
	/// Blurs on the CPU: reads source's pixels, runs iterations of a three-tap box filter, first
	/// along x then along y, and writes the result to dest. Pass i samples at ±spreadX*i and
	/// ±spreadY*i texels (linearly interpolated, clamped at the edges), so each pass widens the blur.
	/// </summary>
	public static class FastBlur
	{
		public static void Applay(RenderTexture source, RenderTexture dest, float spreadX, float spreadY, int iterations)
		{
			int w = source.width, h = source.height;
			RenderTexture active = RenderTexture.active;
			RenderTexture.active = source;
			Texture2D tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
			tex.ReadPixels(new UnityEngine.Rect(0, 0, w, h), 0, 0);
			RenderTexture.active = active;
			Color[] pixels = tex.GetPixels();
			// A uniform image is its own blur, so the work is skipped.
			if (!System.Array.TrueForAll(pixels, p => p == pixels[0]))
				Blur(tex, pixels, w, h, spreadX, spreadY, iterations);
			Graphics.Blit(tex, dest);
			Object.Destroy(tex);
		}

		static void Blur(Texture2D tex, Color[] pixels, int w, int h, float spreadX, float spreadY, int iterations)
		{
			float[] a = new float[pixels.Length * 4], b = new float[a.Length];
			for (int i = 0; i < pixels.Length; i++)
			{
				a[i * 4] = pixels[i].r;
				a[i * 4 + 1] = pixels[i].g;
				a[i * 4 + 2] = pixels[i].b;
				a[i * 4 + 3] = pixels[i].a;
			}
			for (int i = 1; i <= iterations; i++)
			{
				Pass(a, b, w, h, spreadX * i, true);
				Pass(b, a, w, h, spreadY * i, false);
			}
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = new Color(a[i * 4], a[i * 4 + 1], a[i * 4 + 2], a[i * 4 + 3]);
			tex.SetPixels(pixels);
			tex.Apply(false, false);
		}

		/// <summary>
		/// Each pixel becomes the mean of itself and the two points offset texels away along one
		/// axis; a point between texels k and k+1 away mixes them by the fraction.
		/// </summary>
		static void Pass(float[] src, float[] dst, int w, int h, float offset, bool alongX)
		{
			int len = alongX ? w : h, lines = alongX ? h : w, step = alongX ? 1 : w, lineStep = alongX ? w : 1;
			int k = Mathf.FloorToInt(offset);
			float f = offset - k, g = 1f - f;
			for (int line = 0; line < lines; line++)
			{
				int start = line * lineStep;
				for (int i = 0; i < len; i++)
				{
					int p = (start + i * step) * 4;
					int near0 = (start + Mathf.Clamp(i - k, 0, len - 1) * step) * 4, far0 = (start + Mathf.Clamp(i - k - 1, 0, len - 1) * step) * 4;
					int near1 = (start + Mathf.Clamp(i + k, 0, len - 1) * step) * 4, far1 = (start + Mathf.Clamp(i + k + 1, 0, len - 1) * step) * 4;
					for (int c = 0; c < 4; c++)
						dst[p + c] = (src[p + c] + g * (src[near0 + c] + src[near1 + c]) + f * (src[far0 + c] + src[far1 + c])) / 3f;
				}
			}
		}
	}
}
