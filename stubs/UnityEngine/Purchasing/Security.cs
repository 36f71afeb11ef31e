// Part of the stand-in for Unity's engine (headless, no renderer): receipt checking by structure only, no keys.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string transactionID { get; }
		string productID { get; }
		DateTime purchaseDate { get; }
	}

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken, DateTime purchaseTime)
		{
			this.productID = productID;
			this.transactionID = transactionID;
			this.packageName = packageName;
			this.purchaseToken = purchaseToken;
			purchaseDate = purchaseTime;
		}

		public string productID { get; private set; }
		public string transactionID { get; private set; }
		public string packageName { get; private set; }
		public string purchaseToken { get; private set; }
		public DateTime purchaseDate { get; private set; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public class GooglePlayTangle
	{
		/// <summary>
		/// Returns an empty array here, while Unity's generated GooglePlayTangle returns the Google
		/// Play public key data that the validator is built with.
		/// </summary>
		public static byte[] Data() { return new byte[0]; }
	}

	public class AppleTangle
	{
		/// <summary>
		/// Also empty here, where Unity's generated AppleTangle returns the Apple root certificate
		/// data.
		/// </summary>
		public static byte[] Data() { return new byte[0]; }
	}

	/// <summary>
	/// Parses a Unity IAP receipt {"Store","TransactionID","Payload"} whose Google Play payload is
	/// {"json": "{orderId, packageName, productId, purchaseTime, purchaseToken}", "signature"}.
	/// A receipt that does not parse, is not from GooglePlay or names another package throws
	/// IAPSecurityException. Signatures are not checked (there are no keys).
	/// </summary>
	public class CrossPlatformValidator
	{
		readonly string bundleId;

		/// <summary>
		/// Both key arguments are ignored; only the bundle id is kept, to be compared with the
		/// receipt's packageName.
		/// </summary>
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { bundleId = appBundleId; }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(unityIAPReceipt))
				{
					JsonElement r = doc.RootElement;
					if (r.GetProperty("Store").GetString() != "GooglePlay")
						throw new IAPSecurityException("Unsupported store");
					using (JsonDocument payload = JsonDocument.Parse(r.GetProperty("Payload").GetString()))
					using (JsonDocument json = JsonDocument.Parse(payload.RootElement.GetProperty("json").GetString()))
					{
						if (string.IsNullOrEmpty(payload.RootElement.GetProperty("signature").GetString()))
							throw new IAPSecurityException("Missing signature");
						JsonElement j = json.RootElement;
						string package = j.GetProperty("packageName").GetString();
						if (package != bundleId)
							throw new IAPSecurityException("Invalid package name " + package);
						return new IPurchaseReceipt[]
						{
							new GooglePlayReceipt(j.GetProperty("productId").GetString(), j.GetProperty("orderId").GetString(), package,
								j.GetProperty("purchaseToken").GetString(), DateTimeOffset.FromUnixTimeMilliseconds(j.GetProperty("purchaseTime").GetInt64()).UtcDateTime)
						};
					}
				}
			}
			catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException || e is ArgumentException)
			{
				throw new IAPSecurityException("Invalid receipt: " + e.Message);
			}
		}

		internal static string MakeTestReceipt(string productId, string package, string orderId)
		{
			string json = JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "orderId", orderId }, { "packageName", package }, { "productId", productId },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseToken", "token-" + orderId }
			});
			string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", json }, { "signature", "test" } });
			return JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "GooglePlay" }, { "TransactionID", orderId }, { "Payload", payload } });
		}
	}
}
