/*
 * Models one projectile flying from a start position to a point or a soldier, timed in whole
 * simulation timesteps. The constructor works out the arrival timestep from distance and the
 * configured projectile speed. Update is then called each timestep; once arrival is reached it
 * applies the hit unless the shot is a miss, calls Destroy to notify any firing artillery and
 * returns false. Progress gives a 0-to-1 flight fraction, and GetTimelineInfo snapshots the state.
 */
namespace KingdomsBattle
{
	public class ProjectileModel
	{
		public struct ModelState
		{
			public int ID;
			public ProjectileType Type;
			public bool Miss;
			public bool ScoutBonus;
			public Vector2D FromPosition;
			public ArtilleryModel FromArtillery;
			public SoldierModel FromSoldier;
			public SoldierModel ToSoldier;
			public Vector2D ToPosition;
			public int StartTimestep;
			public int EndTimestep;
			public int VolleyID;
		}

		public ModelState CurrentState;

		private readonly BattlefieldModel m_battlefield;

		public ProjectileModel(
			BattlefieldModel battlefield, 
			int ID,
			ProjectileType type, 
			Vector2D fromPosition,
			ArtilleryModel fromArtillery,
			Vector2D toPosition,
			int volleyID,
			bool miss = false,
			bool scoutBonus = false
		) : this(battlefield, ID, type, fromPosition, fromArtillery, toPosition, null, null, volleyID, miss, scoutBonus) { }

		/// <summary>
		/// Aims at the soldier's position at firing time, and the hit is later delivered to that
		/// soldier.
		/// </summary>
		public ProjectileModel(
			BattlefieldModel battlefield, 
			int ID,
			ProjectileType type, 
			Vector2D fromPosition,
			ArtilleryModel fromArtillery,
			SoldierModel toSoldier,
			SoldierModel fromSoldier,
			int volleyID,
			bool miss = false,
			bool scoutBonus = false
		) : this(battlefield, ID, type, fromPosition, fromArtillery, toSoldier.Position, toSoldier, fromSoldier, volleyID, miss, scoutBonus) { }

		private ProjectileModel(
			BattlefieldModel battlefield,
			int id,
			ProjectileType type,
			Vector2D fromPosition,
			ArtilleryModel fromArtillery,
			Vector2D toPosition,
			SoldierModel toSoldier,
			SoldierModel fromSoldier,
			int volleyID,
			bool miss,
			bool scoutBonus
		)
		{    
			m_battlefield = battlefield;
			Fixed32 distance = (toPosition - fromPosition).Magnitude;
			BattleSimulationRangeSetup rangeSettings = battlefield.Simulation.RangeSettings;
			Fixed32 speed = (Fixed32)rangeSettings.GetProjectileSpeed(type);
			Fixed32 time = distance/ speed;
			int currentTimestep = battlefield.Simulation.TimestepIndex;
			// Travel time is rounded up to whole timesteps: 30 units at speed 15 take 2 seconds,
			// so at 30 timesteps per second a shot fired at timestep 100 ends at 160.
			int endTimestep = currentTimestep + Fixed32.CeilToInt(time * (Fixed32)battlefield.Simulation.GlobalSettings.TimestepsPerSecond);

			// MP-2687, the estimated Ballista hit time was such that projectiles come down at in batches very bunched together positions but with no overlap. 
			// Plan is to wait a very small amount dependant upon position when having worked out the endTimestep to spread projectiles out slightly
			if (type == ProjectileType.BallistaBolt)
			{
				// Ballista bolts get a small extra wait from their start position. |x| × |y| is
				// truncated to an int, reduced modulo endTimestep and integer-divided by 100, so
				// the delay stays under endTimestep / 100. A product of 1350 with endTimestep 460
				// leaves 430 and adds 4 timesteps.
				float productOfFromPos = (float)(Fixed32.Abs(fromPosition.x) * Fixed32.Abs(fromPosition.y));
				int productFloorValue = (int)productOfFromPos;//chop off the decimal that the fixed32 hold for us
				int waitTimestepToCreateGap = productFloorValue % endTimestep;
				int waitTimestepToCreateGapInSeconds100s = waitTimestepToCreateGap / 100;
				endTimestep += waitTimestepToCreateGapInSeconds100s;
			}
			CurrentState = new ModelState
			{
				ID = id,
				Type = type,
				Miss = miss,
				ScoutBonus = scoutBonus,
				FromPosition = fromPosition,
				FromArtillery = fromArtillery,
				FromSoldier = fromSoldier,
				ToSoldier = toSoldier,
				ToPosition = toPosition,
				StartTimestep = currentTimestep,
				EndTimestep = endTimestep,
				VolleyID = volleyID
			};
		}

		public int ID { get { return CurrentState.ID; } }

        // startDelay: used to allow for an extra delay in the view layer (eg ballista target ghost delays).
        public Fixed32 Progress(Fixed32 startDelay)
        {
            // Progress goes from 0.0 to 1.0 in the model. 
            Fixed32 realStartTimestep = (Fixed32)CurrentState.StartTimestep + Fixed32.Round(startDelay * (Fixed32)m_battlefield.Simulation.GlobalSettings.TimestepsPerSecond);
            // The delayed start is rounded to whole timesteps. Start 100, end 160 and a 0.5 second
            // delay at 30 per second give a start of 115 with 45 left, so at timestep 130 the
            // result is 15/45. If the delayed start reaches or passes the end, it returns 1.
            Fixed32 timeLeft = (Fixed32)CurrentState.EndTimestep - realStartTimestep;
            return (timeLeft > (Fixed32)0) ? ((Fixed32)m_battlefield.Simulation.TimestepIndex - realStartTimestep) / timeLeft : (Fixed32)1;
        }
        public bool Update(int timestepIndex)
		{
			// Returns true while still in flight; at or after the arrival timestep it resolves and
			// returns false so the caller can drop it.
			if (timestepIndex >= CurrentState.EndTimestep)
			{
				// A miss does nothing but Destroy. Otherwise a target soldier that is no longer
				// alive takes no hit, and any projectile from artillery also causes an area
				// impact, with or without a target soldier.
				if(!CurrentState.Miss)
				{
                    SoldierModel toSoldier = CurrentState.ToSoldier;
                    if (toSoldier != null && toSoldier.IsAlive)
                    {
                        toSoldier.OnProjectileHit(CurrentState.FromPosition, this);
                    }
                    if(CurrentState.FromArtillery != null)
                    {
                        m_battlefield.AOEProjectileImpact(this);
                    }
                }
			   
				Destroy();
				return false;
			}
			return true;
		}

		public void Destroy()
		{
			// Tells the firing artillery, by ID, that this projectile is gone.
			if(CurrentState.FromArtillery != null)
			{
				CurrentState.FromArtillery.OnProjectileDestroy(ID);
			}
		}

		public struct TimeLineInfo
		{
			public ModelState State;
		}

		public TimeLineInfo GetTimelineInfo()
		{
			return new TimeLineInfo
			{
				State = CurrentState,     
			};
		}
	}
}
