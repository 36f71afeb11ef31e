/*
 * Draws a horizontal slider as one mesh: an eight-vertex strip whose two end caps keep a fixed
 * width while the middle stretches, plus one quad per inner tick, with a child TexturedRect as the
 * runner. The constructor sizes the vertex, UV and triangle buffers from the variant count.
 * SetSize reads the cap, padding and tick settings that SetStretch and SetTics store, so those
 * must be called before the first resize. The first resize builds triangles and UVs through
 * PrepareMesh, and later resizes only upload new vertex positions. A finger drag maps x onto a
 * variant index, and the value setter moves the runner through ValueChanged.
 */
using System;
using UnityEngine;

namespace LanteTra.UI.Advanced
{
	/*
		IntSlider - Element stretch mesh
		sprite
			[0] - left ends of Ticks
			[1] - base Ticks
			[2] - right ends of Ticks
			config stretch X axis (need set texture without stretch)
			[0] - left cap
			[1] - middle
			[2] - right cap
		for runner draw TexturedRect over IntSlider element
	 */
	public class IntSlider : MeshRendererElement
	{
		/// <summary>
		/// Set by PrepareMesh; until then SetSize must also upload triangles and UVs, not only
		/// vertices.
		/// </summary>
		bool meshInited;
		public Texture texture;

		Vector3[] sVertex;
		Vector2[] sUV;
		int[] sTris;
		int variantCount;
		int ticsCount;

		public IntSlider(int variantsCount)
		{
			cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);
			RenderMode_Reset();
			//	Prepare draw buffer
			variantCount = variantsCount;
			// The first and last variants sit at the bar's ends, so only the inner ones get a tick
			// quad: 5 variants give 3 ticks, and 0 or 1 variants clamp to 0.
			ticsCount = variantsCount - 2;
			if (ticsCount < 0) { ticsCount = 0; }
			//	vertex
			//	8 for stretch + 4 vertex for each tic
			int vertexCount = 8 + ticsCount * 4 + 4;
			//	6 triangles stretch + 6 triangles for each Ticks
			int trisCount = 18 + ticsCount * 6 + 6;
			//	allocate
			sVertex = new Vector3[vertexCount];
			sUV = new Vector2[vertexCount];
			sTris = new int[trisCount];
			//	Bar runner
			runner = new TexturedRect()
					.Style("z-index:5;")
					.SetOuter()
					.IgnoreEvents()
					.AppendTo(this) as TexturedRect;
			//	events
			OnFingerDown(OnFingerDown);
		}

		bool fingerBuisy;
		/// <summary>
		/// Only one finger drives the slider at a time; fingerBuisy is cleared only by that
		/// finger's onEnded.
		/// </summary>
		void OnFingerDown(Element sender, Event evnt)
		{
			if (fingerBuisy) { return; }
			fingerBuisy = true;
			FingerTouchState fingerState = evnt.touchState;
			fingerState.onUpdate += (FingerTouchState f) => {
				// Finger x relative to the element's left edge, as a fraction of the full width,
				// clamped to 0..1.
				float mapSize = (f.position.x - v2Position.x) / v2Size.x;
				if (mapSize < 0.0f) { mapSize = 0f; }
				if (mapSize > 1.0f) { mapSize = 1f; }
				// Rounds to the nearest variant, e.g. 5 variants with the finger at 0.6 of the
				// width gives (4 * 0.6 + 0.5) = 2.9, truncated to 2.
				int variant = (int)((variantCount - 1) * mapSize + 0.5f);
				// The setter runs only on a change, so ValueChanged fires once per step and not on
				// every finger move.
				if (variant != _value)
				{
					value = variant;
				}
			};
			fingerState.onEnded += (FingerTouchState f) => {
				fingerBuisy = false;
			};
		}

		Unit stretchCapSize;
		Unit stretchCapPadding;
		Unit spriteCapSize;
		AtlasSprite stretchSprite;
		AtlasSprite ticksSprite;
		Unit ticsOffset;
		
		/// <summary>
		/// capSize is each end cap's on-screen width, capOffset is the padding from the bar edge to
		/// the first and last variant positions, and spriteCapSize is the cap width inside the
		/// texture. Also sets the element height to the sprite height and binds the texture to the
		/// material.
		/// </summary>
		protected void SetStretch(Unit capSize, Unit capOffset, AtlasSprite stretchSprite, Unit spriteCapSize)
		{
			this.texture = stretchSprite.texture;
			this.stretchCapSize = capSize;
			this.stretchCapPadding = capOffset;
			this.spriteCapSize = spriteCapSize;
			this.stretchSprite = stretchSprite;
			height = stretchSprite.height;
			material.SetTexture("_MainTex", texture);
		}

		/// <summary>
		/// The whole mesh uses one material, so the tick sprite must share the texture that
		/// SetStretch stored; otherwise this throws. Call SetStretch first.
		/// </summary>
		protected void SetTics(Unit ticsOffset, AtlasSprite ticsSprite)
		{
			this.ticksSprite = ticsSprite;
			this.ticsOffset = ticsOffset;
			if (ticsSprite.texture != texture)
			{
				throw new Exception("Tics texture must be equal stretch texture");
			}
		}

