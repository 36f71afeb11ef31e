using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// One named region of an atlas texture. uv is in texture coordinates with top above bottom
	/// (Unity's bottom-left origin); width and height are in screen heights against a 1334 px
	/// reference. The atlas hands out the same object on every lookup.
	/// </summary>
	public class AtlasSprite
	{
		public const float referenceHeight = 1334f;

		public readonly string name;
		public Texture texture;
		public StyleRect uv;
		public Unit width;
		public Unit height;

		/// <summary>
		/// A blank sprite: no texture, the whole uv range, no size.
		/// </summary>
		public AtlasSprite()
		{
			uv = new StyleRect(0, 1, 1, 0, SUnit.uv);
			width = height = new Unit(0, SUnit.screenHeight);
		}

		/// <summary>
		/// Takes a pixel rect with a top-left origin on a texture of texW x texH pixels.
		/// </summary>
		public AtlasSprite(string name, Texture texture, float x, float y, float w, float h, float texW, float texH)
		{
			this.name = name;
			this.texture = texture;
			uv = new StyleRect(x / texW, 1f - y / texH, (x + w) / texW, 1f - (y + h) / texH, SUnit.uv);
			width = new Unit(w / referenceHeight, SUnit.screenHeight);
			height = new Unit(h / referenceHeight, SUnit.screenHeight);
		}

		/// <summary>
		/// Mirrors the sprite horizontally, in place.
		/// </summary>
		public void FlopU()
		{
			float l = uv.left;
			uv.left = uv.right;
			uv.right = l;
		}

		/// <summary>
		/// Mirrors the sprite vertically, in place.
		/// </summary>
		public void FlopV()
		{
			float t = uv.top;
			uv.top = uv.bottom;
			uv.bottom = t;
		}
	}
}
