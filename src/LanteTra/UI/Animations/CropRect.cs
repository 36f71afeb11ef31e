/*
 * Animates a crop rectangle from start to end and applies it to the target and every descendant,
 * with each descendant clamped inside its parent's crop.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
	public class CropRect : KeyFrame
	{
		StyleRect start;
		StyleRect end;
		public CropRect(StyleRect start, StyleRect end)
		{
			this.start = start;
			this.end = end;
		}
		internal override void Init(Element target)
		{
			base.Init(target);
		}

		public override void Update(float progress)
		{
			StyleRect current = StyleRect.Lerp(start, end, progress);
			Crop(target, current);
		}

		/// <summary>
		/// The target takes the interpolated rect directly. A descendant starts from its parent's
		/// crop, already updated earlier in this recursion, and is narrowed so left and top do not
		/// go below, and right and bottom not beyond, the parent's. Children are visited depth
		/// first through firstChild and nextElement.
		/// </summary>
		void Crop(Element elem, StyleRect parentCrop)
		{
			if(elem != target)
			{
				elem.cropRect = elem.parentNode.cropRect;
				if(elem.cropRect.left < parentCrop.left)
				{
					elem.cropRect.left = parentCrop.left;
				}
				if (elem.cropRect.top < parentCrop.top)
				{
					elem.cropRect.top = parentCrop.top;
				}
				if (elem.cropRect.right > parentCrop.right)
				{
					elem.cropRect.right = parentCrop.right;
				}
				if (elem.cropRect.bottom > parentCrop.bottom)
				{
					elem.cropRect.bottom = parentCrop.bottom;
				}
			}else{
				elem.cropRect = parentCrop;
			}
			elem.Crop(parentCrop);

			Element child = elem.firstChild;
			while (child != null)
			{
				Crop(child, elem.cropRect);
				child = child.nextElement;
			}
		}
	}
}
