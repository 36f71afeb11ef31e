/*
 * Keeps process-wide caches of textures, sound clips and sound bundles in static dictionaries
 * keyed by string. Sound bundles come through BundleManager. LoadSoundAsset marks a name as
 * started, and when the bundle arrives it stores every AudioClip under "name.clipName" and keeps
 * the bundle under its path. UnloadSoundAsset later uses that path to drop both the clips and the
 * bundle. Textures are set and read directly, with no loading step.
 */
using LanteTra.Develop;
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.Graphic;

namespace LanteTra
{
	public class CachManager
	{
		static Dictionary<string,Texture> texturePool;
		static Dictionary<string,BundleDescriptor> assetPool;
		static Dictionary<string,AudioClip> soundPool;
		/// <summary>
		/// Names whose sound bundle load has been started; an entry stays until UnloadSoundAsset or
		/// UnloadAllAssets removes it.
		/// </summary>
		static Dictionary<string,bool> soundAssetLoading;

		static CachManager()
		{
			texturePool = new Dictionary<string, Texture>(50);
			assetPool = new Dictionary<string, BundleDescriptor>(250);
			soundPool = new Dictionary<string,AudioClip>(250);
			soundAssetLoading = new Dictionary<string, bool> (10);
		}

		public static bool ContainsTexture(string texture)
		{
			return texturePool.ContainsKey(texture);
		}
		
		public static Texture GetTexture(string texture)
		{
			if(texturePool.ContainsKey(texture)){
				return texturePool[texture];
			}
			DevTools.Report("Unknown texture: "+texture,"CachManager.GetTexture" , ReportLevel.warning);
			return null;
		}
		
		public static void SetTexture(string name, Texture texture)
		{
			texturePool[name] = texture;
		}

		public static bool ContainsAsset(string asset)
		{
			return assetPool.ContainsKey (asset);
		}
		public static void LoadSoundAsset(string name, Action readyAction = null)
		{
			// The check and the mark happen under one lock, so two callers for the same name start
			// only one LoadBundle; a later caller gets its readyAction through
			// BundleManager.GetBundle instead.
			lock (soundAssetLoading) 
			{
				if(soundAssetLoading.ContainsKey(name))
				{
					if(readyAction != null) BundleManager.GetBundle("snd-" + name, b => readyAction());
					return;
				}
				soundAssetLoading[name] = true;;
				BundleManager.LoadBundle ("sound/snd-" + name, "snd-"+name, delegate (BundleDescriptor bundle) 
					{
						foreach (var clip in bundle.GetAllObjects<AudioClip>()) 
						{
							SetSound ( name+'.' +clip.name, clip);
						}
						// Add throws if the path is already present; the soundAssetLoading mark
						// keeps a second load of the same name from reaching here.
						assetPool.Add ("sound/snd-" + name, bundle);
						if(readyAction != null) readyAction();
					}, false);
			}
		}
		public static void UnloadSoundAsset (string name)
		{
			var path = "sound/snd-" + name;
			if(assetPool.ContainsKey(path)) //если загружен
			{
				var forDelete = new List<string> (50);
				// IndexOf(mask) == 0 is a prefix test: for name "ui" the key "ui.click" is removed
				// but "menu.ui.click" is not.
				var mask = name + '.';
				foreach(var clip in soundPool)
				{
					if(clip.Key.IndexOf (mask) == 0)forDelete.Add (clip.Key);
				}
				// Keys are collected first and removed in a second loop because a Dictionary
				// cannot be changed while it is being enumerated.
				for(int i=0; i<forDelete.Count;i++)
				{
					soundPool.Remove (forDelete[i]);
				}

				var asset = assetPool[path];
				assetPool.Remove(path);
				soundAssetLoading.Remove(name);
				BundleManager.UnloadBundle (asset);
			}else
			Debug.Log("Такой ассет отстуствует");
		}
		public static void SetSound( string name, AudioClip clip)
		{
			soundPool[name] = clip;
		}
		public static bool ContainsSound(string clip)
		{
			return soundPool.ContainsKey(clip);
		}

		public static AudioClip GetSound(string clip)
		{
			if(soundPool.ContainsKey(clip)){
				return soundPool[clip];
			}
			DevTools.Report("Unknown clip: "+clip,"CachManager.GetSound" , ReportLevel.warning);
			return null;
		}

		/// <summary>
		/// Only forgets the bundle records and load marks; bundles are not passed to
		/// BundleManager.UnloadBundle, and texturePool and soundPool keep their entries.
		/// </summary>
		public static void UnloadAllAssets()
		{
			soundAssetLoading.Clear ();
			assetPool.Clear ();
		}
	}
}
