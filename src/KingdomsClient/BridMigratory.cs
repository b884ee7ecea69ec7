/*
 * Animates one flock of migrating birds that waits a random delay and then crosses the level once
 * in a V formation drawn as sprites. Update moves a normalized timer m_time from 0 to 1 for the
 * current state. In Idle the timer only counts down, and when it passes 1, SetFlying calls Create
 * to pick a straight route across the camera limits and build the formation offsets. While Flying,
 * every frame redraws each bird along the route, and Update returns true once the crossing is
 * complete.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	internal class BridMigratory
	{
		private enum States
		{
			Idle,
			Flying
		}

		/// <summary>
		/// Half-length of the first route through the chosen center; endpoints this far out are
		/// pulled back onto the level bounds by Limit.
		/// </summary>
		private const float Length = 2000;

		private readonly RealmCamera m_camera;

		private States m_state;
		/// <summary>
		/// Progress through the current state as a fraction of m_totalTimeState, so a value of 1
		/// means the state's duration has elapsed.
		/// </summary>
		private float m_time;
		private float m_totalTimeState;

		private Vector3 m_pos;
		private Vector3 m_posTarget;
		private float m_ang;
		private float m_angInit;
		/// <summary>
		/// Horizontal unit vector across the flight direction, used for each bird's sideways sway
		/// in Flying.
		/// </summary>
		private Vector3 m_cross;

		private string m_model;

		private float m_high;

		/// <summary>
		/// Per-bird offsets from the flock's lead position; Create fills it and SetIdle empties it.
		/// </summary>
		private readonly List<Vector3> m_formation = new List<Vector3>();

		public BridMigratory(RealmCamera camera, float ang, string model)
		{
			m_camera = camera;
			SetIdle();
			m_angInit = ang;
			m_model = model;

			// Altitude is an integer drawn from the configured range; Random.Range with int
			// arguments never returns the upper value.
			m_high = Random.Range((int)ClientRealm.ClientCreaturesMiscSettings.MigrationHighMinMax.x, (int)ClientRealm.ClientCreaturesMiscSettings.MigrationHighMinMax.y);
		}

		public bool Update()
		{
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
					Flying();
					if (m_time > 1)
					{
						// This is returned on every call after the crossing ends, because the
						// state stays Flying, so the owner decides when to drop the flock.
						return true;
					}
				}
				break;
			}
			return false;
		}

		private void Flying()
		{
			var clientRealm = Client.Instance.ActiveComponent as ClientRealm;
			var clientSprites = clientRealm.ClientSpritesAnimals;
			var scale = ClientRealm.ClientCreaturesMiscSettings.MigrationScale;

			// The leader moves linearly from m_pos to m_posTarget as m_time goes from 0 to 1,
			// lifted by the fixed altitude.
			var pos = Vector3.Lerp(m_pos, m_posTarget, m_time) + Vector3.up * m_high;
			foreach (var birdPos in m_formation)
			{
				// The phase comes from the bird's own offset, so birds flap and sway out of step
				// with each other.
				var animationSpeed = birdPos.x + birdPos.z + Time.time;
				var len = Mathf.Repeat(birdPos.x + birdPos.z, 1.0f);
				// Each bird swings up to 2 units (times scale) along m_cross, and its size is
				// (2.25 + len ± 0.25) times scale, with len in [0, 1).
				clientSprites.Add(Color.white, Color.white, pos + birdPos + m_cross * (2 * Mathf.Sin(animationSpeed)) * scale, m_ang, m_model, "flap", animationSpeed, (2.25f + len + Mathf.Sin(len + Time.time) * 0.25f)*scale, false);
			}
		}

		private void SetIdle()
		{
			m_state = States.Idle;
			m_totalTimeState = Random.Range(ClientRealm.ClientCreaturesMiscSettings.MigrationDelayMinMax.x, ClientRealm.ClientCreaturesMiscSettings.MigrationDelayMinMax.y);
			m_time = 0;

			m_formation.Clear();
		}

		private void SetFlying()
		{
			m_state = States.Flying;
			Create();
            
			// Duration is set so the flock moves at 12.5 units per second; for example, a 500-unit
			// route takes 40 seconds.
			m_totalTimeState = (m_pos - m_posTarget).magnitude / 12.5f;
			m_time = 0;
			// Yaw in degrees of the travel direction, passed to every sprite as its facing.
			m_ang = Quaternion.LookRotation((m_posTarget - m_pos).normalized).eulerAngles.y;
		}

		private void CreatePoint(Vector3 pos)
		{
			// Each bird gets up to ±1 unit of horizontal jitter on x and z.
			m_formation.Add(pos + new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f)));
		}

		private void CreateLine(Vector3 dir)
		{
			// Points sit 10, 20, 30 and so on units along dir; the bound is drawn again on each
			// loop test, between 1 and 9.
			for (int i = 0; i < Random.Range(1, 10); i++)
			{
				CreatePoint(dir * (i + 1) * 10);
			}
		}

		private void Limit(Bounds limits, Vector3 center, Vector3 dir, ref Vector3 pos)
		{
			// Pulls pos back along dir onto whichever x or z boundary it crosses, keeping its
			// direction from center. For example, with center.x = 0, limits.min.x = -100 and pos.x
			// = -300 along -x, distOut = 200 and distIn = 100, so the distance is scaled to one
			// third and pos lands at x = -100.
			var magn = (pos - center).magnitude;
			if (pos.x < limits.min.x)
			{
				var distOut = limits.min.x - pos.x;
				var distIn = center.x - limits.min.x;
				pos = center + dir * magn * (distIn / (distOut + distIn));
			}
			else if (pos.x > limits.max.x)
			{
				var distOut = pos.x - limits.max.x;
				var distIn = limits.max.x - center.x;
				pos = center + dir * magn * (distIn / (distOut + distIn));
			}
			// Recomputed because the x clamp may already have shortened the vector before the z
			// test.
			magn = (pos - center).magnitude;
			if (pos.z < limits.min.z)
			{
				var distOut = limits.min.z - pos.z;
				var distIn = center.z - limits.min.z;
				pos = center + dir * magn * (distIn / (distOut + distIn));
			}
			else if (pos.z > limits.max.z)
			{
				var distOut = pos.z - limits.max.z;
				var distIn = limits.max.z - center.z;
				pos = center + dir * magn * (distIn / (distOut + distIn));
			}
		}

		private void Create()
		{
			var levelBounds = m_camera.GetLimits();
			var center = Vector3.zero;
			// The route center is drawn from the middle 90% of the level, so it does not sit on an
			// edge.
			var innerBounds = new Bounds(levelBounds.center, levelBounds.size * 0.9f);
			
			center.x = Random.Range(innerBounds.min.x, innerBounds.max.x);
			center.z = Random.Range(innerBounds.min.z, innerBounds.max.z);

			var ang = m_angInit;

			// m_angInit is in radians; for example, π/2 gives dir = (1, 0, 0).
			var dir = new Vector3(Mathf.Sin(ang), 0, Mathf.Cos(ang)).normalized;
			var in1 = center + dir * Length;
			var in2 = center - dir * Length;
			
			// Extends the lower z limit by 100 units before clamping, so routes heading that way
			// end beyond the level's edge.
			levelBounds.min -= Vector3.forward * 100;
			Limit(levelBounds, center, dir, ref in1);
			Limit(levelBounds, center, -dir, ref in2);

			// dirz is the travel direction from in1 to in2, and dirx lies horizontally across it.
			var dirz = (in2 - in1).normalized;
			var dirx = Vector3.Cross(dirz, Vector3.up);

			CreatePoint(Vector3.zero);
			// The two lines trail behind the leader at 45 degrees to either side, forming the V.
			CreateLine(-(dirz + dirx).normalized);
			CreateLine(-(dirz - dirx).normalized);
			m_cross = dirx;
			m_pos = in1;
			m_posTarget = in2;
		}

		private void CreateRandom()
		{
			// Builds a route between two random points on opposite edges of the camera limits,
			// either the z edges or the x edges, then makes the same V formation.
			var in1 = Vector3.zero;
			var in2 = Vector3.zero;

			var levelLimits = m_camera.GetLimits();
			if (Random.Range(0, 2) == 0)
			{
				in1.x = Random.Range(levelLimits.min.x, levelLimits.max.x);
				in2.x = Random.Range(levelLimits.min.x, levelLimits.max.x);
				if (Random.Range(0, 2) == 0)
				{
					in1.z = levelLimits.min.z;
					in2.z = levelLimits.max.z;
				}
				else
				{
					in1.z = levelLimits.max.z;
					in2.z = levelLimits.min.z;
				}
			}
			else
			{
				in1.z = Random.Range(levelLimits.min.z, levelLimits.max.z);
				in2.z = Random.Range(levelLimits.min.z, levelLimits.max.z);
				if (Random.Range(0, 2) == 0)
				{
					in1.x = levelLimits.min.x;
					in2.x = levelLimits.max.x;
				}
				else
				{
					in1.x = levelLimits.max.x;
					in2.x = levelLimits.min.x;
				}
			}

			var dirz = (in2 - in1).normalized;
			var dirx = Vector3.Cross(dirz, Vector3.up);

			CreatePoint(Vector3.zero);
			CreateLine(-(dirz + dirx).normalized);
			CreateLine(-(dirz - dirx).normalized);
			m_cross = dirx;
			m_pos = in1;
			m_posTarget = in2;
		}
	}
}
