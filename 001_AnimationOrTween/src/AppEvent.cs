/// <summary>
/// An application life-cycle event, named after its type.
/// </summary>
public class AppEvent : BaseEvent
{
	public enum AppEventType
	{
		Launch,
		Pause,
		Resume,
		Exit
	}

	public AppEvent(AppEventType type)
	{
		m_name = type.ToString();
	}
}
