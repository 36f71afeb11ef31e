/*
 * Sends API calls to the server one at a time. Execute builds the command URL with query
 * parameters, a request id and a signature from RequestManager.secretkey. The constructor then
 * either starts the download or queues the request behind the one in progress. RequestManager
 * drives Update each frame. When the download finishes or times out, the callback runs, the
 * response's "events" go to EvensManager, and the next queued request is started with Init.
 */
using System;
using System.Collections;
using UnityEngine;
using LanteTra.Develop;
using LanteTra.DataProcess;
using System.Collections.Generic;

namespace LanteTra.Net.Request
{
	public class Api:Request
	{
		/// <summary>
		/// Requests waiting for the single active slot; they are already registered with
		/// RequestManager but have no www, so their Update does nothing until Init.
		/// </summary>
		static Queue<Api> requestQueue;
		static int requestId;
		static object criticalSection;
		static bool requestInProgress;
		private System.Action<ApiResponse> callback;
		
		private string requestURL;
		private string method;
		static int timeout = 7;
		/// <summary>
		/// Application.localTime at Init; Update aborts once more than timeout has passed since
		/// then.
		/// </summary>
		private int RequestTime;


		static Api(){
			requestQueue = new Queue<Api>(10);
			criticalSection = new object();
			requestInProgress =false;
		}

		private Api(string requestURL,System.Action<ApiResponse> callback, string method){
			this.requestURL = requestURL;
			this.callback = callback;
			this.method = method;
			
			// requestInProgress is true from the first request's start until a finishing request
			// finds the queue empty.
			lock(criticalSection){
				if(requestInProgress){
					requestQueue.Enqueue(this);
				}else{
					requestInProgress = true;
					Init();
				}
			}
		}

		private void Init()
		{
			www = new WWW(requestURL);
			RequestTime = Application.localTime;
		}
		public override void  Update ()
		{
			base.Update();
			if(www!=null){
				
				if(www.isDone){


					if(www.error==null){
						Dictionary<string,object> result = null;
						Dictionary<string,object> serverState = null;
						List<object> events = null;
						string rawResult = null;
						try{
							 rawResult = www.text;
							Debug.Log("requestResult: "+rawResult);
							var srvResponce = Json.Parse(rawResult) as Dictionary<string,object>;
							result = srvResponce["result"] as Dictionary<string,object>;
							
							if(srvResponce.ContainsKey("events"))
							{
								events = srvResponce["events"] as List<object>;
							}
							
							if(srvResponce.ContainsKey("srv")) // проверка на системное время сервера
							{
								
								serverState = srvResponce["srv"] as Dictionary<string,object>;
								var time = int.Parse(serverState["ts"].ToString());
								// The server time is only moved forward, never back.
								if(Application.serverTime<time)
								{
									Debug.Log("Обновляшки сервер тайм "+Application.serverTime+" "+time);
									Application.serverTime = time;
								}
								
							}
							
							
							if(result == null || !result.ContainsKey("res"))throw new Exception("Request result is "+((result==null) ? "equal null" : "without res"));
						}catch(Exception e)
						{
							Debug.LogError("Парсинг не удался "+e.Message+"\n "+rawResult+"\n");
							// On any parse failure the result becomes {"res":255}, so the callback
							// still receives an ApiResponse whose responceState is 255.
							result = Json.Parse("{\"res\":"+255+"}") as Dictionary<string,object>;
						}
						
						try{
							
							var res = new ApiResponse(result,www.text,method);
							res.serverState = serverState;
							try{
								if(callback!=null)callback(res);
							}catch(Exception e){
								Debug.LogError("Ошибка в колбеке "+e.Message+"\n"+e.StackTrace);
							}
							finally{
								// Close is in finally so a throwing callback still releases the
								// request before the events and the queue are handled.
								Close ();
							}
							// отправка внутриигровых событий
							if(events != null)
							{
								for(int i=0;i<events.Count;i++)
								{
									var evt = events[i] as Dictionary<string,object>;
									EvensManager.RiceEvent(evt["type"].ToString(),evt);
								}
							}
						}catch(Exception e)
						{
							Debug.LogError("Ошибка в колбеке "+e.Message+"\n "+rawResult);
						}
					}else{
						if(!www.error.Contains("401"))
						Debug.Log("Api Request Error: "+www.error+". On request "+requestURL);
						
						// On a network error the callback gets null rather than an ApiResponse.
						try{
						if(callback!=null)callback(null);
						}catch(Exception e){
							Debug.LogError("Ошибка в колбеке "+e.Message+"\n"+e.StackTrace);
						}
						finally{
							Debug.Log("### Error CLOSE ###");
							Close ();
						}
					}
					// Hands the slot straight to the next queued request, so requestInProgress
					// stays true while the queue is non-empty.
					lock(criticalSection)
					{
						if(requestQueue.Count==0){
							requestInProgress = false;
						}else{
							var request = requestQueue.Dequeue(); 
							request.Init();
						}
					}

				}else
				{
					if(Application.localTime > RequestTime + timeout)
					{
						AbortRequest();
					}
				}
			}
		}
		public void AbortRequest()
		{

			try{
				if(callback!=null)callback(null);
			}catch(Exception e){
				Debug.LogError("Ошибка в колбеке "+e.Message+"\n"+e.StackTrace);
			}
			finally{
				Close ();
			}
			lock(criticalSection)
			{
				if(requestQueue.Count==0){
					requestInProgress = false;
				}else{
					var request = requestQueue.Dequeue(); 
					request.Init();
				}
			}
		}

