// Part of the stand-in for Unity's engine (headless, no renderer): a named set of assets (no bundle file format).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public Object mainAsset { get; internal set; }

		public bool Contains(string name) { return assets.ContainsKey(name.ToLowerInvariant()); }
		public string[] GetAllAssetNames() { return assets.Keys.ToArray(); }
		public Object[] LoadAllAssets() { return assets.Values.ToArray(); }
		public T[] LoadAllAssets<T>() where T : Object { return assets.Values.OfType<T>().ToArray(); }

		public T LoadAsset<T>(string name) where T : Object
		{
			Object o;
			return assets.TryGetValue(name.ToLowerInvariant(), out o) ? o as T : null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in assets.Values)
					Destroy(o);
			assets.Clear();
			Destroy(this);
		}
	}
}
