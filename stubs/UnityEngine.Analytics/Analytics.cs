// Stand-in for UnityEngine.Analytics (Unity Analytics): each event is logged to the console and kept in Analytics.Sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok = 0,
	}

	public static partial class Analytics
	{
		/// <summary>The events sent so far, oldest first, each with a copy of its parameters (tests read it).</summary>
		public static readonly List<(string Name, Dictionary<string, object> Parameters)> Sent = new List<(string, Dictionary<string, object>)>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			// The callers reuse their dictionaries from call to call, so the event keeps a copy.
			return Send(customEventName, eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData));
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			return Send("Transaction", new Dictionary<string, object>
			{
				{ "productId", productId },
				{ "amount", amount },
				{ "currency", currency },
				{ "receiptPurchaseData", receiptPurchaseData },
				{ "signature", signature },
			});
		}

		private static AnalyticsResult Send(string name, Dictionary<string, object> parameters)
		{
			Sent.Add((name, parameters));
			Debug.Log("Analytics: " + name + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
