/*
 * Shows a resource sprite at the bottom of a cell and now and then wiggles it. Each wiggle window
 * lasts 3 s and is followed by a 10 s rest. Update never reports the icon as finished.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class CollectableResourceAnimatedIcon : AnimatedIcon2D
	{
		private const float WiggleDelay = 10.0f;
		private const float WigglePeriod = 3.0f;
		private const float WiggleCount = 6.0f;
		private const float WiggleTime = 0.5f;
		private const float WiggleRotation = 30.0f;

		#region Public interface

		public CollectableResourceAnimatedIcon(ResourceType resource, ClientGridCell cell, Vector3 offset, int iconIndex)
			: base(ClientRealm.RealmUISettings.GridCellIconPrefab)
		{
			m_cell = cell;
			// Delays the first wiggle by half a second per icon index, e.g. index 2 starts 1 s
			// after index 0.
			m_nextWiggleTime = Time.time + WiggleTime * iconIndex;
			m_gameObject.GetComponent<UISprite>().spriteName = resource.ToString();

			const float scale = 0.8f;
			m_gameObject.transform.localScale = m_gameObject.transform.localScale * scale;
		}

		public override bool Update()
		{
			m_gameObject.transform.localPosition = m_cell.NGUIPosition(UIAnchor.Side.Bottom);
			var time = Time.time;
			// End of the current wiggle window, WigglePeriod (3 s) after its start.
			var prevWiggleTime = m_nextWiggleTime + WigglePeriod;
			if ((time >= m_nextWiggleTime) && (time < prevWiggleTime))
			{
				// progress runs from 0 to 1 over the 3 s (0.5 s × 6), so the sine envelope peaks
				// at 30° at 1.5 s. wiggleProgress repeats every 0.5 s, which gives six swings.
				var progress = ((time - m_nextWiggleTime) / WiggleTime) / WiggleCount;
				var wiggleProgress = ((time - m_nextWiggleTime) % WiggleTime) / WiggleTime;
				var rot = WiggleRotation * Mathf.Sin(Mathf.PI * progress);
				var angle = rot * Mathf.Sin(Mathf.PI * (2.0f * wiggleProgress));
				m_gameObject.transform.rotation = new Quaternion()
				{
					eulerAngles = new Vector3(0.0f, 0.0f, angle)
				};
			}
			else if (time - prevWiggleTime >= WiggleDelay)
			{
				// The next window starts 10 s after the last one ended. Before the first window
				// the difference is negative, so the else branch holds the rotation at zero.
				m_nextWiggleTime = Time.time;
			}
			else
			{
				m_gameObject.transform.rotation = new Quaternion()
				{
					eulerAngles = Vector3.zero
				};
			}
			// Always false, so this icon never reports itself finished.
			return false;
		}

		#endregion

		#region Private data

		private float m_nextWiggleTime;
		private readonly ClientGridCell m_cell;

		#endregion
	}
}
