/*
 * Implements the social layer for the VK platform inside a web page: it injects a JavaScript
 * helper, asks it to run platform API scripts, and receives answers as named events registered
 * with EvensManager. Friend lists and profile lookups go out as script text and come back as
 * dictionaries, which are parsed into UserData and stored in the base class cache. Profile
 * requests are matched to their callbacks by a numeric slot echoed in the reply, while friend and
 * payment replies go to callbacks held until the next answer.
 */
using LanteTra.Develop;
using LanteTra.Net;
using LanteTra.Net.Request;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanteTra.Social
{
	public class CApi_VK : SocialAPI
	{
		Action<PaymentResult> paymentCallback;
		public CApi_VK()
		{
			Debug.Log ("API::Vkontakte Start");
			// Loads the helper script from Resources and evaluates it in the host page before
			// calling its init, so the events handled below have a sender.
			var asset = Resources.Load ("sdk/js/social.vk") as TextAsset;
			Debug.Log ("API::Vkontakte JS loaded");
			Application.ExternalEval(asset.text);
			Application.ExternalEval ("IceSDK.VK_Init();");
			Debug.Log ("API::Vkontakte JS inited");
			EvensManager.RegisterHandler("IceSDK.VK.UserInfoCom", Users_InfoCome);
			EvensManager.RegisterHandler("IceSDK.VK.FriendsListCom", FriendsListComming);
			// Each payment outcome invokes the stored callback at most once and clears it, so a
			// repeated event does nothing.
			EvensManager.RegisterHandler ("IceSDK.VK.PaymentSuccess", (par)=>{
				Debug.Log("Sessecc");
				if(paymentCallback!=null)
					paymentCallback.Invoke(PaymentResult.success);
				paymentCallback = null;
			});
			EvensManager.RegisterHandler ("IceSDK.VK.PaymentFail", (par)=>{
				Debug.Log("Fail");
				if(paymentCallback!=null)
					paymentCallback.Invoke(PaymentResult.failed);
				paymentCallback = null;
			});
			EvensManager.RegisterHandler ("IceSDK.VK.PaymentCancel", (par)=>{
				Debug.Log("Cansel");
				if(paymentCallback!=null)
					paymentCallback.Invoke(PaymentResult.canceled);
				paymentCallback = null;
			});

			requestDescriptions = new Dictionary<int, RequestDesctiption> (50);
			Debug.Log ("API::Vkontakte Done");
		}

		event Action<List<UserData>> friendsRequests;

		public override void Authorization(Action<AuthorizationResult, ApiResponse> callback)
		{
			base.Authorization (callback);
			Debug.Log ("Пытаемся авторизироваться через контакт");
			// Sends the viewer_id, api_id and auth_key launch parameters to the server's
			// system.AuthVK method; the callback receives both the interpreted result and the raw
			// response.
			Api.Execute("system.AuthVK", (res) =>
				{
					Debug.Log("Авторизация контакта колбек");
					callback(RequestManager.ProcessAuthorizationAnswer(res), res);
				},
				new QueryParam("viewer_id", Application.execitionArgumants["viewer_id"]),
				new QueryParam("api_id", Application.execitionArgumants["api_id"]),
				new QueryParam("auth_key", Application.execitionArgumants["auth_key"]));
		}

		public override void  Friends_GetApps(Action<List<UserData>> callback)
		{
			// Only a caller arriving while no request is pending sends the script; later callers
			// join the same event and are all answered by one reply.
			if(friendsRequests == null)
			{
				Debug.Log("Отправляем запрос на друзьяшек");
				UnityEngine.Application.ExternalCall("IceSDK.GetExecuteResult", new object[]{"return {\"list\":API.getProfiles({\"uids\":API.friends.getAppUsers(),\"fields\":\"uid,first_name,last_name,photo_medium_rec,photo\",\"https\":\"1\"})};", "IceSDK.VK.FriendsListCom"});
			}
			friendsRequests += callback;
		}
		public void FriendsListComming(Dictionary<string,object> par)
		{
			Debug.Log("Пришел ответ на запрос друзьбяшек");
			// A response without "list" gives the callers an empty list.
			var udata = (par.ContainsKey ("list") ? par ["list"] as List<object> : null) ?? new List<object> ();
			List<UserData> app_userata = new List<UserData> (50);
			for (int i = 0; i < udata.Count; i++)
			{
				var userDt = ParseUserData (udata [i] as Dictionary<string,object>);
				User_AddDataToCach (userDt);
				app_userata.Add (userDt);
			}
			// Invokes every waiting caller with the same list, then clears the event so the next
			// Friends_GetApps sends a fresh request.
			if(friendsRequests != null)
			{
				friendsRequests.Invoke (app_userata);
				friendsRequests = null;
			}
		}

		struct RequestDesctiption
		{
			public float startTime;
			public Action<object> callback;
			public object calbackParams;
			public RequestDesctiption(float startTime, Action<object> callback, object param)
			{
				this.startTime = startTime;
				this.callback = callback;
				this.calbackParams = param;
			}
		}

		int currentRequestId;
		Dictionary<int, RequestDesctiption> requestDescriptions;
		public override void Users_ReuqestUserData(string uids, Action<object> callback, object par = null)
		{
			// Ids count up from 1 per instance; the id is embedded in the script as "slot" and
			// comes back in the reply to find this entry.
			currentRequestId++;
			requestDescriptions [currentRequestId] = new RequestDesctiption(Time.realtimeSinceStartup, callback, par);
			UnityEngine.Application.ExternalCall ("IceSDK.GetExecuteResult", new object[]{"return {\"slot\":\"" + currentRequestId + "\",\"list\" : API.getProfiles({\"uids\":\"" + uids + "\",\"fields\":\"first_name,last_name,photo_medium_rec,photo\",\"https\":\"1\"})};", "IceSDK.VK.UserInfoCom"});
		}
		void Users_InfoCome(Dictionary<string,object> par)
		{
			int slot = 0;
			if (par.ContainsKey ("slot")) {
				slot = int.Parse (par ["slot"].ToString ());
			} else {
				DevTools.Report ("Ответ не содержит slot. #CSocialApi.CApi_VK.Users_InfoCome", "Ответ не содержит slot. #CSocialApi.CApi_VK.Users_InfoCome", ReportLevel.warning);
				// Without a slot or a list the entry stays in requestDescriptions and its callback
				// is not invoked.
				return;
			}
			var udata = par.ContainsKey ("list") ? par ["list"] as List<object> : null;
			if (udata == null) {
				DevTools.Report ("Ответ не содержит list. #CSocialApi.CApi_VK.Users_InfoCome", "Ответ не содержит list. #CSocialApi.CApi_VK.Users_InfoCome", ReportLevel.warning);
				return;
			}
			foreach (var iter in udata) {
				var item = iter as Dictionary<string,object>;
				if (item != null) {
					// Parsing only fills the base cache; the callback gets just its own stored
					// parameter and must read profiles from the cache.
					ParseUserData (item);
				}
			}
			if (requestDescriptions.ContainsKey(slot)) {
				var descr = requestDescriptions [slot];
				try{
				if (descr.callback != null) {
					descr.callback.Invoke (descr.calbackParams);
				}
				}catch(Exception exp)
				{
					DevTools.Report ("UserData process Error: " + exp.Message, exp.StackTrace, ReportLevel.warning);
				}
				// Removed even if the callback threw.
				requestDescriptions.Remove (slot);
			}

		}

		UserData ParseUserData(Dictionary<string,object> par)
		{
			var dt = new UserData ();
			// step records the last field reached, so the log shows which field failed; fields
			// parsed before the failure stay in the returned object.
			int step = 0;
			try{
			if (par.ContainsKey ("uid")) {
				dt.id = ulong.Parse (par ["uid"].ToString ());
			}
			step = 1;
			if (par.ContainsKey ("first_name")) {
				dt.name = par ["first_name"].ToString ();
			}
			step = 2;
			if (par.ContainsKey ("last_name")) {
				dt.sname = par ["last_name"].ToString ();
			}
			step = 3;
			if (par.ContainsKey ("photo_medium_rec")) {
				dt.photoRectBig = par ["photo_medium_rec"].ToString ();
			}
			step = 4;
			if (par.ContainsKey ("photo")) {
				dt.photoRectSmall = par ["photo"].ToString ();
			}
			step = 5;
			User_AddDataToCach (dt);
			}catch(Exception e)
			{
				Debug.Log("UserDataParsing Step:" + step + " " + e.Message);
			}
			return dt;
		}

		public override string GetCurrency (int count)
		{
			// Picks the Russian plural form of the currency word from the last two digits: a tens
			// digit of 1 takes the first branch, otherwise a last digit of 1 gives the singular
			// (21 → "голос"), 2–4 give "голоса" (23), and the rest "голосов".
			var n2 = count % 10;
			var n1=  (count / 10) % 10;
			if (n1 == 1)
				return "Голосов";
			else
				switch (n2) {
				case 1:
					return "голос";
				case 2:
				case 3:
				case 4:
					return "голоса";
				default:
					return "голосов";
				}
		}
		public override void StartPayment (string item, int price, string name, string description, string iconURL, Action<PaymentResult> callback)
		{
			paymentCallback = callback;
			Debug.Log ("Paymens start");
			// Backslashes are doubled first so the escapes added for quotes and line breaks are
			// not doubled again; the result goes inside a double-quoted JavaScript string.
			var safeItem = item == null ? "" : item.Replace ("\\", "\\\\").Replace ("\"", "\\\"").Replace ("\r", "\\r").Replace ("\n", "\\n");
			Application.ExternalEval ("IceSDK.VK_PaymentRerquest(\"" + safeItem + "\");");

		}
	}
}
