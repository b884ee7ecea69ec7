/*
 * Shows a resource sprite with a value label at the bottom of a cell. It rises by 100/UIScale
 * units over one second on an eased curve, then destroys itself and returns true.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class CollectedStructureAnimatedIcon : AnimatedIcon2D
	{
		private const float AnimationTime = 1.0f;

		#region Public interface

		public CollectedStructureAnimatedIcon(ClientGridCell cell, ResourceType resource, int value)
			: base(ClientRealm.RealmUISettings.BonusCollected)
		{
			m_startTime = Time.time;
			m_startPos = cell.NGUIPosition(UIAnchor.Side.Bottom);
			// The target lies 100 / UIScale units above the start, e.g. 50 when UIScale is 2.
			m_targetPos = m_startPos + new Vector2(0.0f, 100.0f / NGUIHelpers.UIScale);

			var iconSprite = m_gameObject.GetComponentInChildren<UISprite>();
			iconSprite.spriteName = resource.ToString();

			var labelValue = TransformHelpers.FindIncludingInactive(m_gameObject.transform, "Value").GetComponent<UILabel>();
			labelValue.text = value.ToString();

			// Set here so the icon already sits at its start position before the first Update.
			m_gameObject.transform.localPosition = new Vector3(m_startPos.x, m_startPos.y, -1.0f);
		}

		public override bool Update()
		{
			var progress = Mathf.Pow(Mathf.Sin(0.5f * (Mathf.PI *
				Mathf.Clamp01((Time.time - m_startTime) / AnimationTime))), 3.0f);
			var newPos = Vector2.Lerp(m_startPos, m_targetPos, progress);

			// The start position is already in panel-local units, so unlike the collected-resource
			// icon no UIScale division is applied.
			m_gameObject.transform.localPosition = new Vector3(newPos.x, newPos.y, -1.0f);

			var hasFinished = progress >= 1.0f;
			if (hasFinished)
			{
				GameObject.Destroy(m_gameObject);
			}
			return hasFinished;
		}

		#endregion

		#region Private data

		private readonly float m_startTime;
		private readonly Vector2 m_startPos;
		private readonly Vector2 m_targetPos;

		#endregion
	}
}
