// Stand-in for the Flurry analytics service behind the project's FlurryAnalytics adapter, written for this project's callers.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The boundary to the analytics service: a session is opened with an API key and a user id, and
/// each event or error handed over is logged (one line each) and answered as sent.
/// </summary>
public class FlurryAnalytics
{
	private bool m_sessionOpen = false;
	private string m_userId;
	private int m_sentSinceUpload = 0;

	/// <summary>
	/// Opens the session; settings holds "ApiKey" and "UserId".
	/// </summary>
	public void InitialiseAnalytics(Dictionary<string, string> settings)
	{
		string apiKey = null;
		settings.TryGetValue("ApiKey", out apiKey);
		settings.TryGetValue("UserId", out m_userId);
		m_sessionOpen = true;
		Debug.Log("Flurry session started for user " + m_userId + (string.IsNullOrEmpty(apiKey) ? " (no API key)" : ""));
	}

	/// <summary>
	/// Nothing is buffered between frames here, so there is nothing to pump.
	/// </summary>
	public void Update()
	{
	}

	/// <summary>
	/// Sends an event given as { "Name": string, "Params": Dictionary&lt;string,string&gt; }; false
	/// when there is no open session.
	/// </summary>
	public bool LogEvent(Dictionary<string, object> eventDictionary)
	{
		return Send("Flurry event: ", eventDictionary);
	}

	/// <summary>
	/// Sends an error, given as an event is; false when there is no open session.
	/// </summary>
	public bool LogError(Dictionary<string, object> errorDictionary)
	{
		return Send("Flurry error: ", errorDictionary);
	}

	/// <summary>
	/// Flushes what was sent since the last upload.
	/// </summary>
	public void UploadEvents()
	{
		if (m_sessionOpen && m_sentSinceUpload > 0)
		{
			Debug.Log("Flurry upload: " + m_sentSinceUpload + " item(s)");
			m_sentSinceUpload = 0;
		}
	}

	public void CloseAnalytics()
	{
		if (m_sessionOpen)
		{
			m_sessionOpen = false;
			Debug.Log("Flurry session closed");
		}
	}

	private bool Send(string prefix, Dictionary<string, object> item)
	{
		if (!m_sessionOpen || item == null)
		{
			return false;
		}
		object name;
		object parameters;
		item.TryGetValue("Name", out name);
		item.TryGetValue("Params", out parameters);

		StringBuilder line = new StringBuilder(prefix);
		line.Append(name);
		Dictionary<string, string> pairs = parameters as Dictionary<string, string>;
		if (pairs != null && pairs.Count > 0)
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
		m_sentSinceUpload++;
		return true;
	}
}
