namespace KingdomsClient
{
	/// <summary>
	/// Names of child objects shared by several panel prefabs.
	/// </summary>
	public static class UIConstants
	{
		public static class Common
		{
			public const string Icon = "Icon";
			public const string Amount = "Amount";
		}
	}
}
