/*
 * Base social-platform layer: a static current instance, set to the VK implementation by Init,
 * plus a shared cache of user profiles. Users_ProcessData answers from the cache or queues the id;
 * the per-frame UpdateCycle then sends all queued ids as one comma-separated request and, once it
 * is answered, retries misses up to three more times. Most platform methods here do nothing or
 * return defaults, and subclasses override them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using LanteTra.Develop;
using LanteTra.Net;
using LanteTra.Net.Request;

namespace LanteTra{
	public class SocialAPI  {
		public static SocialAPI current;

		public enum PaymentResult
		{
			success,
			canceled,
			failed
		}

		public class UserData
		{
			public ulong id;
			public string name;
			public string nick;
			public string sname;
			public string photoRectSmall;
			public string photoRectBig;
			public float lastUsing;
			public bool reserved;
		}

		public static void Init()
		{
			SocialAPI.current = new Social.CApi_VK();
		}

		public static void UpdateCycle()
		{
			if(current != null)
				current.Update();

		}
		protected System.Action<AuthorizationResult, ApiResponse> authorizationCallback;
		public virtual void Authorization(System.Action<AuthorizationResult, ApiResponse> callback)
		{
			authorizationCallback = callback;
		}

		public virtual void PostPhotoOnDriverWall(Texture2D txt, string text)
		{
		}
		public virtual void SaveFileAsDocument(byte[] file, string name, string mime, int uid, System.Action<Hashtable> callback)
		{
		}

		public virtual string GetCurrency(int count)
		{
			return "Undef";
		}

		public virtual void Friends_GetApps(System.Action<List<UserData>> callback)
		{
			throw new System.Exception ("method not Alowed");
		}
		/// <summary>
		/// Profiles keyed by user id; lastUsing is refreshed only by User_GetData, so entries added
		/// but never read keep lastUsing 0.
		/// </summary>
		protected Dictionary<ulong, UserData> cashedUser;
		public void User_AddDataToCach(UserData data)
		{
			cashedUser[data.id] = data;
			// Above 5000 entries, up to 991 profiles that are not reserved and unused for over an
			// hour are evicted; the loop stops at 991 so toRemove cannot overflow, and removal
			// waits until enumeration ends.
			if(cashedUser.Count > 5000)
			{
				ulong[] toRemove = new ulong[1000];
				int cnt = 0;
				foreach(var elem in cashedUser)
				{
					var user = elem.Value;
					if(user == null || user.reserved)
						continue;
					if(user.lastUsing < Time.realtimeSinceStartup - 3600)
					{
						toRemove[cnt++] = elem.Key;
					}
					if(cnt > 990)
						break;
				}
				for(int i = 0; i < cnt; i++)
					cashedUser.Remove(toRemove[i]);
			}
		}
		public List<UserData> User_GetCashed()
		{
			List<UserData> dataes = new List<UserData>();
			foreach(var elem in cashedUser)
				dataes.Add(elem.Value);
			return dataes;
		}
		public UserData  User_GetData(ulong id)
		{
			if(cashedUser.ContainsKey(id))
			{
				UserData dt = cashedUser[id];
				dt.lastUsing = Time.realtimeSinceStartup;
				return dt;
			}
			return null;
		}
		public virtual void User_GetClientInfo(System.Action callback, UserData[] testData = null)
		{
		}
		public virtual void Users_ReuqestUserData(string uids, System.Action<object> callback, object par = null)
		{
		}

		struct UserDataProcessRequest
		{
			public ulong userId;
			public System.Action<SocialAPI.UserData> cb;
			public int tryCount;
			public UserDataProcessRequest(ulong user, System.Action<SocialAPI.UserData> cb, int trys = 0)
			{
				userId = user;
				this.cb = cb;
				this.tryCount = trys;
			}
		}

		Queue<UserDataProcessRequest> userDataRequests;
		Dictionary<ulong, bool> requestPlayers;
		public void Users_ProcessData(ulong id, System.Action<SocialAPI.UserData> callback)
		{
			UserData user = User_GetData(id);
			if (user != null)
			{
				callback(user);	
			}else
			{
				userDataRequests.Enqueue(new UserDataProcessRequest(id, callback));
				// Duplicate ids collapse in the dictionary, so each id appears once in the next
				// batch while every callback stays queued.
				requestPlayers[id] = true;
			}
		}


		public SocialAPI()
		{
			cashedUser = new Dictionary<ulong, UserData>(500);
			userDataRequests = new Queue<UserDataProcessRequest>(100);
			requestPlayers = new Dictionary<ulong, bool>(100);
		}

		public virtual void StartPayment(string item, int price, string name, string description, string iconURL, System.Action<PaymentResult> callback)
		{
			Debug.Log("Неперегруженный платёж");
		}

		public void Update()
		{
			if(requestPlayers.Count > 0)
			{
				// Joins the marked ids, e.g. 5, 7 and 9 become "5,7,9".
				var stb = new StringBuilder(200);
				foreach(var elem in requestPlayers)
				{
					if(stb.Length == 0)
						stb.Append(elem.Key);
					else
						stb.Append(",").Append(elem.Key);
				}
				requestPlayers.Clear();

				Users_ReuqestUserData(stb.ToString(), (par) => {
					// Handles only the requests queued when the reply arrives; re-enqueued ones
					// wait for the next batch, and a request still missing its user after tryCount
					// reaches 3 is dropped without calling its callback.
					int cc = userDataRequests.Count;
					while(cc-- > 0)
					{
						UserDataProcessRequest req = userDataRequests.Dequeue();
						var user = User_GetData(req.userId);
						if(user != null)
						{
							req.cb(user);
						}else if(req.tryCount<3)
						{
							userDataRequests.Enqueue(new UserDataProcessRequest(req.userId, req.cb, req.tryCount+1));
							requestPlayers[req.userId] = true;
						}
					}
				});
			}
		}
	}
}
