/*
 * Builds a three-slice vertical mesh: fixed-height caps at both ends and a middle that stretches
 * with the element's height. SetSize writes eight vertices, four rows of left-right pairs, into
 * static buffers shared by every instance, and SetTexture writes the matching UVs. Whichever of
 * them runs first also sets triangles through PrepareMesh. The cap height is a Unit, resolved
 * against screen height for geometry and texture height for UVs.
 */
using UnityEngine;

namespace LanteTra.UI
{
    public class StretchVertical : MeshRendererElement
    {
        private static Vector3[] sVertex;
        private static Vector2[] sUV;
        private static int[] sTris;

        private bool meshInited;
        public Texture texture;
        private Unit capSize;

        static StretchVertical()
        {
            sVertex = new Vector3[8];
            sUV = new Vector2[8];
            // Only 18 of the 36 indices are set: first cap over vertices 0-3, middle over 2-5,
            // last cap over 4-7; the rest stay 0.
            sTris = new int[36];
            sTris[00] = 2; sTris[01] = 0; sTris[02] = 1;
            sTris[03] = 2; sTris[04] = 1; sTris[05] = 3;
            sTris[06] = 4; sTris[07] = 2; sTris[08] = 3;
            sTris[09] = 4; sTris[10] = 3; sTris[11] = 5;
            sTris[12] = 6; sTris[13] = 4; sTris[14] = 5;
            sTris[15] = 6; sTris[16] = 5; sTris[17] = 7;
        }

        public StretchVertical(Unit capSize)
        {
            cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);
            RenderMode_Reset();
            this.capSize = capSize;
        }

        private void PrepareMesh()
        {
            var mesh = cashedObject.mesh;
            mesh.vertices = sVertex;
            mesh.triangles = sTris;
            mesh.uv = sUV;
            meshInited = true;
        }

        public StretchVertical MakeDynamic()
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

            // Rows sit at 0, cap, height - cap and height: a 0.05 screen-height cap on a 1080
            // screen with height 400 gives 0, 54, 346, 400.
            float capSizeV = capSize.value;

            if (capSize.type == SUnit.screenHeight)
                capSizeV *= owner.screenHeight;

            sVertex[0] = new Vector3(0, 0);
            sVertex[1] = new Vector3(v2NS.x, 0);
            sVertex[2] = new Vector3(0, capSizeV);
            sVertex[3] = new Vector3(v2NS.x, capSizeV);
            sVertex[4] = new Vector3(0, v2NS.y - capSizeV);
            sVertex[5] = new Vector3(v2NS.x, v2NS.y - capSizeV);
            sVertex[6] = new Vector3(0, v2NS.y);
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

        public StretchVertical SetSprite(AtlasSprite sprite, Unit cap)
        {
            // Width comes from the sprite; height stays free, stretching the middle.
            width = sprite.width;
            SetTexture(sprite.texture, sprite.uv, cap);
            return this;
        }

        public StretchVertical SetTexture(Texture pTex, StyleRect rect, Unit cap)
        {
            return SetTexture(pTex, new Vector2(rect.left, rect.top), new Vector2(rect.right, rect.bottom),
                rect.unitType, cap);
        }

        public StretchVertical SetTexture(Texture pTex, Vector2 v2P0, Vector2 v2P1, SUnit unit, Unit cap)
        {
            if (pTex != null)
                material.SetTexture("_MainTex", pTex);
            else
            {
                // Falls back to the material's texture, returning only when pixel units need a
                // size it cannot supply.
                pTex = material.GetTexture("_MainTex") as Texture2D;
                if (pTex == null && (unit == SUnit.pixel || cap.type == SUnit.pixel))
                    return this;
            }
            texture = pTex;

            // Pixel caps become a V extent: 32 pixels on a 512-high texture give 0.0625.
            var capSize = cap.value;
            if (cap.type == SUnit.pixel)
                capSize /= pTex.height;

            // A pixel rect (top-left origin) is turned into uv, as TexturedRect does.
            if (unit == SUnit.pixel)
            {
                v2P0 = PixelToUV(v2P0, pTex);
                v2P1 = PixelToUV(v2P1, pTex);
                unit = SUnit.uv;
            }

            // UVs are written for uv and pixel rects; other units reuse whatever the shared buffer
            // last held.
            if (unit == SUnit.uv)
            {
                sUV[0] = new Vector2(v2P0.x, v2P0.y);
                sUV[1] = new Vector2(v2P1.x, v2P0.y);

                // The cap is taken from v2P0.y and added to v2P1.y, so inner rows fall between the
                // ends when v2P0.y is larger: 1 and 0.5 with cap 0.0625 give rows 1, 0.9375,
                // 0.5625, 0.5.
                sUV[2] = new Vector2(v2P0.x, v2P0.y - capSize);
                sUV[3] = new Vector2(v2P1.x, v2P0.y - capSize);

                sUV[4] = new Vector2(v2P0.x, v2P1.y + capSize);
                sUV[5] = new Vector2(v2P1.x, v2P1.y + capSize);

                sUV[6] = new Vector2(v2P0.x, v2P1.y);
                sUV[7] = new Vector2(v2P1.x, v2P1.y);
            }

            if (!meshInited)
                PrepareMesh();
            else
                cashedObject.mesh.uv = sUV;
            return this;
        }
    }
}
