/*
 * Tracks the filler models that join neighbouring town cells, plus the particle effects spawned at
 * named marker children of those models. Update runs per cell. It first clears everything for a
 * cell that is no longer a live town. It then places, keeps or removes a filler in each of three
 * directions and swaps that filler's effects between the normal set and the burning set. Destroy
 * tears down every instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	public class TownRendering
	{
		public TownRendering()
		{
		}


		/// <summary>
		/// Destroys every tracked effect and filler instance, skipping nulls, then empties both
		/// maps.
		/// </summary>
		public void Destroy()
		{

			foreach (var kvp in m_effectsLists)
			{
				if (kvp.Value != null)
				{
					for (var mode = 0; mode < 2; mode++)
					{
						for (var direction = 0; direction < 3; direction++)
						{
							if (kvp.Value[mode, direction] != null)
							{
								foreach (var effect in kvp.Value[mode, direction])
								{
									if (effect != null)
									{
										UnityEngine.Object.Destroy(effect);
									}
								}
							}
						}
					}
				}
			}

			m_effectsLists.Clear();


			foreach (var kvp in m_cellFillerModels)
			{
				foreach (var model in kvp.Value.Models)
				{
					if (model != null)
					{
						UnityEngine.Object.Destroy(model);
					}
				}
			}

			m_cellFillerModels.Clear();
		}

		public void Update(ClientGridCell cell)
		{
			// A cell that is no longer a town, or is ruined, loses its fillers and effects first.
			// It may still be processed below if a walled neighbour has fillers.
			if ((!cell.IsTown) || cell.IsRuined)
			{
				if (m_cellFillerModels.ContainsKey(cell))
				{
					DestroyElements(cell);
				}
			}

			// Set when a neighbour has fillers and this cell has a town wall toward it; the loop
			// stops at the first such neighbour.
			var hasAdjacentCellWithModels = false;

			for (var direction = 0; direction < 3; direction++)
			{
				var adjCell = cell.Neighbours[direction];
				if (adjCell != null)
				{
					hasAdjacentCellWithModels |= m_cellFillerModels.ContainsKey(adjCell) && cell.HasTownWall(adjCell);
					if (hasAdjacentCellWithModels)
					{
						break;
					}
				}
			}

			// Refreshes all three directions for a live town cell, a cell that still holds
			// fillers, or a walled neighbour of one; any other cell is left untouched.
			if ((cell.IsTown && (!cell.IsRuined)) || m_cellFillerModels.ContainsKey(cell) || hasAdjacentCellWithModels)
			{
				for (var direction = 0; direction < 3; direction++)
				{
					SetFiller(cell, direction);
				}
			}
		}

		private void DestroyElements(ClientGridCell cell)
		{
			for (var mode = 0; mode < 2; mode++)
			{
				for (var direction = 0; direction < 3; direction++)
				{
					RemoveEffects(cell, direction, (ShowCondition)mode);
				}
			}

			if (m_cellFillerModels.ContainsKey(cell))
			{
				var fillerModels = m_cellFillerModels[cell];
				foreach (var model in fillerModels.Models)
				{
					UnityEngine.Object.Destroy(model);
				}

				m_cellFillerModels.Remove(cell);
			}
		}

		private void SetFiller(ClientGridCell cell, int direction)
		{
			var models = SetModel(cell, direction);

			var adjCell = cell.Neighbours[direction];
			// The burning set is used if this cell is burning, or if the neighbour in this
			// direction is a live town that is burning.
			var showCondition = (cell.IsBeingBurnt || (adjCell != null && adjCell.IsTown && (!adjCell.IsRuined) && adjCell.IsBeingBurnt)) ? ShowCondition.WhenBurning : ShowCondition.None;
			GenerateEffectsFromModelDesc(cell, showCondition, models[direction], direction);
		}

		private GameObject[] SetModel(ClientGridCell cell, int direction)
		{
			// Creates an empty slot set on first use, so a cell reached only through a walled
			// neighbour also gets an entry.
			if (!m_cellFillerModels.ContainsKey(cell))
			{
				m_cellFillerModels.Add(cell, new FillerModels());
			}

			var fillerModel = m_cellFillerModels[cell];
			var models = fillerModel.Models;

			var adjCell = (ClientGridCell)cell.Neighbours[direction];

			var isWalled = cell.HasTownWall(adjCell);
			// A filler belongs here only if both cells are non-base towns with no wall between
			// them; otherwise any existing filler is removed along with its effects.
			if ((!cell.IsNonBaseTown) || adjCell == null || (!adjCell.IsNonBaseTown) || isWalled)
			{
				if (models[direction] != null)
				{
					RemoveFillerModelAndEffects(cell, direction);
				}
			}
			else
			{
				// Fillers are placed only between cells of equal level where neither cell is a
				// harbour. Otherwise an existing filler in this slot is left as it is.
				if ((cell.Level == adjCell.Level) && !cell.IsHarbour && !adjCell.IsHarbour && !cell.HasTownWall(adjCell))
				{
					var isRuined = cell.IsRuined || ((cell.Neighbours[direction] != null) && cell.Neighbours[direction].IsRuined);
					// If either cell is ruined, the ruined town settings are used.
					var townSettings = isRuined ? ClientRealm.TownSettingsRuined : ClientRealm.TownSettings;
					var targetFillerModel = townSettings.GetFillerPrefab((cell.CellType), (adjCell.CellType), direction);
					if (models[direction] != null)
					{
						// Unity names instantiated copies with a "(Clone)" suffix, so a prefix
						// match means the right prefab is already in place and nothing is rebuilt.
						if (models[direction].name.StartsWith(targetFillerModel.name))
							return models;
						RemoveFillerModelAndEffects(cell, direction);
					}
					// The filler sits at the midpoint of the two cell positions, parented to this
					// cell's group node.
					var fillerPos = 0.5f * (cell.Position + adjCell.Position);
					var newModel = UnityEngine.Object.Instantiate(targetFillerModel, fillerPos, UnityEngine.Quaternion.identity);
					newModel.transform.parent = cell.GroupNode;
					models[direction] = newModel;
				}
			}

			return models;
		}

		private void RemoveFillerModelAndEffects(ClientGridCell cell, int direction)
		{
			for (var showMode = 0; showMode < 2; showMode++)
			{
				RemoveEffects(cell, direction, (ShowCondition)showMode);
			}
			UnityEngine.Object.Destroy(m_cellFillerModels[cell].Models[direction]);
			m_cellFillerModels[cell].Models[direction] = null;
		}

		private void RemoveEffects(ClientGridCell cell, int direction, ShowCondition showCondition)
		{
			// Get rid of any previous particle effect instances
			if (m_effectsLists.ContainsKey(cell) && (m_effectsLists[cell][(int)showCondition, direction] != null))
			{
				foreach (var effect in m_effectsLists[cell][(int)showCondition, direction])
				{
					UnityEngine.Object.Destroy(effect);
				}
				m_effectsLists[cell][(int)showCondition, direction] = null;
			}
		}

		private void GenerateEffectsFromModelDesc(ClientGridCell cell, ShowCondition showCondition, UnityEngine.GameObject model, int direction)
		{
			// One list per show condition, indexed by its int value (0 for None, 1 for
			// WhenBurning); only the list matching showCondition gets filled.
			var nodePrefabPairs = new List<KeyValuePair<UnityEngine.GameObject, UnityEngine.GameObject>>[2];
			for (var i = 0; i < 2; i++)
			{
				nodePrefabPairs[i] = new List<KeyValuePair<UnityEngine.GameObject, UnityEngine.GameObject>>();
			}

			if (model != null)
			{
				ChooseRandomEffectsForModelTransforms(model, showCondition, nodePrefabPairs);
			}

			// Switching condition first removes the opposite set. ReplaceMarkersWithEffects leaves
			// an existing set alone, so repeated Updates do not respawn effects.
			if (showCondition == ShowCondition.None)
			{
				RemoveEffects(cell, direction, ShowCondition.WhenBurning);
				if (nodePrefabPairs[0].Count > 0)
				{
					ReplaceMarkersWithEffects(cell, direction, ShowCondition.None, UnityEngine.Vector3.zero, nodePrefabPairs[0]);
				}
			}
			else if (showCondition == ShowCondition.WhenBurning)
			{
				RemoveEffects(cell, direction, ShowCondition.None);
				if (nodePrefabPairs[1].Count > 0)
				{
					ReplaceMarkersWithEffects(cell, direction, ShowCondition.WhenBurning, UnityEngine.Vector3.zero, nodePrefabPairs[1]);
				}
			}
		}

		private void ChooseRandomEffectsForModelTransforms(UnityEngine.GameObject model, ShowCondition showCondition, List<KeyValuePair<UnityEngine.GameObject, UnityEngine.GameObject>>[] nodePrefabPairs)
		{
			// Looks at direct children, inactive ones included, and uses the first descriptor
			// whose name and condition match. One of its prefabs is picked at random; the int
			// Random.Range excludes the upper bound.
			foreach (UnityEngine.Transform child in model.transform)
			{
				foreach (var desc in ClientRealm.ParticleSettings.ParticleEffectsInfo)
				{
					if (desc.Name == child.name && desc.ShowCondition == showCondition)
					{
						var prefab = desc.Prefabs[UnityEngine.Random.Range(0, desc.Prefabs.Length)];
						nodePrefabPairs[(int)showCondition].Add(new KeyValuePair<UnityEngine.GameObject, UnityEngine.GameObject>(child.gameObject, prefab));
						break;
					}
				}
			}
		}

		private void ReplaceMarkersWithEffects(ClientGridCell cell, int direction, ShowCondition showCondition, UnityEngine.Vector3 basePos,
			IEnumerable<KeyValuePair<UnityEngine.GameObject, UnityEngine.GameObject>> nodePrefabPairs)
		{
			// A new cell entry starts as null, and its array is allocated just below.
			if (!m_effectsLists.ContainsKey(cell))
			{
				m_effectsLists.Add(cell, null);
			}
			else if (m_effectsLists[cell][(int)showCondition, direction] != null)
			{
				return;
			}

			if (m_effectsLists[cell] == null)
			{
				// Sized for two conditions by six directions; this class only uses directions 0 to
				// 2.
				m_effectsLists[cell] = new List<UnityEngine.GameObject>[2, 6];
			}

			m_effectsLists[cell][(int)showCondition, direction] = new List<UnityEngine.GameObject>();

			// Create particle effect instances
			foreach (var item in nodePrefabPairs)
			{
				var newNode = UnityEngine.Object.Instantiate(item.Value);
				// The name is reset to the prefab's name so the instance has no "(Clone)" suffix.
				newNode.name = item.Value.name;
				newNode.transform.parent = cell.GroupNode;
				// The marker's world position offset by basePos; both callers pass zero.
				newNode.transform.position = basePos + item.Key.transform.position;
				m_effectsLists[cell][(int)showCondition, direction].Add(newNode);
				// The marker child is hidden once the effect replaces it, so calling this again
				// on the same model still finds its markers.
				item.Key.SetActive(false);
			}
		}

		private class FillerModels
		{
			/// <summary>
			/// One slot per neighbour direction; a slot is null when no filler is placed there.
			/// </summary>
			public readonly UnityEngine.GameObject[] Models = new UnityEngine.GameObject[3];
		}

		private readonly Dictionary<KingdomsRealm.GridCell, List<UnityEngine.GameObject>[,]> m_effectsLists = new Dictionary<KingdomsRealm.GridCell, List<UnityEngine.GameObject>[,]>();
		private readonly Dictionary<KingdomsRealm.GridCell, FillerModels> m_cellFillerModels = new Dictionary<KingdomsRealm.GridCell, FillerModels>();
	}
}
