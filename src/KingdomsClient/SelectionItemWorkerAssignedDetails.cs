/*
 * Exposes a town cell's assigned worker counts, read live from the cell, and turns a worker's
 * remaining lifetime into whole hours.
 */
using KingdomsRealm;
using System.Collections.Generic;

namespace KingdomsClient
{
	public class SelectionItemWorkerAssignedDetails
	{
		readonly GridCell m_townCell;

		public SelectionItemWorkerAssignedDetails(GridCell townCell)
		{
			m_townCell = townCell;
		}

		public int Workers
		{
			get { return m_townCell.WorkersAssigned; }
		}

		public int SkilledWorkers
		{
			get { return m_townCell.SkilledWorkersAssigned; }
		}

		public int WorkerLifetimeHours(int workerIndex)
		{
			List<CellAction> workerLifetimes = m_townCell.WorkerLifetimes;

			// The first lifetime action whose WorkerIndex matches is used; no match returns 0.
			foreach (CellAction action in workerLifetimes)
			{
				if (action.WorkerIndex == workerIndex)
				{
					// Adding 3599 seconds before the integer division rounds a partial hour up
					// when TimePeriod.Hour is 3600, e.g. 5400 seconds gives 8999 / 3600 = 2.
					return (int)(action.TimeRemaining + 3600f - 1f) / TimePeriod.Hour;
				}
			}

			return 0;
		}
	}
}
