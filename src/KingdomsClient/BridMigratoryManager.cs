/*
 * Schedules waves of migrating bird flocks. After a random idle wait, it spawns several
 * BridMigratory flocks that share one heading and updates them every frame while Flying. Once
 * every flock reports its crossing complete, it returns to Idle and drops them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	internal class BridMigratoryManager
	{
		private enum States
		{
			Idle,
			Flying
		}

		private readonly RealmCamera m_camera;

		private States m_state;
		private float m_time;
		private float m_totalTimeState;

		private ClientRealmState m_clientRealm;

		private List<BridMigratory> m_birds = new List<BridMigratory>();

		public BridMigratoryManager(ClientRealmState clientRealm, RealmCamera camera)
		{
			m_camera = camera;
			m_clientRealm = clientRealm;
			SetIdle();
		}

		public void Update()
		{
			int numOpenRegions = 0;
			for (int i = 0; i < m_clientRealm.ClientRegionGrid.OpenRegions.Count; i++)
			{
				if (m_clientRealm.ClientRegionGrid.OpenRegions[i])
				{
					numOpenRegions++;
				}
			}

			m_time += Time.deltaTime / m_totalTimeState;

			switch (m_state)
			{
				case States.Idle:
				{
				    if (m_time > 1)
				    {
				        SetFlying();
				    }
				}
				break; 
			    
				case States.Flying:
				{
					// IsFlying both advances every flock and reports true only when all of them
					// have finished.
					if (IsFlying())
					{
						SetIdle();
					}
				}
				break;
			}
		}

		private bool IsFlying()
		{
			int numDone = 0;
			foreach (var bird in m_birds)
			{
				if (bird.Update())
				{
					numDone++;
				}
			}
			// With no flocks this is true at once, so the manager goes straight back to Idle.
			return (numDone == m_birds.Count);
		}

		private void SetIdle()
		{
			m_state = States.Idle;
			// Integer wait of 0 to 4 seconds; int Random.Range excludes the upper value.
			m_totalTimeState = Random.Range(0, 5);
			m_time = 0;

			m_birds.Clear();
		}

		private void SetFlying()
		{
			m_state = States.Flying;

			// The heading is 90, 150, 210, 270 or 330 degrees, converted to radians, and shared by
			// every flock of the wave.
			var ang = (90 + Random.Range(0, 5)*60) * Mathf.Deg2Rad;
			for (int i = 0, n = Random.Range((int)ClientRealm.ClientCreaturesMiscSettings.MigrationGroupsMinMax.x, (int)ClientRealm.ClientCreaturesMiscSettings.MigrationGroupsMinMax.y); i < n; i++)
			{
				// Each flock picks its sprite model at random from the configured list.
				var model = Random.Range(0, ClientRealm.ClientCreaturesMiscSettings.MigrationModels.Count);
				var bird = new BridMigratory(m_camera, ang, ClientRealm.ClientCreaturesMiscSettings.MigrationModels[model]);
				m_birds.Add(bird);
			}
		}
	}
}
