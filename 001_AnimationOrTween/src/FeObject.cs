/// <summary>
/// Root of the front-end objects. Delete releases what the object made; an object is not used
/// after it.
/// </summary>
public class FeObject
{
	private bool m_deleted = false;

	public FeObject()
	{
	}

	public virtual void Delete()
	{
		m_deleted = true;
	}

	public bool IsDeleted()
	{
		return m_deleted;
	}
}
