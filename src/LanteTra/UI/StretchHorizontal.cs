/*
 * Builds a three-slice horizontal mesh: fixed-width caps at both ends and a middle that stretches
 * with the element's width. SetSize writes eight vertices in two rows into static buffers shared
 * by every instance, and SetTexture writes the matching UVs. Each then assigns the buffer it
 * filled to its own mesh, and whichever runs first also sets triangles and the other buffer
 * through PrepareMesh. The cap width is a Unit, resolved against screen height for geometry and
 * texture width for UVs.
 */
using UnityEngine;

namespace LanteTra.UI
{
    public class StretchHorizontal : MeshRendererElement
    {
        private static Vector3[] sVertex;
        private static Vector2[] sUV;
        private static int[] sTris;

        private bool meshInited;
        public Texture texture;
        private Unit capSize;

        static StretchHorizontal()
        {
            sVertex = new Vector3[8];
            sUV = new Vector2[8];
            // Only the first 18 indices are set: three quads of two triangles, left cap over
            // vertices 0,1,4,5, middle over 1,2,5,6, right cap over 2,3,6,7; the rest stay 0.
            sTris = new int[36];
            sTris[00] = 4; sTris[01] = 0; sTris[02] = 1;
            sTris[03] = 4; sTris[04] = 1; sTris[05] = 5;
            sTris[06] = 5; sTris[07] = 1; sTris[08] = 2;
            sTris[09] = 5; sTris[10] = 2; sTris[11] = 6;
            sTris[12] = 6; sTris[13] = 2; sTris[14] = 3;
            sTris[15] = 6; sTris[16] = 3; sTris[17] = 7;
        }

        public StretchHorizontal(Unit capSize)
        {
            cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);
            RenderMode_Reset();
            this.capSize = capSize;
        }

        /// <summary>
        /// Leaves the cap unit invalid, to be set later through SetCapSize.
        /// </summary>
        protected StretchHorizontal()
            : this(new Unit(0, SUnit.invalid))
        {
        }

        protected StretchHorizontal SetCapSize(Unit capSize)
        {
            this.capSize = capSize;
            return this;
        }

        private void PrepareMesh()
        {
            var mesh = cashedObject.mesh;
            mesh.vertices = sVertex;
            mesh.triangles = sTris;
            mesh.uv = sUV;
            meshInited = true;
        }

        public StretchHorizontal MakeDynamic()
        {
            cashedObject.mesh.MarkDynamic();
            return this;
        }

        public override Element SetSize(Vector2 v2NS)
        {
            if (removed)
                return this;

            // An unchanged size skips the rebuild.
            if (v2NS == v2Size)
                return this;

            base.SetSize(v2NS);

            // Screen-height caps scale by the owner's screen height, other units are used as raw
            // values: 0.05 on a 1080 screen gives 54, so width 300 puts columns at 0, 54, 246,
            // 300.
            float capSizeV = capSize.value;

            if (capSize.type == SUnit.screenHeight)
                capSizeV *= owner.screenHeight;

            sVertex[0] = new Vector3(0, 0);
            sVertex[1] = new Vector3(capSizeV, 0);
            sVertex[2] = new Vector3(v2NS.x - capSizeV, 0);
            sVertex[3] = new Vector3(v2NS.x, 0);
            sVertex[4] = new Vector3(0, v2NS.y);
            sVertex[5] = new Vector3(capSizeV, v2NS.y);
            sVertex[6] = new Vector3(v2NS.x - capSizeV, v2NS.y);
            sVertex[7] = new Vector3(v2NS.x, v2NS.y);

            var mesh = cashedObject.mesh;

            // The first build also assigns triangles and UVs; later builds only replace positions.
            if (!meshInited)
                PrepareMesh();
            else
                mesh.vertices = sVertex;

            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
            return this;
        }

        public StretchHorizontal SetSprite(AtlasSprite sprite, Unit cap)
        {
            // Height comes from the sprite; width stays free, stretching the middle.
            height = sprite.height;
            SetTexture(sprite.texture, sprite.uv, cap);
            return this;
        }

        public StretchHorizontal SetTexture(Texture pTex, StyleRect rect, Unit cap)
        {
            return SetTexture(pTex, new Vector2(rect.left, rect.top), new Vector2(rect.right, rect.bottom),
                rect.unitType, cap);
        }

        public StretchHorizontal SetTexture(Texture pTex, Vector2 v2P0, Vector2 v2P1, SUnit unit, Unit cap)
        {
            if (pTex != null)
                material.SetTexture("_MainTex", pTex);
            else
            {
                // With no texture given, the material's current one is reused; the early return
                // covers only cases that need its pixel size.
                pTex = material.GetTexture("_MainTex") as Texture2D;
                if (pTex == null && (unit == SUnit.pixel || cap.type == SUnit.pixel))
                    return this;
            }
            texture = pTex;

            // Pixel caps become a UV width: 16 pixels on a 256-wide texture give 0.0625, added to
            // v2P0.x and taken from v2P1.x.
            var capSize = cap.value;
            if (cap.type == SUnit.pixel)
                capSize /= pTex.width;

            // A pixel rect (top-left origin) is turned into uv, as TexturedRect does.
            if (unit == SUnit.pixel)
            {
                v2P0 = PixelToUV(v2P0, pTex);
                v2P1 = PixelToUV(v2P1, pTex);
                unit = SUnit.uv;
            }

            // UVs are written for uv and pixel rects; other units reuse the shared buffer as it stands.
            if (unit == SUnit.uv)
            {
                sUV[0] = new Vector2(v2P0.x, v2P0.y);
                sUV[1] = new Vector2(v2P0.x + capSize, v2P0.y);
                sUV[2] = new Vector2(v2P1.x - capSize, v2P0.y);
                sUV[3] = new Vector2(v2P1.x, v2P0.y);

                sUV[4] = new Vector2(v2P0.x, v2P1.y);
                sUV[5] = new Vector2(v2P0.x + capSize, v2P1.y);
                sUV[6] = new Vector2(v2P1.x - capSize, v2P1.y);
                sUV[7] = new Vector2(v2P1.x, v2P1.y);
            }

            var mesh = cashedObject.mesh;

            if (!meshInited)
                PrepareMesh();
            else
                mesh.uv = sUV;
            return this;
        }
    }
}
