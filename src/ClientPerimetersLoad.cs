/*
 * Resolves perimeter pieces such as slope walls, town walls, gatehouses and barricades to prefabs
 * loaded from Resources under a season- and quality-specific folder. The constructor picks one
 * slot set of prefab names and the folder prefix. GetPerimeterModel and GetPerimeterJointPrefab
 * map a type to a name in that slot set, and both go through GetModel, which loads each name once
 * and caches it. Variation choices are seeded, so a given seed always yields the same piece.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;
using Random = System.Random;

public class ClientPerimetersLoad
{
	private readonly string m_modelsPath;
	private readonly KingdomsClient.OnDemandClientPerimetersSetupSlots m_perimetersSetupOnDemand;
	/// <summary>
	/// Caches Resources.Load results by prefab name, null results included, so each name is loaded
	/// at most once per instance.
	/// </summary>
	private readonly Dictionary<string, GameObject> m_models = new Dictionary<string, GameObject>();

	public ClientPerimetersLoad(SeasonType season, string qualityString)
	{
		// Any quality other than exactly "HQ" selects the low-quality slots, and every non-Winter
		// season shares the Other slots.
		m_perimetersSetupOnDemand = qualityString == "HQ" 
			? (season == SeasonType.Winter ? KingdomsClient.OnDemandClientPerimetersSetup.WinterHQ : KingdomsClient.OnDemandClientPerimetersSetup.OtherHQ)
			: (season == SeasonType.Winter ? KingdomsClient.OnDemandClientPerimetersSetup.WinterLQ : KingdomsClient.OnDemandClientPerimetersSetup.OtherLQ);

		// The folder uses the raw quality string and season name, e.g. "HQ" and Winter give
		// Realm/OnDemand/HQ/Winter/.
		m_modelsPath = "Realm/OnDemand/" + qualityString + "/" + season + "/";
	}

	/// <summary>
	/// Returns a new instance rotated for its direction, which the caller then owns, or null when
	/// the type has no prefab name or the prefab cannot be loaded.
	/// </summary>
	public GameObject GetPerimeterModel(KingdomsClient.PerimeterType type, int direction, uint useed = 0, bool randomize = true)
	{
		//default to the "no random shaper"
		int variationNumber = 0;
		int seed = (int)useed;

		//get the string for the required prefab from the correct perimeter setup
		string requiredPrefab = null;

		// Each direction step turns 60 degrees the opposite way, e.g. direction 2 gives -120.
		float angle = -direction * 60;
		// Variation needs a non-zero seed, the caller's consent, and a first draw of 1 from
		// Next(0, 2). Each new Random(seed) repeats the same sequence, so a seed's outcome never
		// changes.
		randomize = seed != 0 && randomize && (new Random(seed).Next(0, 2) > 0);
		switch (type)
		{
			case KingdomsClient.PerimeterType.SlopeWallCastle:
				requiredPrefab = m_perimetersSetupOnDemand.SlopeWallCastle;
				break;
			case KingdomsClient.PerimeterType.SlopeWallHarbour:
				requiredPrefab = m_perimetersSetupOnDemand.SlopeWallHarbour;
				break;
			case KingdomsClient.PerimeterType.SlopeWallBridge:
				requiredPrefab = m_perimetersSetupOnDemand.SlopeWallBridge;
				break;
			case KingdomsClient.PerimeterType.SlopeWallRiver:
				requiredPrefab = m_perimetersSetupOnDemand.SlopeWallRiver;
				break;
			case KingdomsClient.PerimeterType.SlopeWallGeneric:
				{
					if (randomize)
					{
						// Next(1, Length) skips index 0, the default piece. The modulo matters
						// only for a one-element array, where Next(1, 1) returns 1 and 1 % 1 gives
						// 0.
						variationNumber = new Random(seed).Next(1, m_perimetersSetupOnDemand.SlopeVariationsE.Length) % m_perimetersSetupOnDemand.SlopeVariationsE.Length;
					}
					requiredPrefab = m_perimetersSetupOnDemand.SlopeVariationsE[variationNumber];
					break;
				}
			case KingdomsClient.PerimeterType.InnerWall:
				{
					if (randomize)
					{
						variationNumber = new Random(seed).Next(1, m_perimetersSetupOnDemand.InnerWallVariationsE.Length) % m_perimetersSetupOnDemand.InnerWallVariationsE.Length;
					}
					requiredPrefab = m_perimetersSetupOnDemand.InnerWallVariationsE[variationNumber];
					break;
				}
			case KingdomsClient.PerimeterType.OuterWall:
				{
					if (randomize)
					{
						variationNumber = new Random(seed).Next(1, m_perimetersSetupOnDemand.OuterWallVariationsE.Length) % m_perimetersSetupOnDemand.OuterWallVariationsE.Length;
					}
					requiredPrefab = m_perimetersSetupOnDemand.OuterWallVariationsE[variationNumber];
					break;
				}
			case KingdomsClient.PerimeterType.GatehouseWall:
				{
					requiredPrefab = m_perimetersSetupOnDemand.GatehouseWall;
					// Gatehouse prefabs get an extra quarter turn on top of the direction angle.
					angle += 90;
					break;
				}
			case KingdomsClient.PerimeterType.BarricadeWall:
				{
					if (randomize)
					{
						// Unlike the wall cases, this draw can land on index 0, so a randomized
						// barricade may still be the first variant.
						variationNumber = new Random(seed).Next() % m_perimetersSetupOnDemand.BarricadeVariationsE.Length;
					}
					requiredPrefab = m_perimetersSetupOnDemand.BarricadeVariationsE[variationNumber];
					break;
				}
		}

		// An unhandled type leaves the name null, which GetModel turns into a null result.
		GameObject reqRefab = GetModel(requiredPrefab);
		if (reqRefab == null)
			return null;

		GameObject go = GameObject.Instantiate(reqRefab);
		go.transform.Rotate(Vector3.up, angle);
		return go;
	}

	/// <summary>
	/// Returns the cached prefab itself rather than a new instance, so callers must instantiate it;
	/// unhandled joint types give null.
	/// </summary>
	public GameObject GetPerimeterJointPrefab(KingdomsClient.PerimeterJointType jointType, int seed = 0)
	{
		switch (jointType)
		{
			case KingdomsClient.PerimeterJointType.SlopeInsideAngle:
				return GetModel(m_perimetersSetupOnDemand.SlopeJoinTier1NWInverted);
			case KingdomsClient.PerimeterJointType.SlopeOutsideAngle:
				return GetModel(m_perimetersSetupOnDemand.SlopeJoinTier1NW);

			case KingdomsClient.PerimeterJointType.TownWallInner:
				return GetModel(m_perimetersSetupOnDemand.InnerWallJoinTier1NW);
			case KingdomsClient.PerimeterJointType.TownWallOuter:
				return GetModel(m_perimetersSetupOnDemand.OuterWallJoinTier1NW);

			case KingdomsClient.PerimeterJointType.BarricadeFlag:
				// Next() % 5 gives 0 to 4, and any index past the end of BarricadeJoins gives
				// null. For example, with three joins, draws of 3 or 4 produce no flag.
				int variationNumber = new Random(seed).Next() % 5;
				return variationNumber < m_perimetersSetupOnDemand.BarricadeJoins.Length 
					? GetModel(m_perimetersSetupOnDemand.BarricadeJoins[variationNumber]) : (GameObject)null;
		}
		return null;
	}

	private GameObject GetModel(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;

		if (!m_models.ContainsKey(name))			
			m_models[name] = Resources.Load(m_modelsPath + name) as GameObject;			

		return m_models[name];

	}

}
