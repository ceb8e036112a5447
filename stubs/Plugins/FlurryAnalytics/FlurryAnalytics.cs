// Stand-in for the Flurry analytics service behind the project's FlurryAnalytics adapter, written for this project's callers.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The boundary to the analytics service: each event or error handed over is logged (one line
/// each) and answered as sent. Nothing is buffered.
/// </summary>
public class FlurryAnalytics
{
	/// <summary>
	/// Opens the session; settings holds "ApiKey" and "UserId".
	/// </summary>
	public void InitialiseAnalytics(Dictionary<string, string> settings)
	{
		Debug.Log("Flurry session started for user " + settings["UserId"]);
	}

	public void Update()
	{
	}

	/// <summary>
	/// Sends an event given as { "Name": string, "Params": Dictionary&lt;string,string&gt; }.
	/// </summary>
	public bool LogEvent(Dictionary<string, object> eventDictionary)
	{
		Send("Flurry event: ", eventDictionary);
		return true;
	}

	/// <summary>
	/// Sends an error, given as an event is.
	/// </summary>
	public bool LogError(Dictionary<string, object> errorDictionary)
	{
		Send("Flurry error: ", errorDictionary);
		return true;
	}

	public void UploadEvents()
	{
	}

	public void CloseAnalytics()
	{
		Debug.Log("Flurry session closed");
	}

	private static void Send(string prefix, Dictionary<string, object> item)
	{
		StringBuilder line = new StringBuilder(prefix);
		line.Append(item["Name"]);
		Dictionary<string, string> pairs = (Dictionary<string, string>)item["Params"];
		if (pairs.Count > 0)
		{
			line.Append(" {");
			bool first = true;
			foreach (KeyValuePair<string, string> pair in pairs)
			{
				line.Append(first ? "" : ", ").Append(pair.Key).Append('=').Append(pair.Value);
				first = false;
			}
			line.Append('}');
		}
		Debug.Log(line.ToString());
	}
}
