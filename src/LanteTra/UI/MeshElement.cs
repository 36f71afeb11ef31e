/*
 * Shows a given mesh, or the element's own mesh, with a material from shaderNormal. meshShared is
 * passed through to ChangeMesh.
 */
using UnityEngine;

namespace LanteTra.UI
{
	public class MeshElement : MeshRendererElement 
	{
		public MeshElement(Mesh mesh, bool meshShared = false)
		{
			cashedObject.ChangeMesh(mesh, meshShared);
			cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);
            RenderMode_Reset();
		}
		public MeshElement()
		{
			cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);
			RenderMode_Reset();
		}
		public Material GetCurrentMaterial()
		{ return material; }

		protected override CashedObject InitGO()
		{
			return GetObject(CashedObjectContent.MeshObject);
		}
	}

}
