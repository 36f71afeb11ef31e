// Part of the stand-in for Unity's engine (headless, no renderer): the web page around a VK build.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;

namespace UnityStandIn
{
	/// <summary>
	/// A plain stand-in of the web page's VK bridge, the IceSDK object that the page script
	/// (Resources "sdk/js/social.vk") defines, which the game reaches through
	/// Application.ExternalEval and ExternalCall; opening the page makes it their handler.
	/// Evaluating the script loads the bridge and IceSDK.VK_Init() starts it.
	/// IceSDK.GetExecuteResult(code, event) runs the VK API calls the game sends: API.getProfiles
	/// for the listed uids, or for API.friends.getAppUsers(), answered from the page's own users
	/// (unknown uids are left out, as VK does). IceSDK.VK_PaymentRerquest(item) opens VK's order
	/// box, which fails unless paymentAccepted is set. Each answer reaches the game a frame later
	/// as the script's SendMessage(receiver, "RiceEvent", json): a JSON object of the result with
	/// the event's name in "type".
	/// </summary>
	public class VKPage
	{
		readonly GameObject receiver;
		/// <summary>VK users by uid (first and last name), and the uids of friends who use the app.</summary>
		public readonly Dictionary<ulong, string[]> users = new Dictionary<ulong, string[]>();
		public readonly List<ulong> friends = new List<ulong>();
		public bool paymentAccepted;
		bool loaded, started;

		public VKPage(GameObject receiver)
		{
			this.receiver = receiver;
			Application.externalHandler = Handle;
		}

		void Handle(string function, object[] args)
		{
			string call = function ?? args[0].ToString().Trim();
			if (function == null && call.Contains("var IceSDK"))
				loaded = true;
			else if (!loaded)
				Debug.LogError("ReferenceError: IceSDK is not defined (" + call + ")");
			else if (call.StartsWith("IceSDK.VK_Init("))
				started = true;
			else if (!started)
				Debug.LogError("IceSDK: VK is not initialised (" + call + ")");
			else if (call == "IceSDK.GetExecuteResult")
				Execute(args[0].ToString(), args[1].ToString());
			else if (call.StartsWith("IceSDK.VK_PaymentRerquest("))
				Answer(paymentAccepted ? "IceSDK.VK.PaymentSuccess" : "IceSDK.VK.PaymentFail", new Dictionary<string, object>());
			else
				Debug.LogError("IceSDK: unknown call " + call);
		}

		void Execute(string code, string eventName)
		{
			IEnumerable<ulong> ids = code.Contains("API.friends.getAppUsers()") ? friends
				: Regex.Match(code, "\"uids\":\"([0-9,]*)\"").Groups[1].Value.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(ulong.Parse);
			var result = new Dictionary<string, object>();
			Match slot = Regex.Match(code, "\"slot\":\"([0-9]+)\"");
			if (slot.Success)
				result["slot"] = slot.Groups[1].Value;
			result["list"] = ids.Where(users.ContainsKey).Select(id => new Dictionary<string, object>
			{
				["uid"] = id, ["first_name"] = users[id][0], ["last_name"] = users[id][1],
				["photo"] = "https://vk.example/" + id + "_50.jpg", ["photo_medium_rec"] = "https://vk.example/" + id + "_100.jpg"
			}).ToList();
			Answer(eventName, result);
		}

		void Answer(string type, Dictionary<string, object> result)
		{
			result["type"] = type;
			string json = JsonSerializer.Serialize(result);
			Engine.Post(() => receiver.SendMessage("RiceEvent", json));
		}
	}
}
