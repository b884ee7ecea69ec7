/*
 * Holds the battlefield: both armies, flat arrays of every soldier and artillery built once at
 * construction, the live projectiles and melee fights, and the ID counters. Each Update advances
 * projectiles, then melee fights and their collisions, then fleeing soldiers, then one of the two
 * armies chosen by timestep parity. Soldiers, artillery and projectiles call into it for lookups,
 * area hits and fresh IDs. GetTimelineInfo and SetTimelineInfo capture and restore the counters,
 * armies, projectiles and fights, so an earlier step can be restored.
 */
using System.Collections.Generic;

namespace KingdomsBattle
{

public class BattlefieldModel
{
  /// <summary>
  /// All three counters start at 1 and are handed out by post-increment; keeping them in this
  /// struct lets SetTimelineInfo rewind them along with everything else.
  /// </summary>
  public struct ModelState
  {
    public int NextFightID;
    public int NextProjectileID;
    public int NextVolleyID;
  }

  public struct TimelineInfo
  {
    public ModelState State;
    public ArmyModel.TimelineInfo LeftArmyInfo;
    public ArmyModel.TimelineInfo RightArmyInfo;
    public ProjectileModel.TimeLineInfo[] Projectiles;
    public List<KeyValuePair <MeleeFight, MeleeFight.TimelineInfo>> MeleeFights;
  }

  public delegate void AOEProjectileImpactCallback (ArtilleryModel artillery, Vector2D localImpactPosition);

  ModelState m_currentState;
  ArtilleryModel[] m_artilleries;
  SoldierModel[] m_soldiers;

  readonly List<MeleeFight> m_meleeFights = new List<MeleeFight>();

  public BattlefieldModel (BattleSimulation simulation, MilitaryConfig leftMilitaryConfig, MilitaryConfig rightMilitaryConfig, int armyIdleDuration, bool isPVP = false)
  {
    Vector2D armySpawnPosition = new Vector2D (simulation.GlobalSettings.ArmyDistance * Fixed32.Half, (Fixed32)(-simulation.GlobalSettings.UnitDistanceY));
    Simulation = simulation;
    LeftArmy = new ArmyModel (this, SideType.Left, leftMilitaryConfig, armyIdleDuration, new Vector2D (-armySpawnPosition.x, armySpawnPosition.y), 1);
    RightArmy = new ArmyModel (this, SideType.Right, rightMilitaryConfig, armyIdleDuration, armySpawnPosition, 100, isPVP);
    Projectiles = new List<ProjectileModel>();
    m_currentState = new ModelState { NextFightID = 1,
                                      NextProjectileID = 1,
                                      NextVolleyID = 1,
                                    };

    LeftArmy.EnemyArmy = RightArmy;
    RightArmy.EnemyArmy = LeftArmy;

    // The flat lists are built only after both armies exist and always hold the left army first,
    // so linear lookups and distance ties favour left-side entries.
    AddSoldiers();
    AddArtilleries();
  }

  public event AOEProjectileImpactCallback OnAOEProjectileImpact;

  public BattleSimulation Simulation { get; private set; }
  public ArmyModel LeftArmy { get; private set; }
  public ArmyModel RightArmy { get; private set; }
  public List<ProjectileModel> Projectiles { get; private set; }
  public IEnumerable<MeleeFight> MeleeFights { get { return m_meleeFights; } }
  public int NextUniqueVolleyID
  {
    get
    {
      // Each read consumes an ID, because the current value is returned and the counter then
      // advanced, so a caller must read it once per volley.
      return m_currentState.NextVolleyID++;
    }
  }

