/*
 * Two one-shot image downloads that start in their constructor. Texture builds a new Texture2D
 * from the bytes, and TextureReplace loads them into a texture the caller already owns. Each one
 * closes itself before running its callback.
 */
using System;
using UnityEngine;
using LanteTra.Develop;
using LanteTra.Net.Request;

namespace LanteTra.Net.Request
{
	public class Texture:Request
	{
		private Action<Texture2D> callback;
		public Texture(string url, Action<Texture2D> callback)
		{
			www = new WWW (url);
			Debug.Log ("запускаем загрузку тексткрки "+url);
			this.callback = callback;
		}
		
		public override void  Update ()
		{
			base.Update();
			if(www!=null)
			if(www.isDone)
			{
				Texture2D texture = null;
				try{
					// The 2×2 size is only a starting size, since LoadImage resizes the texture to
					// the image; a download error or undecodable data yields null.
					texture = new Texture2D(2, 2);
					if(www.error != null || !texture.LoadImage(www.bytes))texture = null;
				}catch(Exception e)
				{
					Debug.LogError("ошибка чтения текстуры "+e.Message+"\n "+www.text+"\n");
				}
				
				Close();
				
				if(callback != null)callback(texture);
			}	
		}
		
	}

	public class TextureReplace:Request
	{
		private Action<bool> callback;
		private Texture2D targetTexture;
		
		public TextureReplace(string url, Texture2D targetTexture, Action<bool> callback= null)
		{
			www = new WWW(url);
			this.callback = callback;
			this.targetTexture = targetTexture;
		}
		
		public override void  Update ()
		{
			base.Update();

			if(www!=null)
			if(www.isDone)
			{
				bool suc = false;
				try{
					// LoadImage replaces the target's contents, so the callback's bool says
					// whether that happened.
					suc = www.error == null && targetTexture.LoadImage(www.bytes);
				}catch(Exception e)
				{
					Debug.LogError("ошибка чтения текстуры "+e.Message+"\n "+www.text+"\n");
				}

				Close();
				if(callback!=null)callback(suc);
			}	
		}
		
	}
}
