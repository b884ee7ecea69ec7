/*
 * Highlights a cell with a 3D prefab and owns an arrow icon above it; Destroy removes both. Each
 * Update cycles a colour through the configured sequence and tints the arrow and the highlight's
 * child renderers with it. It places the highlight just above the cell at a fixed scale, so unlike
 * the hold highlight nothing pulses.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class TutorialHighlightSelectCell : AnimatedIcon3D
	{

		public TutorialHighlightSelectCell(ClientGridCell cell)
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
			// Time.time modulo the total tween time picks the entry and its lerp value. With
			// tweens of 2 s and 2 s at time 5, the offset is 1, so the first entry is used with
			// lerp 0.5.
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
					// Alpha is forced to 1 so only the colour channels come from the sequence.
					highlightColor.a = 1.0f;
					break;
				}
			}
			m_arrow.Update();
			((TutorialArrowAnimatedIcon)m_arrow).Color = highlightColor;

			var currentPos = m_cell.Position;
			// Castles sit 5.4 units lower. On water the final y is raised by the pool's height
			// above the cell plus one, and then by 0.5.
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

			// Base cells use full size and other cell types 0.715, with no pulse.
			var currentScale = m_cell.CellType == GridCellType.Base ? Vector3.one : Vector3.one * 0.715f;
			m_gameObject.transform.localScale = currentScale;

			foreach (Transform child in m_gameObject.transform)
			{
				child.gameObject.GetComponent<Renderer>().material.color = highlightColor;
			}
			return false;
		}

		private readonly ClientGridCell m_cell;
		private readonly AnimatedIcon m_arrow;
	}
}
