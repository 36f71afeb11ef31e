/*
 * Keeps a registry of named content bundles, each loaded either from Unity's Resources folder or
 * as an AssetBundle fetched by URL, and counts repeat loads of the same name. LoadBundle picks the
 * loader from the URL prefix and queues callbacks until the descriptor calls Loaded, and GetBundle
 * hands out loaded descriptors. UnloadBundle only really unloads when the count is back at zero,
 * and it raises the shared unloadAllow flag around the descriptor's Unload, which throws at any
 * other time. Init must run before any other call, since it creates the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using LanteTra.Net.Request;
using LanteTra.Develop;

namespace LanteTra
{
    public static class BundleManager
    {
        /// <summary>
        /// Keyed by bundle name, not URL: a second LoadBundle with the same name but a different
        /// URL reuses the existing bundle.
        /// </summary>
        static Dictionary<string, BundleDescriptor> bundles;
        static bool _removeAllow;

        public static void Init()
        {
            if (bundles != null)
                return;
            bundles = new Dictionary<string, BundleDescriptor>(50);
        }

        public static void LoadBundle(string url, string name, Action<BundleDescriptor> onComplite = null, bool lowPriority = false)
        {
            if (bundles.ContainsKey(name))
            {
                var bundle = bundles[name];
                // The first load leaves lockCount at 0 and each repeat load adds one; UnloadBundle
                // mirrors this, so a bundle loaded twice needs two UnloadBundle calls.
                bundle.lockCount++;
                if (!bundle.loaded)
                    bundle.onComplited += onComplite;
                else if (onComplite != null)
                    onComplite(bundle);

                return;
            }

            BundleDescriptor newBundle = null;
            // "res:" selects Resources loading and "ab:" an AssetBundle download, with the prefix
            // stripped; a URL with neither prefix is used as a Resources path as it stands.
            if (url.StartsWith("res:"))
            {
                newBundle = new ResourseBundle(url.Substring(4), name, lowPriority);
            }else if(url.StartsWith("ab:"))
            {
                newBundle = new AssetBundleLoader(url.Substring(3), name, lowPriority);
            }else{
                newBundle = new ResourseBundle(url, name, lowPriority);
            }
            if (onComplite != null)
                newBundle.onComplited += onComplite;
            bundles.Add(name, newBundle);
        }

        public static bool BundleExists( string name)
        {
            return bundles.ContainsKey(name);
        }
        /// <summary>
        /// Throws both for an unknown name and for a bundle still loading, so callers that may run
        /// before the load ends should use the callback overload.
        /// </summary>
        public static BundleDescriptor GetBundle(string name)
        {
            if (bundles.ContainsKey(name))
            {
                var bundle = bundles[name];
                if (!bundle.loaded)
                    throw new Exception("Asset bundle " + name + " try using until loading complited");
                return bundle;
            }else
                throw new Exception("Asset bundle " + name + " not loaded");
        }

		/// <summary>
		/// While the bundle is still loading, the callback is attached to onComplited and runs
		/// later outside this try block, so its exceptions are not reported here.
		/// </summary>
		public static void GetBundle(string name, Action<BundleDescriptor> loaded)
		{
			if (bundles.ContainsKey(name))
			{
				var bundle = bundles[name];
				if (!bundle.loaded)
					bundle.onComplited += loaded;
				else
					try{
				        loaded (bundle);
				    } catch (Exception exp) {
					    // An exception from an immediate callback is reported and logged instead
					    // of reaching the caller.
					    DevTools.Report ("Bundle process exception. name " + name + " " + exp.Message, "Stack:" + exp.StackTrace, ReportLevel.error);
					    Metrics.LogError ("Bundle process exception. name: " + name + " msg:" + exp.Message, exp.StackTrace);
				}
			}else
				throw new Exception("Asset bundle " + name + " not loaded");
		}

        public static bool unloadAllow { get { return _removeAllow; } }

        public static void UnloadBundle(BundleDescriptor bundle)
        {
            UnloadBundle(bundle.name);
        }

        public static void UnloadBundle( string name)
        {
            if (bundles.ContainsKey(name))
            {
                var desc = bundles[name];
                // Example: a bundle loaded twice has lockCount 1; the first call drops it to 0,
                // and the second unloads it and removes the entry.
                if (desc.lockCount == 0)
                {
                    // Raising the flag only around this call lets descriptors reject Unload calls
                    // that do not come through the manager.
                    _removeAllow = true;
                    desc.Unload();
                    _removeAllow = false;
                    bundles.Remove(name);
                }
                else
                {
                    desc.lockCount--;
                }
            }else
            {
				// Unloading an unknown name is not an error; it is only logged as a metric event.
				Metrics.LogEvent("issue", new MetricEventParam("bundles", new MetricEventParam("async unload", name)));
            }
        }

        /// <summary>
        /// Ignores lock counts and unloads every registered bundle.
        /// </summary>
        public static void UnloadAllAssets()
        {
            _removeAllow = true;
            foreach (var pair in bundles)
            {
                pair.Value.Unload();
            }
            bundles.Clear();
            _removeAllow = false;
        }
    }

    public class ResourseBundle : BundleDescriptor
    {
        Dictionary<string, UnityEngine.Object> assetsList;
        Dictionary<Type, object> listByType;
        public ResourseBundle(string url, string name, bool lowPriority ): base(url, name, lowPriority)
        {
            assetsList = new Dictionary<string, UnityEngine.Object>(30);
            // Resources need no download, but Loaded is deferred to the next pre-update step, so
            // the onComplited handler LoadBundle attaches right after construction still runs.
            Environment.ExecuteBeforeUpdate(() => {
                Loaded();
            }, "Resourse Bundle Loaded " + url);
        }

        UnityEngine.Object _mainAsset;

        /// <summary>
        /// Caches by asset name, including a null result for a missing asset, so later lookups of
        /// that name skip Resources.Load.
        /// </summary>
        UnityEngine.Object LoadFromResourse(string assetName)
        {
            if (assetsList.ContainsKey(assetName))
                return assetsList[assetName];
            var res = Resources.Load("bundles/" + path + "/" + assetName);
            assetsList.Add(assetName, res);
            return res;
        }

        T LoadFromResourse<T>(string assetName) where T : UnityEngine.Object
        {
            if (assetsList.ContainsKey(assetName))
                return assetsList[assetName] as T;
            var res = Resources.Load<T>("bundles/" + path + "/" + assetName);
            assetsList.Add(assetName, res);
            return res;
        }

        public override string[] GetAssetsNames()
        {
            throw new Exception("Not Implemented");
        }


        public override bool Contains(string name)
        {
            if (!loaded)
                throw new Exception("Try Contains '" + path + "' until loading complite");
            return LoadFromResourse(name) != null;
        }
        
        /// <summary>
        /// Loads every asset in the folder at once and caches each under its object name,
        /// overwriting earlier entries with the same name.
        /// </summary>
        public override void PrewarmLoad()
        {
            if (!loaded)
                throw new Exception("Try prewarm '" + path + "' until loading complite");
            var list = Resources.LoadAll("bundles/" + path + "/");
            foreach(var obj in list)
            {
                assetsList[obj.name] = obj;
            }
        }

        public override T GetObject<T>(string name)
        {
            if (!loaded)
                throw new Exception("Try load object from bundle '" + path + "'->" + name + " until loading complite");
            // A cached entry of another type fails the cast and throws instead of being reloaded
            // as T.
            if (assetsList.ContainsKey(name))
            {
                var obj = assetsList[name] as T;
                if (obj == null)
                    throw new Exception("Object " + name + " type misstake " + path);
                return obj;
            }
            var loadedObj = LoadFromResourse<T>(name);
            if(loadedObj == null)
                throw new Exception("Object " + name + " not exists in bundle " + path);
            return loadedObj;
        }
        public override T[] GetAllObjects<T>()
        {
            if (!loaded)
                throw new Exception("Try load object from bundle '" + path + "'->" + name + " until loading complite");
            // Arrays are cached per requested type, so a second call for the same T returns the
            // stored array.
            if (listByType == null)
                listByType = new Dictionary<Type, object>(20);
            else if (listByType.ContainsKey(typeof(T)))
                return listByType[typeof(T)] as T[];

            var arr = Resources.LoadAll<T>("bundles/" + path + "/");
            listByType[typeof(T)] = arr;
            foreach (var asset in arr)
            {
                assetsList[asset.name] = asset;
            }
            return arr;
        }

        public override UnityEngine.Object mainAsset { get {
                if (!loaded)
                    throw new Exception("Try get main asset '" + path + "' until loading complite");
                if (_mainAsset != null)
                    return _mainAsset;
                // The main asset is the one named "_main" in the bundle folder.
                _mainAsset = LoadFromResourse("_main");
                return _mainAsset;
            } }

        /// <summary>
        /// With DisableFullUnload the assets taken stay loaded; otherwise they are released, but
        /// GameObjects are skipped because Resources.UnloadAsset cannot unload them.
        /// </summary>
        public override void Unload()
        {
            if (!BundleManager.unloadAllow)
                throw new Exception("Cant't remove used asset bundle");
            if (!unloadDisabled)
            {
                foreach(var pair in assetsList)
                {
                    var g = pair.Value as UnityEngine.GameObject;
                    if(g != null)
                    {
                    }else
                    Resources.UnloadAsset(pair.Value);
                }
                assetsList.Clear();
            }
        }
    }

    /// <summary>
    /// Downloads through Asset.Get; loaded is set only when a non-null AssetBundle arrives, so
    /// after a null result the descriptor stays unloaded and queued onComplited handlers are not
    /// called.
    /// </summary>
    public class AssetBundleLoader : BundleDescriptor
    {
        AssetBundle bundle;
        public AssetBundleLoader(string url, string name, bool lowPriority) : base(url,name, lowPriority)
        {
            Action<AssetBundle> cb = (asset)=>{
                if (asset == null)
                {
                    DevTools.Report("Asset bundle is null " , "URL: " + path, ReportLevel.warning);
                    return;
                }
                bundle = asset;
                Loaded();
            };
            Asset.Get(url, cb, false, null, AssetLoadingErrorReporting.everything, lowPriority);
        }

        public override string[] GetAssetsNames()
        {
            if (!loaded)
                throw new Exception("Try get names from bundle '" + path + " until loading complite");
            return bundle.GetAllAssetNames();    
        }


        public override bool Contains(string name)
        {
            if (!loaded)
                throw new Exception("Try Contains '" + path + "' until loading complite");
            return bundle.Contains(name);
        }


        public override void PrewarmLoad()
        {
            if (!loaded)
                throw new Exception("Try prewarm '" + path + "' until loading complite");
            // Loads every asset into memory; the returned array is discarded.
            bundle.LoadAllAssets();
        }

        public override T GetObject<T>(string name)
        {
            if (!loaded)
                throw new Exception("Try load object from bundle '" + path + "'->" + name + " until loading complite");
            // No local cache here; each call goes to AssetBundle.LoadAsset.
            var obj = bundle.LoadAsset<T>(name);
            if (obj == null)
                throw new Exception("Object " + name + " not exists in bundle " + path);
            return obj;
        }
        public override T[] GetAllObjects<T>()
        {
            if (!loaded)
                throw new Exception("Try load object from bundle '" + path + "'->" + name + " until loading complite");
            return bundle.LoadAllAssets<T>();
        }

        UnityEngine.Object _mainAsset;
        public override UnityEngine.Object mainAsset
        {
            get
            {
                if (!loaded)
                    throw new Exception("Try get main asset '" + path + "' until loading complite");
                if (bundle == null)
                    throw new Exception("Try get main asset '" + path + "' with no bundle");
                if (_mainAsset != null)
                    return _mainAsset;
                _mainAsset = bundle.mainAsset;
                return _mainAsset;
            }
        }

        public override void Unload()
        {
            if (!BundleManager.unloadAllow)
                throw new Exception("Cant't remove used asset bundle");
            if (bundle != null)
            {
                // Passing true to AssetBundle.Unload also unloads objects already taken from the
                // bundle; after DisableFullUnload false is passed, so those objects stay.
                bundle.Unload(!unloadDisabled);
                GameObject.Destroy(bundle);
            }
        }
    }


    /// <summary>
    /// Base for bundle loaders: a subclass calls Loaded once its content is usable, and the lookup
    /// methods of both loaders throw until then.
    /// </summary>
    public abstract class BundleDescriptor
    {
        public readonly string path;
        public readonly string name;
        public readonly bool lowPriority;
        public bool loaded;
        /// <summary>
        /// Counts holders beyond the first; kept by BundleManager.
        /// </summary>
        public int lockCount;
        public abstract bool Contains(string name);
        public abstract T GetObject<T>(string name) where T : UnityEngine.Object;
        public abstract T[] GetAllObjects<T>() where T : UnityEngine.Object;
        public abstract void PrewarmLoad();
        public abstract string[] GetAssetsNames();
        public abstract void Unload();

        protected BundleDescriptor(string path, string name, bool lowPriority)
        {
            this.path = path;
            this.name = name;
            this.lowPriority = lowPriority;
        }
        protected bool unloadDisabled;

        public event Action<BundleDescriptor> onComplited;
        /// <summary>
        /// Sets loaded before raising the event, so handlers can already use the lookup methods;
        /// handlers stay subscribed afterwards.
        /// </summary>
        protected void Loaded()
        {
            loaded = true;
            if (onComplited != null)
                onComplited(this);
        }

        /// <summary>
        /// For ResourseBundle, Contains already loads and caches the asset untyped, so GetObject
        /// then takes its cached-entry path and throws if the asset is not a T.
        /// </summary>
        public T GetObjectOrNull<T>(string name) where T : UnityEngine.Object
        {
            if (Contains(name))
                return GetObject<T>(name);
            return null;
        }
        public abstract UnityEngine.Object mainAsset { get; }

        public void DisableFullUnload()
        {
            unloadDisabled = true;
        }
    }
}
