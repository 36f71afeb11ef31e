/*
 * Font-wide metrics parsed from a mapping: size, base line and line height.
 */
namespace LanteTra.UI.Font
{
    public struct FontFaceParams
    {
        public float baseSize;
        public float baseLine;
        public float baseLineHeight;
        public static FontFaceParams GetDef()
        {
            return new FontFaceParams { baseLine = 0f };
        }
    }
}
