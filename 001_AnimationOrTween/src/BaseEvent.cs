using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// One analytics record: a name, its type and its parameters, stamped with the UTC time it was made.
/// </summary>
public class BaseEvent
{
	public enum BaseEventType
	{
		Unknown = 0,
		Event = 1,
		Error = 2
	}

	protected string m_name = string.Empty;

	private BaseEventType m_type = BaseEventType.Event;

	private Dictionary<string, string> m_eventDictionary = new Dictionary<string, string>();

	public BaseEvent()
	{
		m_eventDictionary.Add("TimeStamp", DateTime.UtcNow.ToString());
	}

	public string Name
	{
		get { return m_name; }
		set { m_name = value; }
	}

	public BaseEventType Type
	{
		get { return m_type; }
		set { m_type = value; }
	}

	public Dictionary<string, string> EventDictionary
	{
		get { return m_eventDictionary; }
	}

	// e.g. "Event Launch: TimeStamp=..., 00_ID=0"
	public override string ToString()
	{
		StringBuilder line = new StringBuilder();
		line.Append(m_type.ToString()).Append(' ').Append(m_name).Append(':');
		bool first = true;
		foreach (KeyValuePair<string, string> pair in m_eventDictionary)
		{
			line.Append(first ? " " : ", ").Append(pair.Key).Append('=').Append(pair.Value);
			first = false;
		}
		return line.ToString();
	}
}
