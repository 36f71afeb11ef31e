/*
 * Downloads asset bundles through Unity's versioned cache, with at most four downloads at once.
 * Get reuses an in-flight request for the same url, answers at once from the in-memory bundle
 * cache, or creates a new request that starts immediately or waits in requestQueue. RequestManager
 * calls Update each frame. When a download ends, the bundle, or null on failure, goes to every
 * assetLoaded subscriber. Close then frees the slot by starting the next queued request.
 */
using UnityEngine;
using System.Collections;
using System;
using LanteTra.Resource;
using  System.Collections.Generic;
using LanteTra.Develop;

namespace LanteTra.Net.Request
{
	public class Asset:Request
	{
		private const int MAX_PARALLEL_REQUEST = 4;

		private event Action<AssetBundle> assetLoaded;
		private event Action<Asset> statusChange;
		private string fullURL;
		private bool cashing;
		private bool lowPriority;
		private bool emulateProgress = false;
		private AssetLoadingErrorReporting errorReporting;
		
		/// <summary>
		/// In-flight requests by url, so later Get calls for the same url add their callbacks to
		/// the existing request; Close removes the entry.
		/// </summary>
		static Dictionary<string,Asset> activeRequest;
		static Dictionary<string,AssetBundle> cashedAsset;
		/// <summary>
		/// Version numbers per url for Caching; a url with no entry uses version 1.
		/// </summary>
		static Dictionary<string,int> assetVersions;
		
		// очередь ожиданий
		static Queue<Asset> requestQueue; // содержит в котом ожидающие запросы, они не активны
		/// <summary>
		/// Counts occupied download slots; it only drops when a request closes with nothing queued,
		/// since otherwise the slot passes straight to the next request.
		/// </summary>
		static int parallelRequest; // число одновременных запросов
		static System.Object criticalSection; // системный объект для синхронизации
		
		private Asset(string url, bool cashing, AssetLoadingErrorReporting errorReporting = AssetLoadingErrorReporting.everything, bool lowPriority = false)
		{
			this.url = url;
			this.cashing = cashing;
			this.lowPriority = lowPriority;
			this.errorReporting = errorReporting;
			
			lock (criticalSection)
			{
				if(parallelRequest<MAX_PARALLEL_REQUEST)
				{
					parallelRequest++;
					Init();
				}else
				{
					requestQueue.Enqueue(this);
				}
			}
		}
		
		static Asset()
		{
			activeRequest = new Dictionary<string, Asset>(10);
			cashedAsset = new Dictionary<string, AssetBundle>(200);
			assetVersions = new Dictionary <string, int> (1000);
			requestQueue = new Queue<Asset>(10);
			parallelRequest = 0;
			criticalSection = new System.Object();
		}
		
		private void Init()
		{
			var staticServer = RequestManager.GetBestStaticServer();
			fullURL = staticServer+"/"+RequestManager.assetBoundlePrefix+url;
			var version = (assetVersions.ContainsKey(url))? assetVersions[url] : 1 ;
			var lastSlashId = url.LastIndexOf('/');
			var cashedName = lastSlashId == -1 ? url : url.Substring(lastSlashId);
			
			// A version already in the cache has no real download progress, so progress reports a
			// fixed 0.5 until the request closes.
			if(Caching.IsVersionCached(fullURL, version))
			{
				emulateProgress = true;
				if(statusChange!=null)statusChange(this);
			}
			
			
			www = WWW.LoadFromCacheOrDownload(fullURL, version);
			
			if(lowPriority)
			{
				www.threadPriority = ThreadPriority.Low;
			}
		}
		
		public Asset OnStatusChange(Action<Asset> onStatusChange)
		{
			statusChange += onStatusChange;
			return this;
		}
		
