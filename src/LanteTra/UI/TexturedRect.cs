using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// A quad of the element's size drawn with the normal shader: a texture region when one is
	/// set, otherwise the element colour as a solid fill.
	/// </summary>
	public class TexturedRect : MeshRendererElement
	{
		static readonly int[] sTris = { 2, 0, 1, 2, 1, 3 };

		Texture texture;
		bool meshInited;
		StyleRect uv = new StyleRect(0, 1, 1, 0, SUnit.uv);
		Vector4 _textureOffsetScale = new Vector4(0, 0, 1, 1);
		SpriteAnimator animator;

		public TexturedRect()
		{
			cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);
			RenderMode_Reset();
		}

		/// <summary>
		/// The root of the GUI this rect belongs to.
		/// </summary>
		public Element root
		{
			get { return owner.rootNode; }
		}

		public Vector4 textureOffsetScale
		{
			get { return _textureOffsetScale; }
			set
			{
				_textureOffsetScale = value;
				material.SetTextureOffset("_MainTex", new Vector2(value.x, value.y));
				material.SetTextureScale("_MainTex", new Vector2(value.z, value.w));
			}
		}

		/// <summary>
		/// Texture region and size of the sprite: callers style sprite rects without a size.
		/// </summary>
		public TexturedRect SetSprite(AtlasSprite sprite)
		{
			return SetSprite(sprite, SpriteSetMode.textureAndSize);
		}

		public TexturedRect SetSprite(AtlasSprite sprite, SpriteSetMode mode)
		{
			if (mode == SpriteSetMode.textureAndSize)
			{
				width = sprite.width;
				height = sprite.height;
			}
			return SetTexture(sprite.texture, sprite.uv);
		}

		/// <summary>
		/// The two trailing numbers are 0 at every call site and change nothing.
		/// </summary>
		public TexturedRect SetSprite(AtlasSprite sprite, SpriteSetMode mode, int ignoredA, int ignoredB)
		{
			return SetSprite(sprite, mode);
		}

		/// <summary>
		/// Shows the whole texture; null leaves the solid colour fill.
		/// </summary>
		public TexturedRect SetTexture(Texture t)
		{
			texture = t;
			material.SetTexture("_MainTex", t);
			uv = new StyleRect(0, 1, 1, 0, SUnit.uv);
			UpdateUV();
			return this;
		}

		/// <summary>
		/// Pixel corners with a top-left origin; a null texture keeps the current one.
		/// </summary>
		public TexturedRect SetTexture(Texture t, Vector2 p0, Vector2 p1)
		{
			return SetTexture(t, new StyleRect(p0.x, p0.y, p1.x, p1.y, SUnit.pixel));
		}

		/// <summary>
		/// A region in uv units (top is the upper v) or in pixels with a top-left origin. A null
		/// texture keeps the current one; pixels need a texture to be converted.
		/// </summary>
		public TexturedRect SetTexture(Texture t, StyleRect r)
		{
			if (t == null)
				t = texture;
			if (r.unitType == SUnit.pixel)
			{
				if (t == null)
					return this;
				r = new StyleRect(r.left / t.width, 1f - r.top / t.height, r.right / t.width, 1f - r.bottom / t.height, SUnit.uv);
			}
			texture = t;
			material.SetTexture("_MainTex", t);
			uv = r;
			UpdateUV();
			return this;
		}

		/// <summary>
		/// Creates the sprite animator that this rect's Update drives every frame.
		/// </summary>
		public TexturedRect PrepareAnimator(out SpriteAnimator a)
		{
			a = animator = new SpriteAnimator(this);
			return this;
		}

		public override Element SetSize(Vector2 v2NS)
		{
			if (removed || v2NS == v2Size)
				return this;
			base.SetSize(v2NS);
			Mesh mesh = cashedObject.mesh;
			mesh.vertices = new[] { Vector3.zero, new Vector3(v2NS.x, 0), new Vector3(0, v2NS.y), new Vector3(v2NS.x, v2NS.y) };
			if (!meshInited)
			{
				meshInited = true;
				mesh.triangles = sTris;
				UpdateUV();
			}
			mesh.RecalculateBounds();
			return this;
		}

		void UpdateUV()
		{
			if (meshInited)
				cashedObject.mesh.uv = new[] { new Vector2(uv.left, uv.top), new Vector2(uv.right, uv.top), new Vector2(uv.left, uv.bottom), new Vector2(uv.right, uv.bottom) };
		}

		public override void Update()
		{
			base.Update();
			if (animator != null && !removed)
				animator.Update();
		}
	}
}
