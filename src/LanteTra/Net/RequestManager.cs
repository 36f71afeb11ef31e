/*
 * Holds the server addresses and session credentials shared by the request classes, and runs the
 * frame loop for all live requests. Every Request adds itself to activeRequests when created and
 * is removed on Close. Update visits the requests round-robin under a time budget.
 * ProcessAuthorizationAnswer stores the account id and the signing key that Api.Execute puts into
 * every call.
 */
using UnityEngine;
using System.Collections;
using LanteTra.Develop;
using System;
using System.Security.Cryptography;
using LanteTra.Net.Request;
using  System.Collections.Generic;
using LanteTra.DataProcess;
using System.Linq;

namespace LanteTra.Net
{
	public static class RequestManager
	{
		static string _apiServer;
		static string _apiPath="api";
		static uint _secretKey;
		static ulong _clietId;
		static string _clietStringId;
		static string[] _staticServers;
		static string _assetBoundlePrefix;
			
		public static string apiServer{
			get{
				return _apiServer;
			}
			set{
				_apiServer = value;
			}
		}
		public static string apiPath{
			get{
				return _apiPath;
			}
			set{
				_apiPath = value;
			}
		}
		public static uint secretkey{
			get{
				return _secretKey;
			}
			set{
				_secretKey = value;
			}
		}
		public static ulong clientId{
			get{
				return _clietId;
			}
			set{
				_clietId = value;;
			}
		}
		public static string clientStringId{
			get{
				return _clietStringId;
			}
			set{
				_clietStringId = value;
			}
		}
		public static string[] staticServers{
			get{
				return _staticServers;
			}
			set{
				_staticServers = value;
			}
		}
		public static string assetBoundlePrefix{
			get{
				return _assetBoundlePrefix;
			}
			set{
				_assetBoundlePrefix = value;
			}
		}

		public static string GetBestStaticServer()
		{
			// With ints, Random.Range excludes the upper bound, so any index from 0 to Length-1
			// may come back; staticServers must be set and non-empty.
			return _staticServers[UnityEngine.Random.Range(0,_staticServers.Length)];
		}
		public static AuthorizationResult ProcessAuthorizationAnswer(ApiResponse result)
		{
			int res = int.Parse(result["res"].ToString());
			Debug.Log ("Обработка станрдартных значений авторизации "+res);
			switch(res)
			{
			// Only res 0 changes state: it stores accid and key, which Api.Execute then uses for
			// the client parameter and the signature; 3 gives notAllowed and every other value
			// gives failed.
			case 0:
				clientStringId =  result ["accid"].ToString();
				secretkey = uint.Parse(result["key"].ToString());
				return AuthorizationResult.ok;
			case 2:
				return AuthorizationResult.failed;
			case 3:
				return AuthorizationResult.notAllowed;
			default:
				return AuthorizationResult.failed;
			}
		}

		static List<LanteTra.Net.Request.Request> activeRequests = new List<LanteTra.Net.Request.Request> (20);
		static Request.Request _processedRequest;
		public static Request.Request processedRequest{get{return _processedRequest;}}
	
		internal static void RegisterRequest(LanteTra.Net.Request.Request request)
		{
			activeRequests.Add (request);
		}
		internal static void RemoveRequest(LanteTra.Net.Request.Request request)
		{
			activeRequests.Remove (request);
		}
		public static void CloseRequest(LanteTra.Net.Request.Request request)
		{
			activeRequests.Remove (request);
		}

		/// <summary>
		/// Index where an earlier frame stopped after running out of time; Update starts just after
		/// it.
		/// </summary>
		static int lastRequestProcess = 0;
		public static void Update()
		{
			int 	lastProcess = lastRequestProcess;
			int 	processed = 0;
			float 	startTime = Time.realtimeSinceStartup;

			// processed is checked against the current Count, so the loop ends after about one
			// pass even when requests close and shrink the list; with three requests and
			// lastRequestProcess 1, the visit order is 2, 0, 1.
			while(processed<activeRequests.Count)
			{
				processed++;
				lastProcess++;
				if(lastProcess >= activeRequests.Count)lastProcess = 0;

				_processedRequest = activeRequests[lastProcess];
				try{
				_processedRequest.Update ();
				}catch(Exception e)
				{
					DevTools.Report("Request update exception"+e.Message,"Request URL: "+_processedRequest.url+"\n Stack: "+e.StackTrace,ReportLevel.warning);
					// A request whose Update throws is closed, so it drops out of the list instead
					// of throwing every frame.
					_processedRequest.Close();
				}
				_processedRequest = null;
				// Stops once 0.05 s of real time is used in this frame; lastRequestProcess is
				// saved only here, so after a full pass the next frame starts from the same place.
				if(Time.realtimeSinceStartup-startTime>0.05f)
				{
					lastRequestProcess = lastProcess;
					break;
				}
			}
		}

	}


}