		public static void SendPing(System.Action<ApiResponse> callback)
		{
			Execute ("system.Ping",callback);
		}

		public static Api Execute( string method, System.Action<ApiResponse> callback, params QueryParam[] param)
		{
			string URL = null;
			lock(urlBuilder){
				urlBuilder.Length = 0;
				urlBuilder
					.Append(RequestManager.apiServer)
						.Append(RequestManager.apiPath)
							.Append("?cmd=")
								.Append(method);
				
				if(param!=null)
				for(int i=0;i<param.Length;i++)
				{
					urlBuilder
						.Append('&')
							.Append(param[i].name)
								.Append('=')
									.Append(WWW.EscapeURL(param[i].val));
				}
				// requestId is shared by all calls and grows by one each time; its value goes into
				// reqid and sets the rotation below.
				int _cmdid = requestId++;
				
				string clientId = RequestManager.clientStringId;
				
				uint k = RequestManager.secretkey;
				uint summ = 0;
				
				
				// Rounds the method length up to a multiple of four, padding with zero bytes: a
				// length of 11 becomes 12.
				int cmdLeng = (method.Length/4+(method.Length%4==0?0:1))*4;
				for(int i=0;i<cmdLeng;i++)
				{
					byte cmdByte = i<method.Length?(byte)method[i]:(byte)0 ;
					
					// берем байт из значения ключа
					byte xor = (byte)((k>>(i*8))&0xFF);
					// сдвигаем на позицю индетификатора
					int nextMove = _cmdid%8;
					// Rotates the key byte left by reqid % 8 within eight bits; with reqid 3, 0x81
					// becomes 0x0C. For i of 4 or more, C# uses only the low five bits of a uint
					// shift count, so the key bytes repeat every four characters.
					xor = (byte)((xor<<nextMove) | (xor>>(8-nextMove)));
					
					cmdByte = (byte)(cmdByte ^ xor);
					
					// складываем
					summ = summ^cmdByte;
					// Each masked byte is XORed into the low byte of summ, which is then rotated
					// left by eight bits, so every byte position affects the final value.
					summ = summ<<(8)|summ>>(32-8);
				}
				
				urlBuilder.Append("&client=").Append(clientId)
					.Append("&reqid=").Append(_cmdid)
						.Append("&sig=").Append(summ);
				URL = urlBuilder.ToString();
			}
			return new Api(URL, callback, method);
		}
	}
}
