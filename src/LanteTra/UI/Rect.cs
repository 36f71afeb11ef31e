/*
 * Rect hides a mesh-rendered element whose client rect falls entirely outside the crop rectangle.
 * Otherwise it shows the element and writes the crop, with left and top negated, into its own
 * material's _Crop. MeshRendererElement supplies a mesh object and pixel-to-uv conversion.
 */
using UnityEngine;

namespace LanteTra.UI
{
	public class Rect : Element
	{
		public Rect(GUI owner)
			: base(owner)
		{
		}

		public Rect()
		{
		}

		public override void Crop(StyleRect crop)
		{
			base.Crop(crop);
			if (desableCroping)
				return;
			if((cashedObject.mask & CashedObjectContent.meshRenderer) != 0)
			{
				if(	clientRect.right < crop.left || 
					clientRect.left > crop.right || 
					clientRect.bottom < crop.top || 
					clientRect.top > crop.bottom)
				{
					gameObject.SetActive(false);
					return;
				}
					
					

				gameObject.SetActive (true);
                // Shared materials are skipped, since one _Crop value would apply to every element
                // using them.
                if (material != null && !materialIsShared)
                {
                    material.SetVector("_Crop", new Vector4(-crop.left,
                            -crop.top,
                            crop.right,
                            crop.bottom));
                }
			}
		}
	}

	public class MeshRendererElement : Rect
	{
		public MeshRendererElement(GUI owner)
			: base(owner)
		{
		}

		public MeshRendererElement()
		{
		}

		protected override CashedObject InitGO()
		{
			return GetObject (CashedObjectContent.MeshObject);
		}

		/// <summary>A point of a pixel rect (top-left origin) in the texture's uv units.</summary>
		protected static Vector2 PixelToUV(Vector2 p, Texture t)
		{
			// The y axis is flipped. For example, (64, 32) on a 256×128 texture gives (0.25,
			// 0.75).
			return new Vector2(p.x / t.width, 1f - p.y / t.height);
		}
	}

}
