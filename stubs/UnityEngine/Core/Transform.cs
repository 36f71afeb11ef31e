// Part of the stand-in for Unity's engine (headless, no renderer).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Local pose relative to the parent; world values go through the parent chain.</summary>
	public class Transform : Component
	{
		internal Transform parentInternal;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentInternal != null)
					t = t.parentInternal;
				return t;
			}
		}

		public Vector3 position
		{
			get { return parentInternal == null ? localPosition : parentInternal.TransformPoint(localPosition); }
			set { localPosition = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentInternal == null ? localRotation : parentInternal.rotation * localRotation; }
			set { localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
		}

		/// <summary>
		/// A per-axis product of the local scales that ignores rotation; Unity derives lossyScale
		/// from the world matrix, so under rotated, unevenly scaled parents the two differ.
		/// </summary>
		public Vector3 lossyScale { get { return parentInternal == null ? localScale : Vector3.Scale(parentInternal.lossyScale, localScale); } }

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Transform parent
		{
			get { return parentInternal; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentInternal)
				return;
			for (Transform t = p; t != null; t = t.parentInternal)
				if (t == this)
					return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parentInternal != null)
				parentInternal.children.Remove(this);
			parentInternal = p;
			if (p != null)
				p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = p == null ? scale : Divide(scale, p.lossyScale);
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentInternal == null ? v : parentInternal.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentInternal != null)
				p = parentInternal.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}

		/// <summary>A direct child by name, or a path "a/b" of children; inactive ones included.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part)
					{
						next = c;
						break;
					}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		static Vector3 Divide(Vector3 a, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : a.x / s.x, s.y == 0f ? 0f : a.y / s.y, s.z == 0f ? 0f : a.z / s.z);
		}

		internal override Component CloneComponent()
		{
			Transform t = (Transform)MemberwiseClone();
			t.children = new List<Transform>();
			t.parentInternal = null;
			return t;
		}
	}
}
