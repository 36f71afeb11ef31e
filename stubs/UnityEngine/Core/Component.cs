// Part of the stand-in for Unity's engine (headless, no renderer).
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.transform; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }

		internal override void OnDestroyObject()
		{
			if (this is Transform)
				go.OnDestroyObject();
			else
				DestroyComponent();
		}

		internal void DestroyComponent()
		{
			UnityStandIn.Engine.Destroying(this);
			go.components.Remove(this);
			destroyed = true;
		}

		/// <summary>Shallow copy of the fields, used when a GameObject tree is instantiated.</summary>
		internal virtual Component CloneComponent() { return (Component)MemberwiseClone(); }

		internal override Object CloneObject() { return ((GameObject)go.CloneObject()).GetComponent(GetType()); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				UnityStandIn.Engine.EnabledChanged(this, value);
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && go != null && go.activeInHierarchy; } }
	}

	/// <summary>Its Awake, OnEnable, Start, Update, LateUpdate, OnDisable and OnDestroy are called by the player loop (UnityStandIn.Engine).</summary>
	public class MonoBehaviour : Behaviour
	{
	}
}
