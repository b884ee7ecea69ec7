/*
 * Resolves the filler prefab placed between two town grid cells from the pair of cell types and a
 * direction, loading it by name from Resources. A constructor picks a slot set of asset names
 * (Ruined, or by season and quality) and a folder path, and SetPrefabs then copies those names
 * into a lookup table indexed by each type's offset from Slums. GetFillerPrefab folds special
 * buildings into Houses, reads the name from the table, and EnsureModel loads and caches the
 * GameObject, so each name is loaded at most once per instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	public class ClientTownLoad
	{
		/// <summary>
		/// Resources folder prefix ending in a slash; asset names are appended to it directly.
		/// </summary>
		readonly string _path;
		readonly OnDemandClientTownSetupSlots _townSetupOnDemand;
		/// <summary>
		/// Cache of loaded prefabs keyed by asset name; a failed load is stored as null and is
		/// never retried.
		/// </summary>
		readonly Dictionary<string, GameObject> _models = new Dictionary<string, GameObject>();

		/// <summary>
		/// Indexed [first type, second type, direction], where enum GetHashCode gives the
		/// underlying value, so the first two sizes are Mansions minus Slums plus one. Houses must
		/// lie between them; for example, with consecutive values each side holds 3 entries.
		/// </summary>
		readonly string[,,] m_prefabs = new string [GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode() + 1, GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode() + 1, 3];

		/// <summary>
		/// Uses the Ruined slot set for any folder; the folder only changes the path, e.g. "Ruins"
		/// gives "Realm/OnDemand/Ruins/".
		/// </summary>
		public ClientTownLoad(string folder)
		{
			_townSetupOnDemand = OnDemandClientTownSetup.Ruined;
			_path = "Realm/OnDemand/" + folder + "/";

			// Must run after the slot set is assigned, since it copies names out of it.
			SetPrefabs();
		}

		public ClientTownLoad(SeasonType season, string qa)
		{
			// Any quality string other than "HQ" selects the LQ sets, but qa itself still forms
			// the path.
			if (qa == "HQ")
			{
				// A season value not listed in a switch leaves the slot set at its default value.
				switch (season)
				{
					case SeasonType.Autumn:
						_townSetupOnDemand = OnDemandClientTownSetup.AutumnHQ;
						break;
					case SeasonType.Spring:
						_townSetupOnDemand = OnDemandClientTownSetup.SpringHQ;
						break;
					case SeasonType.Summer:
						_townSetupOnDemand = OnDemandClientTownSetup.SummerHQ;
						break;
					case SeasonType.Winter:
						_townSetupOnDemand = OnDemandClientTownSetup.WinterHQ;
						break;
				}
			}
			else
			{
				switch (season)
				{
					case SeasonType.Autumn:
						_townSetupOnDemand = OnDemandClientTownSetup.AutumnLQ;
						break;
					case SeasonType.Spring:
						_townSetupOnDemand = OnDemandClientTownSetup.SpringLQ;
						break;
					case SeasonType.Summer:
						_townSetupOnDemand = OnDemandClientTownSetup.SummerLQ;
						break;
					case SeasonType.Winter:
						_townSetupOnDemand = OnDemandClientTownSetup.WinterLQ;
						break;
				}
			}

			// For example, "LQ" with Winter gives "Realm/OnDemand/LQ/Winter/", since the enum is
			// turned into its name.
			_path = "Realm/OnDemand/" + qa + "/" + season + "/";

			SetPrefabs();
		}

		/// <summary>
		/// Direction must be 0, 1 or 2, matching the WE, SWNE and NWSE slots, and both folded types
		/// must lie in Slums..Mansions, because anything else indexes outside the table and throws.
		/// </summary>
		public GameObject GetFillerPrefab(GridCellType type1, GridCellType type2, int direction)
		{
			type1 = GetFillerType(type1);
			type2 = GetFillerType(type2);

			// For example, Tavern beside Mansions with direction 1 folds to Houses and Mansions
			// and reads the HousesMansionsSWNE name.
			return EnsureModel(m_prefabs[type1.GetHashCode() - GridCellType.Slums.GetHashCode(), type2.GetHashCode() - GridCellType.Slums.GetHashCode(), direction]);
		}

		/// <summary>
		/// Mixed pairs are written to both [a,b] and [b,a], so the order of the two arguments does
		/// not matter; Slums with Mansions gets no entry and stays null.
		/// </summary>
		void SetPrefabs()
		{
			m_prefabs[GridCellType.Slums.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Slums.GetHashCode() - GridCellType.Slums.GetHashCode(), 0] = _townSetupOnDemand.SlumsSlumsWE;
			m_prefabs[GridCellType.Slums.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Slums.GetHashCode() - GridCellType.Slums.GetHashCode(), 1] = _townSetupOnDemand.SlumsSlumsSWNE;
			m_prefabs[GridCellType.Slums.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Slums.GetHashCode() - GridCellType.Slums.GetHashCode(), 2] = _townSetupOnDemand.SlumsSlumsNWSE;

			// Chained assignment stores the same name under both orders of the pair.
			m_prefabs[GridCellType.Slums.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), 0] =
			m_prefabs[GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Slums.GetHashCode() - GridCellType.Slums.GetHashCode(), 0] = _townSetupOnDemand.SlumsHousesWE;

			m_prefabs[GridCellType.Slums.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), 1] =
			m_prefabs[GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Slums.GetHashCode() - GridCellType.Slums.GetHashCode(), 1] = _townSetupOnDemand.SlumsHousesSWNE;
			m_prefabs[GridCellType.Slums.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), 2] =
			m_prefabs[GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Slums.GetHashCode() - GridCellType.Slums.GetHashCode(), 2] = _townSetupOnDemand.SlumsHousesNWSE;

			m_prefabs[GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), 0] = _townSetupOnDemand.HousesHousesWE;
			m_prefabs[GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), 1] = _townSetupOnDemand.HousesHousesSWNE;
			m_prefabs[GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), 2] = _townSetupOnDemand.HousesHousesNWSE;

			m_prefabs[GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode(), 0] =
			m_prefabs[GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), 0] = _townSetupOnDemand.HousesMansionsWE;

			m_prefabs[GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode(), 1] =
			m_prefabs[GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), 1] = _townSetupOnDemand.HousesMansionsSWNE;
			m_prefabs[GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode(), 2] =
			m_prefabs[GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Houses.GetHashCode() - GridCellType.Slums.GetHashCode(), 2] = _townSetupOnDemand.HousesMansionsNWSE;

			m_prefabs[GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode(), 0] = _townSetupOnDemand.MansionsMansionsWE;
			m_prefabs[GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode(), 1] = _townSetupOnDemand.MansionsMansionsSWNE;
			m_prefabs[GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode(), GridCellType.Mansions.GetHashCode() - GridCellType.Slums.GetHashCode(), 2] = _townSetupOnDemand.MansionsMansionsNWSE;
		}

		/// <summary>
		/// Special buildings count as Houses for filler purposes; every other type passes through
		/// unchanged.
		/// </summary>
		GridCellType GetFillerType(GridCellType type)
		{
			switch (type)
			{
				case GridCellType.Tavern:
				case GridCellType.Church:
				case GridCellType.Market:
				case GridCellType.Blacksmith:
				case GridCellType.Barracks:
				case GridCellType.ArcheryRange:
				case GridCellType.Stables:
				case GridCellType.KnightsQuarters:
				case GridCellType.Workshop:
					return GridCellType.Houses;
			}

			return type;
		}

		/// <summary>
		/// Loads on the first request for a name, and later calls return the cached result,
		/// including a null when no asset exists at that path.
		/// </summary>
		GameObject EnsureModel(string name)
		{
			if (!_models.ContainsKey(name))
				return _models[name] = Resources.Load(_path + name) as GameObject;
			return _models[name];
		}
	}
}
