/*
 * Builds a nine-slice panel as a 4×4 grid of 16 vertices joined into 9 quads (18 triangles).
 * SetSize places the inner grid lines borderSize in from each edge. SetTexture places the uv grid
 * lines the border width in from the rect corners. The static arrays are scratch space shared by
 * every panel, filled just before they are assigned to a mesh. PrepareMesh assigns the vertex,
 * triangle and uv arrays the first time either method runs.
 */
using System;
using UnityEngine;

namespace LanteTra.UI
{
	public class Panel : MeshRendererElement
	{
		static Vector3[] sVertex;
		static Vector2[] sUV;
		static int[] sTris;

        bool meshInited;

        static Panel()
		{
			sVertex = new Vector3[16];


			sUV = new Vector2[16];

			// Vertex index is row*4 + column. Each pair of triangles covers one cell of the grid,
			// with the middle cell last.
			sTris = new int[]
            {
			4,0,1,    4,1,5,
			5,1,2,    5,2,6,
			6,2,3,    6,3,7,

			8,4,5,     8,5,9,
			10,6, 7,   10, 7, 11,

			12, 8 , 9,    12,   9,  13 ,
			13 ,9 ,10,    13,  10,  14,
			14,10 ,11,    14 , 11,  15,
			9,5, 6,       9,  6, 10
             };


		}
        public Panel(Unit borderSize)
        {
            cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);
            RenderMode_Reset();
            
            this.borderSize = borderSize;
        }

        /// <summary>
        /// Leaves the border invalid, so SetSize throws until SetBordrSize is called.
        /// </summary>
        protected Panel() : this(new Unit(0, SUnit.invalid))
        {

        }

        void PrepareMesh()
        {
            Mesh m = cashedObject.mesh;
            m.vertices = sVertex;
            m.triangles = sTris;
            m.uv = sUV;

            meshInited = true;
        }
		
		Unit borderSize;
        protected Panel SetBordrSize(Unit borderSize)
		{
			this.borderSize = borderSize;
			return this;
		}

		public Panel MakeDynamic()
		{
			cashedObject.mesh.MarkDynamic ();
			return this;
		}

		public Panel SetSprite(AtlasSprite sprite, Unit width)
		{
			SetTexture(sprite.texture, sprite.uv, width);
			return this;
		}
		public Panel SetTexture(Texture pTex, StyleRect rect, Unit width)
		{
			return SetTexture(pTex, new Vector2(rect.left , rect.top), new Vector2(rect.right, rect.bottom), rect.unitType, width);
		}
        public Texture texture;
		public Panel SetTexture(Texture pTex, Vector2 v2P0, Vector2 v2P1, SUnit unit, Unit width)
		{
			if( pTex != null)
			{	
				material.SetTexture ("_MainTex", pTex);
			}
			else
			{
				pTex = material.GetTexture ("_MainTex") as Texture2D;
				if (pTex == null && (unit == SUnit.pixel || width.type == SUnit.pixel))
					return this;
			}
            texture = pTex;

			Vector2 bSize = new Vector2 (width.value, width.value);

			// A pixel border becomes a uv fraction. For example, 16 px on a 256-wide texture gives
			// 0.0625.
			if (width.type == SUnit.pixel) {
				bSize.x /= pTex.width;
				bSize.y /= pTex.height;
			}

			// A pixel rect (top-left origin) is turned into uv, as TexturedRect does.
			if (unit == SUnit.pixel) {
				v2P0 = PixelToUV (v2P0, pTex);
				v2P1 = PixelToUV (v2P1, pTex);
				unit = SUnit.uv;
			}

			// UVs are written for uv and pixel rects; otherwise sUV keeps the values from the last
			// panel that set it.
			switch (unit) {
				case SUnit.uv:
					{
						// Rows run from v2P0.y down to v2P1.y, each border row moving inward by
						// bSize. This matches PixelToUV, which gives the top of a pixel rect the
						// higher v.
						sUV [0] = new Vector2 (v2P0.x, v2P0.y);
						sUV [1] = new Vector2 (v2P0.x + bSize.x, v2P0.y);
						sUV [2] = new Vector2 (v2P1.x - bSize.x, v2P0.y);
						sUV [3] = new Vector2 (v2P1.x, v2P0.y);

						sUV [4] = new Vector2 (v2P0.x, v2P0.y - bSize.y);
						sUV [5] = new Vector2 (v2P0.x + bSize.x, v2P0.y - bSize.y);
						sUV [6] = new Vector2 (v2P1.x - bSize.x, v2P0.y - bSize.y);
						sUV [7] = new Vector2 (v2P1.x, v2P0.y - bSize.y);

						sUV [8] = new Vector2 (v2P0.x, v2P1.y + bSize.y);
						sUV [9] = new Vector2 (v2P0.x + bSize.x, v2P1.y + bSize.y);
						sUV [10] = new Vector2 (v2P1.x - bSize.x, v2P1.y + bSize.y);
						sUV [11] = new Vector2 (v2P1.x, v2P1.y + bSize.y);

						sUV [12] = new Vector2 (v2P0.x, v2P1.y);
						sUV [13] = new Vector2 (v2P0.x + bSize.x, v2P1.y);
						sUV [14] = new Vector2 (v2P1.x - bSize.x, v2P1.y);
						sUV [15] = new Vector2 (v2P1.x, v2P1.y);

                break;
					}
			}
            if(!meshInited)
            {
                PrepareMesh();
            }
			cashedObject.mesh.uv = sUV;
			return this;
		}

