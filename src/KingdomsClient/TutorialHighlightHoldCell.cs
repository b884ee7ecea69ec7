/*
 * Highlights a cell with a 3D prefab and owns an arrow icon above it; Destroy removes both. Each
 * Update cycles a colour through the configured sequence and applies it to the arrow and to every
 * child renderer of the highlight. It also places the highlight just above the cell and pulses its
 * width with the arrow's bob.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class TutorialHighlightHoldCell : AnimatedIcon3D
	{

		public TutorialHighlightHoldCell(ClientGridCell cell)
			: base(ClientRealm.RealmUISettings.TutorialHighlightPrefab)
		{
			m_cell = cell;
			m_arrow = new TutorialArrowAnimatedIcon(cell);
		}

		public override void Destroy()
		{
			base.Destroy();
			m_arrow.Destroy();
		}

		public override bool Update()
		{
			// The colour sequence loops over the sum of all tween times. With tweens of 1 s and 2
			// s at time 4.5, the offset is 1.5, which lands 0.5 s into the second entry, so the
			// lerp value is 0.25.
			var totalTime = 0.0f;
			foreach (var seq in ClientRealm.RealmUISettings.TutorialHighlightColorSequence)
			{
				totalTime += seq.TweenTime;
			}

			var highlightColor = Color.white;
			var seqOffset = Time.time % totalTime;
			foreach (var seq in ClientRealm.RealmUISettings.TutorialHighlightColorSequence)
			{
				seqOffset -= seq.TweenTime;
				if (seqOffset <= 0.0f)
				{
					seqOffset += seq.TweenTime;
					var lerpVal = seqOffset / seq.TweenTime;
					highlightColor = Color.Lerp(seq.ColorA, seq.ColorB, lerpVal);
					highlightColor.a = 1.0f;
					break;
				}
			}
			// Updated before Progress is read below, so the scale pulse uses this frame's bob.
			m_arrow.Update();
			((TutorialArrowAnimatedIcon)m_arrow).Color = highlightColor;

			var currentPos = m_cell.Position;
			// Castles drop the highlight by 5.4 units. For water cells the final y is raised by
			// the pool's height above the cell plus one, and every cell then gets another 0.5.
			if (m_cell.IsCastle)
			{
				currentPos += Vector3.down * 5.4f;
			}
			else if (m_cell.HasWater)
			{
				var heightDiff = m_cell.WaterPoolHeight - m_cell.Height;
				currentPos.y += heightDiff + 1.0f;
				m_gameObject.transform.position = currentPos;
				m_gameObject.transform.position += new Vector3(0.0f, heightDiff + 1.0f, 0.0f);
			}
			currentPos.y += 0.5f;
			m_gameObject.transform.position = currentPos;

			var currentScale = m_cell.CellType == GridCellType.Base ? Vector3.one : Vector3.one * 0.715f;
			var progress = ((TutorialArrowAnimatedIcon)m_arrow).Progress;
			// Width and depth pulse between 0.25 and 1 times the base scale while the height stays
			// fixed; non-base cells start from 0.715.
			var scale = 0.25f + 0.75f * progress;
			currentScale.Scale(new Vector3(scale, 1.0f, scale));
			m_gameObject.transform.localScale = currentScale;

			foreach (Transform child in m_gameObject.transform)
			{
				// Reading Renderer.material gives each child its own material instance before
				// tinting.
				child.gameObject.GetComponent<Renderer>().material.color = highlightColor;
			}
			return false;
		}

		private readonly ClientGridCell m_cell;
		private readonly AnimatedIcon m_arrow;
	}
}