		public override void  Update ()
		{
			base.Update();
			
			if(www!=null)   // если запрос еще не был аннулировал
			{
				// statusChange fires on every update, not only on a change, so listeners can poll
				// progress.
				if(statusChange!=null)statusChange(this);
				if(www.isDone)  // если запрос выполнен
				{
					
					bool downloadFail = false;
					
					if(www.error!=null)
					{
						if((errorReporting & AssetLoadingErrorReporting.downloadError) != 0)
							DevTools.Report("AssetBoundle '"+fullURL+"' download fail","Reason "+url+"\n"+www.error,ReportLevel.warning);
						downloadFail = true;
					}
					
					AssetBundle bundle = null;
					try{
						if(!downloadFail)
						{
							bundle = www.assetBundle;
							if(bundle==null && (errorReporting & AssetLoadingErrorReporting.parseError) != 0)
							{
								DevTools.Report("AssetBoundle '"+fullURL+"' decode fail","Received data is clear or substred in unknown format",ReportLevel.warning);
							}
						}
					}catch(Exception e)
					{
						DevTools.Report("AssetBoundle '"+fullURL+"' decode exception","Exception: "+e.Message+"\nstack"+e.StackTrace,ReportLevel.warning);
					}
					// Only bundles that loaded are kept, and only for requests made with caching
					// on.
					if(cashing && bundle != null)cashedAsset[url] = bundle;
					
					// обработка события оповещения
					try{
						// Subscribers receive null when the download or decoding failed, so each
						// callback has to handle that case.
						assetLoaded(bundle);
					}catch(Exception e)
					{
						DevTools.Report("AssetBoundle '"+fullURL+"' processing exception","Exception: "+e.Message+"\nstack"+e.StackTrace,ReportLevel.error);
						Close();
						return;
					}
					Close();
				}
			}
		}
		
		internal override void Close ()
		{
			base.Close ();
			activeRequest.Remove (url);
			// чистим очередь ожидающих запросов
			lock (criticalSection)
			{
				if(requestQueue.Count == 0)
				{
					parallelRequest--;
				}else
				{
					Asset req = requestQueue.Dequeue();
					req.Init();
				}
			}
		}

		/// <summary>
		/// Unload(true) also destroys objects loaded from each bundle, and the if skips bundles
		/// Unity has already destroyed. The version table is cleared too, so later loads use
		/// version 1 until AddAssetInBase is called again.
		/// </summary>
		public static void UnloadAllAssets()
		{
			foreach(var asset in cashedAsset)
			if(asset.Value){
				asset.Value.Unload(true);
			}
			cashedAsset.Clear ();
			assetVersions.Clear ();


		}

		/// <summary>
		/// Returns false when the url already has a version, since Dictionary.Add throws on a
		/// duplicate key; otherwise it returns whether that version is already in Unity's cache,
		/// checked against a server picked by GetBestStaticServer.
		/// </summary>
		public static bool AddAssetInBase(string url, int version)
		{
			try{
			assetVersions.Add(url, version);
			}catch(Exception e){
				Debug.Log("Exception on adding into database "+url+" "+version+"  "+e.Message);
				return false;
			}
			
			var staticServer = RequestManager.GetBestStaticServer();
			var fullURL = staticServer+"/"+RequestManager.assetBoundlePrefix+url;

			return Caching.IsVersionCached(fullURL, version);
		}
		
		
		public static Asset Get(string url, Action<AssetBundle> callback,bool cashing=true, Action<Asset> onStatusChange = null, AssetLoadingErrorReporting errorReporting = AssetLoadingErrorReporting.everything,bool lowPriority=false)
		{
			
			Asset request = null;
			
			if(activeRequest.ContainsKey(url))
			{	// если уже есть такой запрос, то используем его
				request = activeRequest[url];
				request.assetLoaded += callback;
				if(onStatusChange != null)request.statusChange += onStatusChange;
				
				return request;
			}
			
			if(cashing && cashedAsset.ContainsKey(url))
			{
				try{
					callback(cashedAsset[url]);
				}catch(Exception e)
				{
					DevTools.Report("AssetBoundle processing exception: "+e.Message,"Asset "+url+"\n"+e.StackTrace,ReportLevel.warning);
				}
				// In the cached case the callback has already run and null is returned, so callers
				// cannot count on getting a request object.
				return request;
			}
			
			
			request = new Asset(url,cashing,errorReporting,lowPriority);
			
			request.assetLoaded += callback;
			activeRequest.Add(url, request);
			
			if(onStatusChange != null)request.statusChange += onStatusChange;
			return request;
		}
		
		/// <summary>
		/// 0 while queued, the download's own progress while running, 0.5 throughout for a cached
		/// version, and 1 after Close.
		/// </summary>
		public float progress{
			get{
				if(emulateProgress && !closed)return 0.5f;
				return closed?1f:(www==null?0f:www.progress);
			}
		}
	}
}
