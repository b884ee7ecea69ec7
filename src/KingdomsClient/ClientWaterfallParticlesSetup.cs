/*
 * Spawns waterfall particles by matching reference objects to the waterfall's name and choosing a
 * level child by the cell's water count. It then clones the particle prefab at each of that
 * level's child positions, parents the clone to the waterfall and sets it to the water height.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class ClientWaterfallParticlesSetup : MonoBehaviour
	{
		public GameObject WaterfallParticle;

		public GameObject[] WaterfallParticlesRef;

		/// <summary>
		/// Recursively fast-forwards every ParticleSystem in the hierarchy by the given seconds and
		/// starts playback, so new clones begin already mid-flow.
		/// </summary>
		void AvanceParticleTime(GameObject go, float time)
		{
			var ps = go.GetComponent<ParticleSystem>();
			if (ps != null)
			{
				ps.Simulate(time);
				ps.Play();
			}
			for (int i = 0; i < go.transform.childCount; i++)
			{
				AvanceParticleTime(go.transform.GetChild(i).gameObject, time);
			}
		}

		public void SetParticle(GameObject waterfall, ClientGridCell cell, float waterHeight)
		{
			foreach (GameObject WaterfallParticlesRe in WaterfallParticlesRef)
			{
				// Drops "RE_particle" and one more character, so "RE_particle_outer" yields
				// "outer".
				string name = WaterfallParticlesRe.name.Substring("RE_particle".Length + 1);
				if (waterfall.name.Contains(name))
				{
					Transform trans;
					// Counts 1 to 4 pick the matching level; 0, negative values and anything above
					// 4 fall back to level 5.
					switch (cell.WaterCount)
					{
						case 1:
							trans = WaterfallParticlesRe.transform.FindChild("RE_water_lv01");
							break;
						case 2:
							trans = WaterfallParticlesRe.transform.FindChild("RE_water_lv02");
							break;
						case 3:
							trans = WaterfallParticlesRe.transform.FindChild("RE_water_lv03");
							break;
						case 4:
							trans = WaterfallParticlesRe.transform.FindChild("RE_water_lv04");
							break;
						default:
							trans = WaterfallParticlesRe.transform.FindChild("RE_water_lv05");
							break;
					}
					if (trans)
					{
						for (int i = 0; i < trans.childCount; i++)
						{
							var particles = Instantiate(WaterfallParticle);
							AvanceParticleTime(particles, 1f);
							particles.transform.parent = waterfall.transform;
							// The local position is taken from the reference child, and then only
							// the world Y is replaced with waterHeight.
							particles.transform.localPosition = trans.GetChild(i).localPosition;
							particles.transform.position =
								new Vector3(particles.transform.position.x, waterHeight, particles.transform.position.z);
						}
					}
				}
			}
		}
	}
}
