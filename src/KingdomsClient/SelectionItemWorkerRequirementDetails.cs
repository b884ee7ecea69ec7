/*
 * Supplies worker-requirement data for a town vendor cell. Counts are read live from the cell on
 * each access, while the localized production bonus text is built once in the constructor.
 */
using KingdomsRealm;
using System.Collections.Generic;

namespace KingdomsClient
{
	public class SelectionItemWorkerRequirementDetails
	{
		readonly GridCell m_townCell;

		public SelectionItemWorkerRequirementDetails(ClientGridCell cell, ClientRealmState realmState)
		{
			// The cast throws InvalidCastException unless the cell's structure is a
			// ClientTownVendorStructure, so only such cells may be passed.
			ClientTownVendorStructure structure = (ClientTownVendorStructure)cell.Structure;

			m_townCell = cell;

			LanguageManager lm = realmState.UIManager.LanguageManager;
			int bonusAmount = structure.ProductionBonus;

			// With no positive bonus, BonusText stays null.
			if (bonusAmount > 0)
			{
				// Markets and blacksmiths get their own strings; every other cell type uses the
				// trading post text.
				var bonusStringID = cell.CellType == GridCellType.Market ? LocalizedStringID.Model_VillageWorkerBonus_Markets
					: (cell.CellType == GridCellType.Blacksmith ? LocalizedStringID.Model_VillageWorkerBonus_Blacksmiths : LocalizedStringID.Model_VillageWorkerBonus_TradingPosts);

				BonusText = string.Format(lm.GetLocalizedString(bonusStringID), bonusAmount);
			}
		}

		public int ActiveMilitaryWorkers
		{
			get { return m_townCell.MilitaryWorkerCount; }
		}

		public int RequiredWorkers
		{
			get { return m_townCell.WorkersRequired; }
		}

		public int RequiredSkilledWorkers
		{
			get { return m_townCell.SkilledWorkersRequired; }
		}

		public int ActiveWorkers
		{
			get { return m_townCell.WorkersAssigned; }
		}

		public int ActiveSkilledWorkers
		{
			get { return m_townCell.SkilledWorkersAssigned; }
		}

		public string BonusText { get; private set; }

		public float WorkerTimeRemainingNormalized(int workerIndex)
		{
			List<CellAction> workerLifetimes = m_townCell.WorkerLifetimes;
			// The index is a list position, not a WorkerIndex value, and the ratio is unclamped:
			// 900 of 3600 seconds remaining gives 0.25. An index beyond the list throws
			// ArgumentOutOfRangeException.
			return workerLifetimes[workerIndex].EventTimer.Seconds / workerLifetimes[workerIndex].EventTimer.InitialSeconds;
		}

		public float SkilledWorkerTimeRemainingNormalized(int workerIndex)
		{
			List<CellAction> workerLifetimes = m_townCell.SkilledWorkerLifetimes;
			return workerLifetimes[workerIndex].EventTimer.Seconds / workerLifetimes[workerIndex].EventTimer.InitialSeconds;
		}
	}
}
