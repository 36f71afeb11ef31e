// The page's bridge to VK's JavaScript API, evaluated by the game (CApi_VK), which then calls
// IceSDK.VK_Init(), IceSDK.GetExecuteResult(code, event) and IceSDK.VK_PaymentRerquest(item).
// Every answer goes back to the game object as SendMessage("Game", "RiceEvent", json): the
// result's fields with the event's name in "type".
var IceSDK = {
	send: function (type, result) {
		result = result || {};
		result.type = type;
		unityInstance.SendMessage("Game", "RiceEvent", JSON.stringify(result));
	},
	VK_Init: function () {
		VK.init(function () {
			VK.addCallback("onOrderSuccess", function () { IceSDK.send("IceSDK.VK.PaymentSuccess"); });
			VK.addCallback("onOrderFail", function () { IceSDK.send("IceSDK.VK.PaymentFail"); });
			VK.addCallback("onOrderCancel", function () { IceSDK.send("IceSDK.VK.PaymentCancel"); });
		}, function () {}, "5.131");
	},
	GetExecuteResult: function (code, event) {
		VK.api("execute", { code: code, v: "5.131" }, function (r) { IceSDK.send(event, r.response); });
	},
	VK_PaymentRerquest: function (item) {
		VK.callMethod("showOrderBox", { type: "item", item: item });
	}
};
