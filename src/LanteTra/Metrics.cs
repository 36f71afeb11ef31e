// Metrics stands in for the analytics service: it sends nothing anywhere and only writes each
// event and error to the developer log.
using System.Collections;
using System.Text;
using UnityEngine;

public static class Metrics
{
	public static void Init()
	{
		Debug.Log("Metrics: analytics stand-in, events are written to this log");
	}

	public static void LogEvent(string category, MetricEventParam param)
	{
		Debug.Log("Metrics [" + category + "] " + param.name + "=" + Format(param.value));
	}

	public static void LogError(string header, string content)
	{
		Debug.LogWarning("Metrics error: " + header + (string.IsNullOrEmpty(content) ? "" : "\n" + content));
	}

	/// <summary>
	/// Nested parameters hold their children in a Hashtable of name to value.
	/// </summary>
	static string Format(object value)
	{
		var table = value as Hashtable;
		if (table == null)
			return value == null ? "null" : value.ToString();
		var text = new StringBuilder("{");
		foreach (DictionaryEntry entry in table)
			text.Append(text.Length > 1 ? ", " : "").Append(entry.Key).Append('=').Append(Format(entry.Value));
		return text.Append('}').ToString();
	}
}