		protected TexturedRect runner;
		AtlasSprite runnerSprite;
		/// <summary>
		/// Only the sprite is kept; ValueChanged reads its width to centre the runner.
		/// </summary>
		protected void SetRunner(Unit runnerOffset, AtlasSprite runenrSprite)
		{
			runner.SetSprite(runenrSprite);
			runnerSprite = runenrSprite;
		}
		int _value;
		public int value{
			get{
				return _value;
			}
			// No clamping here: any int is stored and passed on to ValueChanged.
			set{
				_value = value;
				ValueChanged();
			}
		}

		/// <summary>
		/// Places the runner so its centre sits on the position for _value, using the same padding
		/// and spacing as the ticks in SetSize. Example: width 300, padding 20, runner 16 wide, 5
		/// variants (3 ticks): ticSize = 260 / 4 = 65, ticStart = 12, value 2 gives left 142, which
		/// centres the runner at 150.
		/// </summary>
		public virtual void ValueChanged()
		{
			Debug.Log("Value " + _value);
			// Units of type screenHeight are scaled by the owner's screen height into pixels.
			float padding = stretchCapPadding.value;
			if(stretchCapPadding.type == SUnit.screenHeight)
			{
				padding *= owner.screenHeight;
			}

			float spriteSize = runnerSprite.width.value;
			if (runnerSprite.width.type == SUnit.screenHeight)
			{
				spriteSize *= owner.screenHeight;
			}
			float ticStart = padding - spriteSize * 0.5f;

			float ticSize = (v2Size.x - padding * 2.0f)/ (ticsCount + 1);
			runner.left = new Unit(ticStart + ticSize * _value);

		}

		/// <summary>
		/// Stretch vertices 0-3 are the bottom row and 4-7 the top row, forming three quads (left
		/// cap, middle, right cap) of two triangles each. Tick quads start at vertex 8 with four
		/// vertices each, and their triangles start at index 18.
		/// </summary>
		void PrepareMesh()
		{
			//	prepare stretch
			// 0 tris
			sTris[0] = 4;
			sTris[1] = 0;
			sTris[2] = 1;

			sTris[3] = 4;
			sTris[4] = 1;
			sTris[5] = 5;

			sTris[6] = 5;
			sTris[7] = 1;
			sTris[8] = 2;

			sTris[9] = 5;
			sTris[10] = 2;
			sTris[11] = 6;

			sTris[12] = 6;
			sTris[13] = 2;
			sTris[14] = 3;

			sTris[15] = 6;
			sTris[16] = 3;
			sTris[17] = 7;
			//	tics
			int offsetA = 8;
			int offsetT = 18;
			for (int i = 0; i < ticsCount; i++)
			{
				int offset = offsetA + i * 4;
				int offsetTris = offsetT + i * 6;
				sTris[offsetTris + 0] = offset + 2;
				sTris[offsetTris + 1] = offset + 0;
				sTris[offsetTris + 2] = offset + 1;

				sTris[offsetTris + 3] = offset + 2;
				sTris[offsetTris + 4] = offset + 1;
				sTris[offsetTris + 5] = offset + 3;
			}

			

			//	prepare uv
			float realCap = spriteCapSize.value;
			// An nSpace cap size is divided by the texture width to become a UV width.
			if (spriteCapSize.type == SUnit.nSpace)
			{
				realCap /= texture.width;
			}
			Vector2 stretchUVmin = new Vector2(stretchSprite.uv.left, stretchSprite.uv.top);
			Vector2 stretchUVmax = new Vector2(stretchSprite.uv.right, stretchSprite.uv.bottom);
			//	stretch
			// first
			sUV[0] = new Vector2(stretchUVmin.x, stretchUVmin.y);
			// Vertices 1/5 and 2/6 are inset by realCap from the sprite's edges, so the cap texels
			// map to the fixed-width caps and only the middle stretches.
			sUV[1] = new Vector2(stretchUVmin.x + realCap, stretchUVmin.y);
			sUV[2] = new Vector2(stretchUVmax.x - realCap, stretchUVmin.y);
			sUV[3] = new Vector2(stretchUVmax.x, stretchUVmin.y);
			
			sUV[4] = new Vector2(stretchUVmin.x, stretchUVmax.y);
			sUV[5] = new Vector2(stretchUVmin.x + realCap, stretchUVmax.y);
			sUV[6] = new Vector2(stretchUVmax.x - realCap, stretchUVmax.y);
			sUV[7] = new Vector2(stretchUVmax.x, stretchUVmax.y);

			// tics
			int offsetU = 8;
			for (int i = 0; i < ticsCount; i++)
			{
				int uvOffset = offsetU + i * 4;
				// Every tick quad gets the full tick sprite rectangle.
				Vector2 ticsUVMin = new Vector2(ticksSprite.uv.left, ticksSprite.uv.top);
				Vector2 ticsUVMax = new Vector2(ticksSprite.uv.right, ticksSprite.uv.bottom);
				sUV[uvOffset + 0] = new Vector2(ticsUVMin.x, ticsUVMin.y);
				sUV[uvOffset + 1] = new Vector2(ticsUVMax.x, ticsUVMin.y);
				sUV[uvOffset + 2] = new Vector2(ticsUVMin.x, ticsUVMax.y);
				sUV[uvOffset + 3] = new Vector2(ticsUVMax.x, ticsUVMax.y);
			}

			// Runs once; later SetSize calls upload only vertices, so sprite or cap settings
			// changed after this point do not reach the UVs or triangles.
			Mesh mesh = cashedObject.mesh;
			// Vertices go in before triangles because Unity checks triangle indices against the
			// current vertex count.
			mesh.vertices = sVertex;
			mesh.triangles = sTris;
			mesh.uv = sUV;
			meshInited = true;
		}

