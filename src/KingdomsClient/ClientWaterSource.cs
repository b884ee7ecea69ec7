using System.IO;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// A water source island shown on its cell. In outposts the island bobs on the water.
	/// </summary>
	public class ClientWaterSource
	{
		const float BobHeight = 0.3f;
		const float BobSpeed = 1.5f;

		readonly ClientGridCell m_cell;
		GameObject m_model;
		Vector3 m_restPosition;

		public ClientWaterSource(GridCell cell)
		{
			m_cell = (ClientGridCell)cell;
		}

		/// <summary>
		/// Index of the region whose opening deactivates the source; -1 for a permanent source.
		/// </summary>
		public int DeactivatingRegionIndex { get; private set; }

		/// <summary>
		/// Reads the deactivating region index and places the island on the cell.
		/// </summary>
		public void Initialise(TextReader reader)
		{
			DeactivatingRegionIndex = int.Parse(ParsingHelpers.ReadWord(reader));

			GameObject prefab = ClientRealm.StructureSettings.GetWaterSource();
			if (prefab != null)
			{
				m_model = Object.Instantiate(prefab);
				m_restPosition = m_cell.Position;
				m_model.transform.position = m_restPosition;
			}
		}

		public void Update()
		{
			if (m_model != null)
			{
				m_model.transform.position = m_restPosition + Vector3.up * (BobHeight * Mathf.Sin(Time.time * BobSpeed + m_cell.X + m_cell.Y));
			}
		}

		public void Destroy()
		{
			if (m_model != null)
			{
				Object.Destroy(m_model);
				m_model = null;
			}
		}
	}
}
