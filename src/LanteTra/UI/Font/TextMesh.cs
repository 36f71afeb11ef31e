using System;
using UnityEngine;

namespace LanteTra.UI.Font
{
	/// <summary>
	/// A label's text mesh and the vertex buffers Font fills, sized for charCount glyph quads.
	/// </summary>
	public class TextMesh
	{
		public Mesh mesh;
		public Action<TextEmbed> embedProcess;
		public Vector3[] vert;
		public Vector3[] normal;
		public Vector2[] uv;
		public Color[] cols;
		public int[] tris;
		public int charCount;
	}
}
