// Part of the stand-in for Unity's engine (headless, no renderer).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Base of engine objects. After Destroy (run at the end of the frame) an object compares
	/// equal to null, like Unity's "fake null".
	/// </summary>
	public class Object
	{
		static readonly List<Object> pending = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> timed = new List<KeyValuePair<Object, float>>();

		internal bool destroyed;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value ?? ""; } }

		public static void Destroy(Object obj)
		{
			if (!IsAlive(obj))
				return;
			if (!pending.Contains(obj))
				pending.Add(obj);
		}

		public static void Destroy(Object obj, float t)
		{
			if (t <= 0f)
				Destroy(obj);
			else if (IsAlive(obj))
				timed.Add(new KeyValuePair<Object, float>(obj, t));
		}

		public static void DestroyObject(Object obj) { Destroy(obj); }

		/// <summary>End of frame: advances timed destroys by dt and runs every pending one.</summary>
		internal static void FlushDestroyed(float dt)
		{
			for (int i = timed.Count - 1; i >= 0; i--)
			{
				float left = timed[i].Value - dt;
				if (left <= 0f)
				{
					Destroy(timed[i].Key);
					timed.RemoveAt(i);
				}
				else
					timed[i] = new KeyValuePair<Object, float>(timed[i].Key, left);
			}
			while (pending.Count > 0)
			{
				Object[] list = pending.ToArray();
				pending.Clear();
				foreach (Object o in list)
					if (!o.destroyed)
						o.OnDestroyObject();
			}
		}

		internal virtual void OnDestroyObject() { destroyed = true; }

		public static Object Instantiate(Object original)
		{
			if (!IsAlive(original))
				throw new System.ArgumentException("The Object you want to instantiate is null.");
			Object copy = original.CloneObject();
			GameObject root = copy as GameObject ?? (copy is Component ? ((Component)copy).gameObject : null);
			if (root != null)
			{
				root.name = root.name + "(Clone)";
				UnityStandIn.Engine.Cloned(root);
			}
			else
				copy.name = original.name + "(Clone)";
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : copy is Component ? ((Component)copy).transform : null;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		/// <summary>A copy of this object; GameObject and Component override it with a deep copy of the tree.</summary>
		internal virtual Object CloneObject() { return (Object)MemberwiseClone(); }

		static bool IsAlive(Object o) { return (object)o != null && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aa = IsAlive(a), ba = IsAlive(b);
			if (!aa || !ba)
				return !aa && !ba;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object exists) { return IsAlive(exists); }

		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && !IsAlive(this); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
	}
}
