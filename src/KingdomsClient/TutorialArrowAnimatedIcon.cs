/*
 * Arrow sprite that bobs above a cell, completing one bob each second. At construction its inner
 * icon is cleared, its label hidden and any collider disabled. Progress exposes the bob phase for
 * other icons to read, and Color tints the sprite. Update never reports it finished.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class TutorialArrowAnimatedIcon : AnimatedIcon2D
	{
		public float Progress
		{
			get;
			private set;
		}

		public Color Color
		{
			set
			{
				m_gameObject.GetComponent<UISprite>().color = value;
			}
		}

		public TutorialArrowAnimatedIcon(ClientGridCell cell)
			: base(ClientRealm.RealmUISettings.GridCellIconPrefab)
		{
			m_cell = cell;
			m_gameObject.GetComponent<UISprite>().spriteName = "RE_TutorialArrow";
			TransformHelpers.FindIncludingInactive(m_gameObject.transform, "Icon").GetComponent<UISprite>().spriteName = string.Empty;
			m_gameObject.transform.localRotation = new Quaternion()
			{
				eulerAngles = new Vector3(0.0f, 0.0f, 0.0f)
			};
			TransformHelpers.FindIncludingInactive(m_gameObject.transform, "Label").gameObject.SetActive(false);
			var collider = m_gameObject.GetComponent<Collider>();
			if (collider != null)
			{
				collider.enabled = false;
			}
		}

		public override bool Update()
		{
			// Progress = sin(π × fraction of the current second), so it goes 0 → 1 → 0 each
			// second. At 0.5 s it is 1, which puts the arrow 20 units above the cell.
			Progress = Mathf.Sin(Time.time % 1.0f * Mathf.PI);
			var pos = NGUIHelpers.WorldToScreenPosition(m_cell.Position + new Vector3(0.0f, 10.0f + Progress * 10.0f, 0.0f));
			m_gameObject.transform.localPosition = pos;

			return false;
		}

		private readonly ClientGridCell m_cell;
	}
}
