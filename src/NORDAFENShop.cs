public class NORDAFENShop
{
	protected bool m_starterPackUsed;

	public NORDAFENShop()
	{
	}

	/// <summary>
	/// This is virtual so that subclasses can supply their own purchase check.
	/// </summary>
	public virtual bool HasPurchasedStarterPack {
		get
		{
			return m_starterPackUsed;
		}
	}
}