		/// <summary>
		/// Returns early when the size is unchanged, so a new border size alone does not rebuild
		/// the vertices.
		/// </summary>
		public override Element SetSize(Vector2 v2NS)
		{
			if (removed)
				return this;
			if (v2NS == v2Size)
				return this;


			base.SetSize (v2NS);


			float bS = borderSize.value;
			if (borderSize.type == SUnit.invalid)
				throw new Exception("Border size not set");
			// For example, a border of 0.01 with a screen height of 1000 gives bS = 10. A 100×40
			// panel then has columns at 0, 10, 90, 100 and rows at 0, 10, 30, 40.
			if (borderSize.type == SUnit.screenHeight)
				bS *= owner.screenHeight;

			sVertex [0] = new Vector3 (0, 0,  0);
			sVertex [1] = new Vector3 (bS , 0,  0);
			sVertex [2] = new Vector3 (v2NS.x - bS, 0,  0);
			sVertex [3] = new Vector3 (v2NS.x, 0,  0);

			sVertex [4] = new Vector3 (0, bS,  0);
			sVertex [5] = new Vector3 (bS, bS,  0);
			sVertex [6] = new Vector3 (v2NS.x - bS, bS,  0);
			sVertex [7] = new Vector3 (v2NS.x, bS,  0);

			sVertex [8] = new Vector3 (0, v2NS.y - bS,  0);
			sVertex [9] = new Vector3 (bS, v2NS.y - bS,  0);
			sVertex [10] = new Vector3 (v2NS.x - bS, v2NS.y - bS,  0);
			sVertex [11] = new Vector3 (v2NS.x, v2NS.y - bS,  0);

			sVertex [12] = new Vector3 (0, v2NS.y,  0);
			sVertex [13] = new Vector3 (bS, v2NS.y,  0);
			sVertex [14] = new Vector3 (v2NS.x - bS, v2NS.y,  0);
			sVertex [15] = new Vector3 (v2NS.x, v2NS.y,  0);

            if (!meshInited)
            {
                PrepareMesh();
            }

            Mesh mesh = cashedObject.mesh;
			mesh.vertices = sVertex;
			mesh.RecalculateBounds ();
			mesh.RecalculateNormals ();

			return this;
		}
	}

}