		/// <summary>
		/// Does nothing once the element is removed or when the size is unchanged.
		/// </summary>
		public override Element SetSize(Vector2 v2NS)
		{
			if(removed) { return this; }
			if(v2NS == v2Size) { return this; }
			base.SetSize(v2NS);
			{
				//	stetching part
				//	calculate vertexes
				float capSizeDest = stretchCapSize.value;
				if(stretchCapSize.type == SUnit.screenHeight)
				{
					capSizeDest *= owner.screenHeight;
				}
				//	left bottom
				sVertex[0] = new Vector3(0.0f, 0.0f);
				// The cap width becomes a pixel width; the bottom row is at y = 0 and the top row
				// is at the new height.
				sVertex[1] = new Vector3(capSizeDest, 0.0f);
				sVertex[2] = new Vector3(v2NS.x - capSizeDest, 0.0f);
				sVertex[3] = new Vector3(v2NS.x, 0.0f);
				//	left top
				sVertex[4] = new Vector3(0.0f, v2NS.y);
				sVertex[5] = new Vector3(capSizeDest, v2NS.y);
				sVertex[6] = new Vector3(v2NS.x - capSizeDest, v2NS.y);
				sVertex[7] = new Vector3(v2NS.x, v2NS.y);
				//	vertex part
				int offsetV = 8;
				//	Convert pixels to meters
				float ticCaps = stretchCapPadding.value;
				if (stretchCapPadding.type == SUnit.screenHeight)
				{
					ticCaps *= owner.screenHeight;
				}

				//	calculate Bar
				float ticsWidthPx = ticksSprite.width.value;
				if (ticksSprite.width.type == SUnit.screenHeight)
				{
					ticsWidthPx *= owner.screenHeight;
				}

				float ticsHeightPx = ticksSprite.height.value;
				if (ticksSprite.height.type == SUnit.screenHeight)
				{
					ticsHeightPx *= owner.screenHeight;
				}
				
				// Tick positions are rounded to whole pixels. Example: width 300, padding 20, tick
				// 6 wide, 3 ticks gives ticStart = 17 and ticSize = 65. The ticks land at x = 82,
				// 147 and 212, centred at 85, 150 and 215, which are the runner positions of
				// variants 1 to 3.
				float ticStart = Mathf.Round(ticCaps - ticsWidthPx * 0.5f);

				float ticSize = (v2NS.x - ticCaps * 2.0f) / (ticsCount+1);
				float ticsYOffset = ticsOffset.value;
				if (ticsOffset.type == SUnit.screenHeight)
				{
					ticsYOffset *= owner.screenHeight;
				}
				ticsWidthPx = Mathf.Round(ticsWidthPx);
				ticsYOffset = Mathf.Round(ticsYOffset);
				float ticsYMax = Mathf.Round(ticsHeightPx) + ticsYOffset;
				Debug.Log("Left Step " + ticSize);
				for(int i = 0; i < ticsCount; ++i)
				{
					int offset = offsetV + i * 4;

					// Tick i is variant i + 1; variants 0 and last sit at the padding edges with
					// no quad.
					float xOffset = Mathf.Round(ticStart + ticSize * (i + 1));
					Debug.Log("Offset" + xOffset);
					sVertex[offset] = new Vector3(xOffset, ticsYOffset);
					sVertex[offset + 1] = new Vector3(xOffset + ticsWidthPx, ticsYOffset);
					sVertex[offset + 2] = new Vector3(xOffset, ticsYMax);
					sVertex[offset + 3] = new Vector3(xOffset + ticsWidthPx, ticsYMax);
				}

				Mesh mesh = cashedObject.mesh;
				// The first pass builds the whole mesh; later passes only move vertices.
				if (!meshInited){ PrepareMesh(); }
				else{ mesh.vertices = sVertex; }
				// Bounds must follow the moved vertices.
				mesh.RecalculateBounds();
				mesh.RecalculateNormals();
				// The runner's place depends on the width, so it moves with it.
				if (runnerSprite != null) { ValueChanged(); }
			}
			return this;
		}
	}
}
