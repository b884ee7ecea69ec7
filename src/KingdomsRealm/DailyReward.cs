/*
 * Groups one day's resource rewards with an awarded flag. Serializes as the flag, the item count,
 * and then a resource-and-amount pair for each item, all as space-separated words.
 */
using System.Collections.Generic;

namespace KingdomsRealm
{
	public class DailyRewards
	{
		private readonly List<DailyReward> m_items = new List<DailyReward>();

		public DailyRewards(int day, List<DailyReward> rewardItems, bool awarded)
		{
			Day = day;
			Awarded = awarded;
			// The caller's list is stored by reference and replaces the empty initial list, so
			// later changes to it show through Items.
			m_items = rewardItems;
		}

		public bool Awarded { get; set; }

		public int Day { get; private set; }

		public List<DailyReward> Items
		{
			get { return m_items; }
		}

		public string Serialize()
		{
			// Day is not written; only the flag, the count and the items are.
			string data = Awarded + " " + Items.Count + " ";
			for (int i = 0; i < Items.Count; i++) data += Items[i].Serialize();
			return data;
		}
	}

	public class DailyReward
	{
		public DailyReward(ResourceType resource, int amount)
		{
			Amount = amount;
			Resource = resource;
		}

		public int Amount { get; private set; }

		public ResourceType Resource { get; private set; }

		public string Serialize()
		{
			// The trailing space keeps pairs separate when DailyRewards joins them.
			return Resource + " " + Amount + " ";
		}
	}
}