  public void Update (Fixed32 deltaTime, int timestepIndex)
  {
    int index = 0;
    // Finished projectiles are removed in place, and the index advances only when a projectile
    // stays, so none is skipped.
    while (index < Projectiles.Count)
    {
      if (!Projectiles[index].Update (timestepIndex))
      {
        Projectiles.RemoveAt (index);
      }
      else
      {
        index++;
      }
    }

    for (int i = 0; i < m_meleeFights.Count; i++)
    {
      MeleeFight fight = m_meleeFights[i];
      // Fights get twice the step, as the armies do. After a removal, i is stepped back so that
      // the fight which slid into the freed slot is still updated.
      if (!fight.TimestepUpdate (deltaTime * 2))
      {
        RemoveMeleeFight (fight);
        i--;
      }
    }

    ResolveMeleeFightCollisions();

    // fleeing soldiers will stop updating then army state will change on a timestep
    foreach (SoldierModel soldier in m_soldiers)
    {
      if (soldier.IsFleeing)
      {
        soldier.Update (deltaTime);
      }
    }

    // odd/even army update is required for two reasons:
    // 1. parts of the algo split every time step in forth - e.g. projectile updates,
    // hence we need 1/4th simulation step after 2/4th simulation step
    // 2. display prediction algo takes 1/2th of simulation step forward as a start,
    // hence next prediction should start from 0/2 of simulation step
    if ((Simulation.TimestepIndex & 1) == 0)
    {
      // Left runs on even steps and right on odd ones, each with double the time, so both cover
      // the same time over any two consecutive steps.
      LeftArmy.Update (deltaTime * 2);
    }
    else
    {
      RightArmy.Update (deltaTime * 2);
    }
  }

  public bool DoWeHaveAWinner (out bool leftSideWon)
  {
    // If both armies are empty in the same step, the left side is reported as the winner.
    leftSideWon = RightArmy.AliveUnits.Count == 0;
    return leftSideWon || LeftArmy.AliveUnits.Count == 0;
  }

  public void SetArmyWaitTime (Fixed32 time)
  {
    LeftArmy.SetWaitTime (time);
    RightArmy.SetWaitTime (time);
  }

  public ArmyModel GetArmy (bool leftSide)
  {
    return leftSide ? LeftArmy : RightArmy;
  }

  public UnitModel GetUnit (int unitID)
  {
    // Negative IDs return null at once; otherwise the left army is searched first.
    if (unitID < 0)
    {
      return null;
    }

    return LeftArmy.GetUnit (unitID) ?? RightArmy.GetUnit (unitID);
  }

  public ArtilleryModel GetArtillery (int artilleryID)
  {
    foreach (ArtilleryModel artillery in m_artilleries)
    {
      if (artillery.ID == artilleryID)
      {
        return artillery;
      }
    }

    return null;
  }

  public SoldierModel GetSoldier (int soldierID)
  {
    foreach (SoldierModel soldier in m_soldiers)
    {
      if (soldier.ID == soldierID)
      {
        return soldier;
      }
    }

    return null;
  }

  public SoldierModel GetClosestAliveSoldier (Vector2D position, Fixed32 radius, int unitID = -1)
  {
    SoldierModel best = null;
    // Squared distances are compared against radius squared, so no square root is taken. The
    // strict < excludes a soldier exactly at the radius, and on ties the earlier soldier (left
    // army first) wins. A unitID of -1 accepts any unit; otherwise the soldier's unit UniqueID
    // must match. Null is returned when no soldier qualifies.
    Fixed32 minDistance = radius * radius;

    foreach (SoldierModel soldier in m_soldiers)
    {
      if (!soldier.Unit.CurrentState.Enabled || !soldier.IsAlive || (unitID >= 0 && soldier.Unit.UniqueID != unitID))
      {
        continue;
      }

      Fixed32 distance = (position - soldier.CurrentState.Position).MagnitudeSquared;
      if (distance < minDistance)
      {
        minDistance = distance;
        best = soldier;
      }
    }

    return best;
  }

  public bool IsInside (Vector2D targetPosition)
  {
    BattleSimulationGlobalSetup globalSetup = Simulation.GlobalSettings;

    // Bounds are inclusive and centred on the origin, spanning half the length either side of x =
    // 0 and half the width either side of y = 0.
    return (Fixed32)(-globalSetup.BattlefieldLength / 2) <= targetPosition.x && targetPosition.x <= (Fixed32)(globalSetup.BattlefieldLength / 2) &&
           (Fixed32)(-globalSetup.BattlefieldWidth / 2) <= targetPosition.y && targetPosition.y <= (Fixed32)(globalSetup.BattlefieldWidth / 2);
  }

