/*
 * Base for polled HTTP requests: each constructor registers the request with RequestManager, which
 * calls Update every frame until Close disposes the WWW and unregisters it. QueryParam holds one
 * name and value for a URL.
 */
using System;
using UnityEngine;
using LanteTra.Develop;
using System.Text;

namespace LanteTra.Net.Request
{
	public struct QueryParam
	{
		public string name,val;
		public QueryParam(string name, object val)
		{
			this.name = name;
			// The value is turned into a string here, so a null val throws.
			this.val = val.ToString();
		}
	}

	public abstract class Request
	{
		public string path;
		public string url;
		protected WWW www;
		protected bool closed=false;

		/// <summary>
		/// One builder is shared by all request types, so code that uses it must lock it, as
		/// Api.Execute does.
		/// </summary>
		protected static StringBuilder urlBuilder;
		
		static Request()
		{
			urlBuilder = new StringBuilder(1000);
		}
		
		protected Request()
		{
			RequestManager.RegisterRequest (this);
		}
		
		public virtual void Update()
		{}
		
		public virtual void Cansel()
		{}
		
		public string GetError()
		{
			if(www.isDone)return www.error;
			return "not Done";
		}
		public string GetUrl()
		{
			return www.url;
		}
		/// <summary>
		/// Parses a STATUS header such as "HTTP/1.1 404 Not Found" into 404; returns -1 when the
		/// headers, the header, a third field or a numeric second field is missing.
		/// </summary>
		public int GetRespoceCode()
		{
			var headred = www.responseHeaders;
			DevTools.Report ("Reders is not null "+(headred!=null),string.Empty,ReportLevel.warning);
			if(headred == null)return -1;
			DevTools.Report ("   --  Contain "+headred.ContainsKey ("STATUS")+" "+( headred.Count),string.Empty,ReportLevel.warning);
			
			if(!headred.ContainsKey ("STATUS"))return -1;
			DevTools.Report ("   --  Statue "+headred["STATUS"],string.Empty,ReportLevel.warning);
			var strs = headred ["STATUS"].Split (' ');
			if(strs.Length<3)return -1;
			int code = 1;
			if(!int.TryParse (strs [1],out code))return -1;
			return code;
		}
		
		internal virtual void Close()
		{
			
			// Close may be called more than once; only the first call disposes the WWW and
			// unregisters the request.
			if(closed)
			{
				return;
			}
			
			
			closed = true;
			www.Dispose();
			www = null;
			RequestManager.CloseRequest(this);
		}
	}
}
