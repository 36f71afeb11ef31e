/*
 * Holds one glyph's texture rectangle in UV units and its quad size, offset and advance in
 * base-line units. GetReference copies the layout metrics under the same code, leaving the UV
 * rectangle zero and placedOnTexture false.
 */
namespace LanteTra.UI.Font
{
    using UnityEngine;

    public class FontGlyph
    {
        public Vector2 planeSize;
        public float addX;
        public Vector2 planeOffset;
        public Vector2 uvSize;
        public Vector2 uvPosition;
        private int unicode;
        public bool placedOnTexture;
        public bool borderApplay;

        public FontGlyph(int unic)
        {
            this.unicode = unic;
        }

        private FontGlyph(int unic, FontGlyph src)
        {
            this.planeSize = src.planeSize;
            this.addX = src.addX;
            this.planeOffset = src.planeOffset;
            this.placedOnTexture = false;
            this.unicode = unic;
        }

        public FontGlyph GetReference()
        {
            return new FontGlyph(this.unicode, this);
        }
    }
}