  public void AOEProjectileImpact (ProjectileModel projectile)
  {
    foreach (SoldierModel soldier in m_soldiers)
    {
      // Every enabled, alive soldier is offered the impact and its own handler decides the
      // outcome; listeners are told afterwards, with the firing artillery and the impact point.
      if (soldier.Unit.CurrentState.Enabled && soldier.IsAlive)
      {
        soldier.OnAOEProjectileImpact (projectile);
      }
    }

    if (OnAOEProjectileImpact != null)
    {
      OnAOEProjectileImpact (projectile.CurrentState.FromArtillery, projectile.CurrentState.ToPosition);
    }
  }

  public void KillAllSoldiersInProjectileBox (Vector2D boxOrigin, Vector2D boxXAxis, Vector2D boxYAxis, Fixed32 boxSizeX, Fixed32 boxSizeY, ProjectileModel projectile)
  {
    foreach (SoldierModel soldier in m_soldiers)
    {
      if (soldier.Unit.CurrentState.Enabled && soldier.IsAlive)
      {
        // Dot products with the box axes give the soldier's coordinates inside the box, which
        // measure distance only if the axes are unit length. With origin (0,0), axes (1,0) and
        // (0,1) and sizes 4 by 1, a soldier at (2,0.5) is hit and one at (5,0) is skipped. Edges
        // count as inside.
        Vector2D localPos = soldier.CurrentState.Position - boxOrigin;
        Fixed32 xComponent = Vector2D.Dot (localPos, boxXAxis);
        if (xComponent < Fixed32.Zero || xComponent > boxSizeX)
        {
          continue;
        }

        Fixed32 yComponent = Vector2D.Dot (localPos, boxYAxis);
        if (yComponent < Fixed32.Zero || yComponent > boxSizeY)
        {
          continue;
        }

        soldier.OnProjectileHit (boxXAxis, projectile);
      }
    }
  }

  public TimelineInfo GetTimelineInfo()
  {
    // Projectile states are copied into an array, while each melee fight is keyed by its live
    // object with its captured state beside it.
    ProjectileModel.TimeLineInfo[] projectileInfo = new ProjectileModel.TimeLineInfo[Projectiles.Count];
    for (int i = 0; i < Projectiles.Count; i++)
    {
      projectileInfo[i] = Projectiles[i].GetTimelineInfo();
    }

    List<KeyValuePair <MeleeFight, MeleeFight.TimelineInfo>> meleeFightInfo = new List<KeyValuePair<MeleeFight, MeleeFight.TimelineInfo>>();
    foreach (MeleeFight fight in m_meleeFights)
    {
      meleeFightInfo.Add (new KeyValuePair <MeleeFight, MeleeFight.TimelineInfo> (fight, fight.GetTimelineInfo()));
    }

    return new TimelineInfo { State = m_currentState,
                              LeftArmyInfo = LeftArmy.GetTimelineInfo(),
                              RightArmyInfo = RightArmy.GetTimelineInfo(),
                              Projectiles = projectileInfo,
                              MeleeFights = meleeFightInfo,
                            };
  }

  public void SetTimelineInfo (TimelineInfo info)
  {
    m_currentState = info.State;
    LeftArmy.SetTimelineInfo (info.LeftArmyInfo);
    RightArmy.SetTimelineInfo (info.RightArmyInfo);

    // Projectile objects are rebuilt from the snapshot. Artillery shots use the target-position
    // constructor and the rest use the soldier-to-soldier one, and the saved state then overwrites
    // whatever the constructor set.
    Projectiles.Clear();
    foreach (ProjectileModel.TimeLineInfo projectileInfo in info.Projectiles)
    {
      ProjectileModel projectile;
      if (projectileInfo.State.FromArtillery != null)
      {
        projectile = new ProjectileModel (this, projectileInfo.State.ID, projectileInfo.State.Type, projectileInfo.State.FromPosition,
                                          projectileInfo.State.FromArtillery, projectileInfo.State.ToPosition, projectileInfo.State.VolleyID, projectileInfo.State.Miss, projectileInfo.State.ScoutBonus);
      }
      else
      {
        projectile = new ProjectileModel (this, projectileInfo.State.ID, projectileInfo.State.Type, projectileInfo.State.FromPosition,
                                          projectileInfo.State.FromArtillery, projectileInfo.State.ToSoldier, projectileInfo.State.FromSoldier, projectileInfo.State.VolleyID, projectileInfo.State.Miss, projectileInfo.State.ScoutBonus);
      }

      projectile.CurrentState = projectileInfo.State;
      Projectiles.Add (projectile);
    }

    // The stored fight objects are reused, so a fight removed since the snapshot returns with its
    // state restored.
    m_meleeFights.Clear();
    foreach (KeyValuePair <MeleeFight, MeleeFight.TimelineInfo> fightInfo in info.MeleeFights)
    {
      MeleeFight fight = fightInfo.Key;
      fight.SetTimelineInfo (fightInfo.Value);
      m_meleeFights.Add (fight);
    }
  }

