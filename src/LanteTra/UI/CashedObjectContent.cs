using System;

namespace LanteTra.UI
{
	/// <summary>
	/// What a CashedObject holds; mesh needs meshFilter.
	/// </summary>
	[Flags]
	public enum CashedObjectContent
	{
		none = 0,
		meshFilter = 1,
		meshRenderer = 2,
		mesh = 4,
		prefab = 8,
		MeshObject = meshFilter | meshRenderer | mesh
	}
}
