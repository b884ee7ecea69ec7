namespace KingdomsClient
{
	/// <summary>
	/// Class for the panel which contains the "zoom" button
	/// </summary>
	public class ZoomBattlePanel : BattlePanel
	{
		/// <summary>
		/// Exposed so callers can drive the zoom button's flashing.
		/// </summary>
		public BattleButton ZoomButton { get; private set; }

		public ZoomBattlePanel(UnityEngine.GameObject panelObject, UIButtonClick.Clicked zoomButtonClickedCallback)
			: base(panelObject)
		{
			ZoomButton = InitialiseButton("ZoomButton", zoomButtonClickedCallback).GetComponent<BattleButton>();
		}
	}
}
