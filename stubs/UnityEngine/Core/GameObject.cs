// Part of the stand-in for Unity's engine (headless, no renderer).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		Transform _transform;
		bool _activeSelf = true;

		public GameObject(string name)
		{
			this.name = name;
			AddComponentInternal(new Transform());
		}

		GameObject(bool bare) { }

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentInternal)
					if (!t.gameObject._activeSelf)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			if (was != activeInHierarchy)
				UnityStandIn.Engine.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
				return transform;
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AddComponentInternal(c);
			UnityStandIn.Engine.Added(c);
			return c;
		}

		void AddComponentInternal(Component c)
		{
			if (_transform == null)
				_transform = (Transform)c;
			c.go = this;
			c.name = name;
			components.Add(c);
		}

		/// <summary>Calls the method on each MonoBehaviour of this object that has one of that name, with the value when it takes one.</summary>
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MethodInfo m = c is MonoBehaviour && !c.destroyed ? c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
				if (m == null)
					continue;
				received = true;
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(this, typeof(T), list, false);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, typeof(T), list, includeInactive);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, Type type, List<T> list, bool includeInactive)
		{
			if (includeInactive || go.activeInHierarchy)
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c))
						list.Add((T)(object)c);
			foreach (Transform t in go.transform.children)
				Collect(t.gameObject, type, list, includeInactive);
		}

		public override string name
		{
			get { return base.name; }
			set
			{
				base.name = value;
				foreach (Component c in components)
					c.name = base.name;
			}
		}

		internal override void OnDestroyObject()
		{
			Transform t = transform;
			destroyed = true;
			foreach (Transform child in t.children.ToArray())
				child.gameObject.OnDestroyObject();
			foreach (Component c in components.ToArray())
				if (!c.destroyed)
					c.DestroyComponent();
			t.parentInternal?.children.Remove(t);
		}

		internal override Object CloneObject() { return CloneTree(this, null); }

		static GameObject CloneTree(GameObject src, Transform parent)
		{
			GameObject go = new GameObject(true);
			go.name = src.name;
			go._activeSelf = src._activeSelf;
			foreach (Component c in src.components)
				if (!c.destroyed)
				{
					// Every field is copied as it stands, private and unserialized ones too, and a
					// field pointing into the source tree still points there afterwards; Unity's
					// Instantiate copies only serialized fields and points such references at the
					// matching copies.
					Component cc = c.CloneComponent();
					cc.go = go;
					go.components.Add(cc);
					if (go._transform == null)
						go._transform = (Transform)cc;
				}
			Transform t = go.transform;
			t.children = new List<Transform>();
			t.parentInternal = parent;
			if (parent != null)
				parent.children.Add(t);
			foreach (Transform child in src.transform.children)
				CloneTree(child.gameObject, t);
			return go;
		}
	}
}
