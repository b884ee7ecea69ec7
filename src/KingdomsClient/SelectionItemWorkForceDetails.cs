/*
 * Holds the free ordinary and skilled worker counts shown for a selection, fixed at construction.
 */
namespace KingdomsClient
{
	public class SelectionItemWorkForceDetails
	{
		public SelectionItemWorkForceDetails(int freeWorkers, int freeSkilledWorkers)
		{
			FreeWorkers = freeWorkers;
			FreeSkilledWorkers = freeSkilledWorkers;
		}

		public int FreeWorkers { get; private set; }
		public int FreeSkilledWorkers { get; private set; }
	}
}
