/// <summary>
/// An application life-cycle event: launch, going to the background, coming back, and exit. Its
/// name is the type's name.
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
