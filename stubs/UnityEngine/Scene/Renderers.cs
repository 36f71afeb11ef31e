// Part of the stand-in for Unity's engine (headless, no renderer).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material _material;
		bool ownMaterial;

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

		public Material sharedMaterial
		{
			get { return _material; }
			set { _material = value; ownMaterial = false; }
		}

		/// <summary>Like Unity, the first read makes this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (!ownMaterial && _material != null)
				{
					_material = Object.Instantiate(_material);
					ownMaterial = true;
				}
				return _material;
			}
			set { _material = value; ownMaterial = true; }
		}

		internal override Component CloneComponent()
		{
			Renderer r = (Renderer)base.CloneComponent();
			r.ownMaterial = false;
			return r;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		Mesh _mesh;
		bool ownMesh;

		public Mesh sharedMesh
		{
			get { return _mesh; }
			set { _mesh = value; ownMesh = false; }
		}

		public Mesh mesh
		{
			get
			{
				if (_mesh == null)
					_mesh = new Mesh();
				else if (!ownMesh)
					_mesh = Object.Instantiate(_mesh);
				ownMesh = true;
				return _mesh;
			}
			set { _mesh = value; ownMesh = true; }
		}

		internal override Component CloneComponent()
		{
			MeshFilter f = (MeshFilter)base.CloneComponent();
			f.ownMesh = false;
			return f;
		}
	}
}
