using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;

/// <summary>
/// A raider or invader army event reported by the realm server, shown to the player one at a time
/// by the RaidersInvadersPanel.
/// </summary>
public class RaiderInvaderEvent
{
	public RaiderInvaderEvent(RaiderInvaderEventType eventType, bool isRaider, GridCell gridCell, string armyName, int lootPercent)
	{
		EventType = eventType;
		IsRaider = isRaider;
		GridCell = gridCell;
		ArmyName = armyName;
		LootPercent = lootPercent;
	}

	public RaiderInvaderEventType EventType { get; private set; }

	/// <summary>
	/// True for raiders, false for invaders.
	/// </summary>
	public bool IsRaider { get; private set; }

	/// <summary>
	/// The army's camp cell; null when the cell is outside the grid.
	/// </summary>
	public GridCell GridCell { get; private set; }

	/// <summary>
	/// The localisation key of the army's name.
	/// </summary>
	public string ArmyName { get; private set; }

	/// <summary>
	/// The percentage of the player's resources the army takes if it is left to loot.
	/// </summary>
	public int LootPercent { get; private set; }

	/// <summary>
	/// Format: an event count, then for each event its type name, raider flag, cell X and Y, army
	/// name and loot percent; a CompletesLooting event is followed by the seven loot amounts in
	/// ConstructionCost order.
	/// </summary>
	public static List<RaiderInvaderEvent> DeserializeEvents(RealmState realmState, TextReader reader)
	{
		var events = new List<RaiderInvaderEvent>();
		int count = int.Parse(ParsingHelpers.ReadWord(reader));
		for (int i = 0; i < count; ++i)
		{
			var eventType = (RaiderInvaderEventType)Enum.Parse(typeof(RaiderInvaderEventType), ParsingHelpers.ReadWord(reader));
			bool isRaider = bool.Parse(ParsingHelpers.ReadWord(reader));
			int x = int.Parse(ParsingHelpers.ReadWord(reader));
			int y = int.Parse(ParsingHelpers.ReadWord(reader));
			string armyName = ParsingHelpers.ReadWord(reader);
			int lootPercent = int.Parse(ParsingHelpers.ReadWord(reader));
			GridCell cell = realmState.HexGrid.GetCell(x, y);

			if (eventType == RaiderInvaderEventType.CompletesLooting)
			{
				events.Add(new RaiderInvaderCompleteLootingEvent(isRaider, cell, armyName, lootPercent, new ConstructionCost(reader)));
			}
			else
			{
				events.Add(new RaiderInvaderEvent(eventType, isRaider, cell, armyName, lootPercent));
			}
		}
		return events;
	}
}
