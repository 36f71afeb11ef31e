// Part of the stand-in for Unity's engine (headless, no renderer): the data is kept, bounds are computed.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set
			{
				_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		/// <summary>
		/// normals, colors and triangles give out and keep the caller's own array, while Unity
		/// copies on get and set, so editing a returned array here changes this mesh.
		/// </summary>
		public Vector3[] normals { get; set; } = new Vector3[0];
		Vector2[] _uv = new Vector2[0];

		/// <summary>Kept as a copy, as in Unity: Panel fills one shared buffer for every panel.</summary>
		public Vector2[] uv
		{
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }

		public void Clear() { Clear(true); }

		public void Clear(bool keepVertexLayout)
		{
			_vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
			bounds = new Bounds();
		}

		/// <summary>The axis-aligned box around the vertices.</summary>
		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = _vertices[0], max = _vertices[0];
			foreach (Vector3 v in _vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			int[] tris = triangles;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 f = Vector3.Cross(_vertices[tris[i + 1]] - _vertices[tris[i]], _vertices[tris[i + 2]] - _vertices[tris[i]]);
				n[tris[i]] += f;
				n[tris[i + 1]] += f;
				n[tris[i + 2]] += f;
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			normals = n;
		}

		public void MarkDynamic() { }
		/// <summary>
		/// Does nothing: with true, Unity frees the CPU copy so later reads of the arrays fail,
		/// while here they stay readable.
		/// </summary>
		public void UploadMeshData(bool markNoLogerReadable) { }

		internal override Object CloneObject()
		{
			Mesh m = (Mesh)MemberwiseClone();
			m._vertices = (Vector3[])_vertices.Clone();
			m.normals = (Vector3[])normals.Clone();
			m.uv = (Vector2[])uv.Clone();
			m.colors = (Color[])colors.Clone();
			m.triangles = (int[])triangles.Clone();
			return m;
		}
	}
}