  public ProjectileModel CreateProjectile (ProjectileType type, Vector2D fromPosition,
      ArtilleryModel fromArtillery, SoldierModel toSoldier, SoldierModel fromSoldier, int volleyID, bool miss = false, bool scoutBonus = false)
  {
    // IDs come from the snapshotted counter, so after SetTimelineInfo the same IDs are handed out
    // again.
    ProjectileModel projectile = new ProjectileModel (this, m_currentState.NextProjectileID++, type, fromPosition, fromArtillery, toSoldier, fromSoldier, volleyID, miss, scoutBonus);
    Projectiles.Add (projectile);
    return projectile;
  }

  public ProjectileModel CreateProjectile (ProjectileType type, Vector2D fromPosition,
      ArtilleryModel fromArtillery, Vector2D toPosition, int volleyID, bool miss = false, bool scoutBonus = false)
  {
    ProjectileModel projectile = new ProjectileModel (this, m_currentState.NextProjectileID++, type, fromPosition, fromArtillery, toPosition, volleyID, miss, scoutBonus);
    Projectiles.Add (projectile);
    return projectile;
  }

  public MeleeFight CreateMeleeFight (SoldierModel fighter1, SoldierModel fighter2)
  {
    // Fight IDs start at 1, and their parity decides on which steps ResolveMeleeFightCollisions
    // handles the fight.
    MeleeFight fight = new MeleeFight (m_currentState.NextFightID++, fighter1, fighter2, Simulation);
    m_meleeFights.Add (fight);
    return fight;
  }

  public void DestroyAllProjectiles()
  {
    foreach (ProjectileModel projectile in Projectiles)
    {
      projectile.Destroy();
    }

    Projectiles.Clear();
  }

  public ProjectileModel GetProjectile (int projectileID)
  {
    foreach (ProjectileModel projectile in Projectiles)
    {
      if (projectile.ID == projectileID)
      {
        return projectile;
      }
    }

    return null;
  }

  void RemoveMeleeFight (MeleeFight fight)
  {
    m_meleeFights.Remove (fight);
  }

  void AddArtilleries()
  {
    // The left army's artilleries fill the front of the array and the right army's follow;
    // GetArtillery scans this array linearly.
    int artilleryCount = LeftArmy.Artilleries.Length + RightArmy.Artilleries.Length;
    m_artilleries = new ArtilleryModel[artilleryCount];
    int index = 0;

    foreach (ArtilleryModel artillery in LeftArmy.Artilleries)
    {
      m_artilleries[index++] = artillery;
    }

    foreach (ArtilleryModel artillery in RightArmy.Artilleries)
    {
      m_artilleries[index++] = artillery;
    }
  }

  void AddSoldiers()
  {
    List<SoldierModel> tempList = new List<SoldierModel>();

    foreach (UnitModel unit in LeftArmy.Units)
    {
      foreach (SoldierModel soldier in unit.Soldiers)
      {
        tempList.Add (soldier);
      }
    }

    foreach (UnitModel unit in RightArmy.Units)
    {
      foreach (SoldierModel soldier in unit.Soldiers)
      {
        tempList.Add (soldier);
      }
    }

    m_soldiers = tempList.ToArray();
  }

  public void ResolveMeleeFightCollisions()
  {
    foreach (MeleeFight fight in m_meleeFights)
    {
      // A fight resolves collisions only on steps whose parity matches its ID, so fight 3 runs on
      // steps 1, 3, 5 and so on. Each call gets the full fight list to check against.
      if (fight.ID % 2 == Simulation.TimestepIndex % 2)
      {
        fight.ResolveCollisions (m_meleeFights);
      }
    }
  }
}

} // namespace
