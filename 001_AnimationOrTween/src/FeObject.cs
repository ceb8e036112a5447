/// <summary>
/// Root of the front-end objects.
/// </summary>
public class FeObject
{
	private bool m_deleted = false;

	public virtual void Delete()
	{
		m_deleted = true;
	}

	public bool IsDeleted()
	{
		return m_deleted;
	}
}
