/*
 * Shows a bucket sprite moving back and forth between a burning cell and a water cell, one leg per
 * second. The bucket arcs upward and tilts during each leg, and Update never reports it finished.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class ExtinguishedStructureAnimatedIcon : AnimatedIcon2D
	{
		public ExtinguishedStructureAnimatedIcon(ClientGridCell cell, ClientGridCell water)
			: base(ClientRealm.RealmUISettings.BonusCollected)
		{
			m_cell = cell;
			m_water = water;

			var iconSprite = m_gameObject.GetComponentInChildren<UISprite>();
			iconSprite.spriteName = "RE_bucket";
		}

		public override bool Update()
		{
			// progress is the fraction of the current second. The whole second modulo 2 picks the
			// leg: even seconds go from cell to water, odd seconds from water to cell.
			var progress = Time.time % 1.0f;
			var positions = new Vector3[]
			{
				Camera.main.WorldToScreenPoint(m_cell.Position) - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f),
				Camera.main.WorldToScreenPoint(m_water.Position) - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f)
			};
			var startPosIndex = (int)(Time.time % positions.Length);
			var newPos = Vector3.Lerp(positions[startPosIndex],
				positions[(startPosIndex + 1) % positions.Length], progress);
			// Adds an arc that peaks 100 screen units above the straight line halfway through each
			// leg.
			newPos.y += Mathf.Sin(Mathf.PI * (progress)) * 100.0f;

			m_gameObject.transform.localPosition =
				new Vector3(newPos.x, newPos.y, -1.0f) / NGUIHelpers.UIScale;

			// The tilt grows with progress squared up to 60°. On the cell-to-water leg it is
			// inverted, so it runs from 60° down to 0.
			var rotationStepProgress = progress * progress;
			if (startPosIndex == 0)
			{
				rotationStepProgress = 1.0f - rotationStepProgress;
			}
			m_gameObject.transform.localRotation = new Quaternion
			{
				eulerAngles = new Vector3(0.0f, 0.0f, 60.0f * rotationStepProgress)
			};

			return false;
		}

		private readonly ClientGridCell m_cell;
		private readonly ClientGridCell m_water;
	}
}
