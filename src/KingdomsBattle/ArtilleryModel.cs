/*
 * Models one siege engine: it starts reloading, counts down in Update and turns Idle when done.
 * TryFire then picks the actual target point, spawns its projectiles through the battlefield and
 * restarts the reload. The reload length comes from the unit settings and the army's consumable,
 * and SetReloadSpeedup can shorten the reload in progress. Fired projectile IDs stay in
 * ActiveProjectileIDs until OnProjectileDestroy drops them.
 */
using System.Collections.Generic;

namespace KingdomsBattle
{

public class ArtilleryModel
{
  public enum StateType
  {
    Init,
    Idle,
    Reload
  }

  public struct ModelState
  {
    public StateType State;
    public Vector2D TargetPosition;
    public SoldierModel TargetSoldier;
    public Fixed32 ReloadTime;
    public Fixed32 ReloadTimeLeft;
    public List<int> ActiveProjectileIDs;
  }
  public ModelState CurrentState;

  readonly BattleSimulation m_simulation;
  readonly BattleSystemSetup.UnitSetup m_settings;

  public ArtilleryModel (UnitType type, int id, int rankIndex, ArmyModel army,
                         int slotX, int slotY, BattleSimulation simulation)
  {
    Type = type;
    ID = id;
    RankIndex = rankIndex;
    Army = army;
    X = slotX;
    Y = slotY;
    Position = army.UnitStartPosition (slotX, slotY);

    m_simulation = simulation;
    m_settings = m_simulation.BattleSystemSettings.GetUnitSetup (Type, 0);

    // These reload values are replaced at once by ChangeState(Reload) below, which recomputes them
    // through GetReloadDuration, so a new engine starts out reloading rather than ready to fire.
    CurrentState = new ModelState { State = StateType.Init,
                                    ReloadTimeLeft = (Fixed32) m_settings.ArtilleryReloadTime,
                                    ReloadTime = (Fixed32) m_settings.ArtilleryReloadTime,
                                    ActiveProjectileIDs = new List<int>() };
    ChangeState (StateType.Reload);
  }
  public UnitType Type { get; private set; }
  public int RankIndex { get; private set; }
  public int ID { get; private set; }
  public ArmyModel Army { get; private set; }
  public int X { get; private set; }
  public int Y { get; private set; }
  public Vector2D Position { get; private set; }
  public SideType Side { get { return Army.Side; } }

  public bool CanFireNow { get { return CurrentState.State == StateType.Idle; } }
  public Fixed32 ReloadProgress
  {
    get
    {
      // Fraction of the current reload done, from 0 to 1: with ReloadTime 4 and 1 left it gives 1
      // - 1/4 = 0.75, and zero time left reports 1 without dividing.
      return CurrentState.ReloadTimeLeft == Fixed32.Zero ? Fixed32.One : Fixed32.One - (CurrentState.ReloadTimeLeft / CurrentState.ReloadTime);
    }
  }
  /// <summary>
  /// Base damage radius, raised by the army's Scout power value as a percent when scoutBonus is
  /// set: radius 3 with a value of 20 gives 3 * 1.2 = 3.6.
  /// </summary>
  public Fixed32 DamageRadius(bool scoutBonus)
  {
    Fixed32 delimiter = (Fixed32) m_settings.ArtilleryDamageRadius;
    Fixed32 percentMult = Fixed32.One + (scoutBonus ? ((Fixed32)Army.GetPowerValue (PowerType.Scout, UnitType.None) / Fixed32.OneHundred) : Fixed32.Zero);
    return delimiter * percentMult;
  }

  public Fixed32 ProjectileKillRadius(bool scoutBonus)
  {
    Fixed32 delimiter = Type == UnitType.Ballista ? m_simulation.RangeSettings.BallistaArrowKillRadius : (Fixed32) m_settings.ArtilleryDamageRadius;
    Fixed32 percentMult = Fixed32.One + (scoutBonus ? ((Fixed32)Army.GetPowerValue (PowerType.Scout, UnitType.None) / Fixed32.OneHundred) : Fixed32.Zero);
    return delimiter * percentMult;
  }

  public ProjectileType Projectile
  {
    get
    {
      switch (Type)
      {
      case UnitType.Ballista:    return ProjectileType.BallistaBolt;
      case UnitType.Mangonel:    return ProjectileType.MangonelJar;
      case UnitType.Trebuchet:   return ProjectileType.TrebuchetRock;
      default:                   return ProjectileType.None;
      }
    }
  }

  public void Update (Fixed32 deltaTime)
  {
    if (CurrentState.ReloadTimeLeft > Fixed32.Zero)
    {
      CurrentState.ReloadTimeLeft -= deltaTime;
      if (CurrentState.ReloadTimeLeft <= Fixed32.Zero)
      {
        CurrentState.ReloadTimeLeft = Fixed32.Zero;
        ChangeState (StateType.Idle);
      }
    }
  }

  public void SetReloadSpeedup (Fixed32 speedup)
  {
    // Scaling both values by the same factor leaves ReloadProgress unchanged: speedup 0.25 turns 4
    // total and 2 left into 3 and 1.5, still half done. The next ChangeState(Reload) recomputes
    // both, so the cut lasts for this reload only.
    if (CurrentState.State == StateType.Reload)
    {
      CurrentState.ReloadTime *= Fixed32.One - speedup;
      CurrentState.ReloadTimeLeft *= Fixed32.One - speedup;
    }
  }

  public void TryFire (Vector2D targetPosition)
  {
    // A target off the battlefield is ignored outright, so nothing fires and the reload does not
    // restart.
    if (!m_simulation.Battlefield.IsInside (targetPosition))
    {
      return;
    }

    Fixed32 radius = (Fixed32) m_settings.ArtilleryImpactRadius;

    if (Type == UnitType.Ballista)
    {
      // Ballistas aim at the exact point and lock onto the nearest alive soldier within the impact
      // radius, which is null when none is that close.
      CurrentState.TargetPosition = targetPosition;
      CurrentState.TargetSoldier = m_simulation.Battlefield.GetClosestAliveSoldier (targetPosition, radius);
    }
    else
    {
      // Generating two uniformly distributed random numbers
      Fixed32 randomRadians = Fixed32.Deg2Rad * m_simulation.Random.Next (360);
      // Other engines scatter around the aim point, using a whole-degree angle from 0 to 359 and a
      // distance of the impact radius times the mean of two draws, so hits gather near half the
      // radius rather than at the centre or the rim.
      Fixed32 randomRho = radius * (m_simulation.Random.NextFixed() + m_simulation.Random.NextFixed()) / Fixed32.Two;
      Vector2D vectorToAdd = new Vector2D (
                               randomRho * Fixed32.Cos (randomRadians),
                               randomRho * Fixed32.Sin (randomRadians));

      CurrentState.TargetPosition = targetPosition + vectorToAdd;
    }

    // Firing comes first because FireProjectile reads the TargetPosition chosen above, and
    // ChangeState then restarts the countdown from the full reload duration.
    FireProjectile();
    ChangeState (StateType.Reload);
  }

  public void OnProjectileDestroy (int projectileID)
  {
    if (CurrentState.ActiveProjectileIDs.Contains (projectileID))
    {
      CurrentState.ActiveProjectileIDs.Remove (projectileID);
    }
  }

  public Fixed32 GetReloadDuration (ConsumableType consumable)
  {
    BattleSystemSetup settings = m_simulation.BattleSystemSettings;

    // The unit setup gives the base duration, which the TacticalAdvisor consumable cuts by its
    // Value as a percent: 10 with a value of 20 gives 10 * 0.8 = 8.
    Fixed32 reloadDuration = (Fixed32) settings.GetUnitSetup (Type).ArtilleryReloadTime;

    if (consumable == ConsumableType.TacticalAdvisor)
    {
      reloadDuration *= Fixed32.One - (Fixed32)settings.Consumables[(int)consumable].Value / Fixed32.OneHundred;
    }

    return reloadDuration;
  }

  void ChangeState (StateType newState)
  {
    switch (newState)
    {
    case StateType.Reload:
      {
        CurrentState.ReloadTime = GetReloadDuration (Army.Consumable);
        CurrentState.ReloadTimeLeft = CurrentState.ReloadTime;
      }
      break;
    }

    CurrentState.State = newState;
  }

  void FireProjectile ()
  {
    Vector2D fromPosition = Position;
    int volleyID = m_simulation.Battlefield.NextUniqueVolleyID;
    // The scout bonus needs a target soldier whose unit is the army's scout-power target, and in
    // TryFire only the ballista branch sets one.
    bool scoutBonus = Army.ScoutPowerActive && CurrentState.TargetSoldier != null && CurrentState.TargetSoldier.Unit == Army.CurrentState.ScoutPowerTargetUnit;

    int projectileCount = m_settings.ArtilleryProjectileCount;
    Fixed32 minProjectileDistance = m_simulation.RangeSettings.MinProjectileDistance (Type);

    List<Vector2D> otherProjectileOffsets = new List<Vector2D>();
    for (int i = 0; i < projectileCount; i++)
    {
      Vector2D offset = Vector2D.Zero;

      // Trying to create a good spot within some iteration count limit
      for (int tries = 0; tries < 20; tries++)
      {
        // Generating two uniformly distributed random numbers
        Fixed32 randomRadians = m_simulation.Random.Next (360) * Fixed32.Deg2Rad;
        // Only ballistas spread their projectiles, within their unscaled damage radius; for other
        // engines rho is zero, so every offset lands on the aim point itself.
        Fixed32 randomRho = m_simulation.Random.Next (Fixed32.Zero, Type == UnitType.Ballista ? DamageRadius(false) : Fixed32.Zero);

        offset = new Vector2D (randomRho * Fixed32.Cos (randomRadians),
                               randomRho * Fixed32.Sin (randomRadians));

        // Checking to see if the location is good
        bool poor = false;
        // An offset closer than minProjectileDistance to any earlier offset of this shot is
        // rejected and redrawn, and if all 20 tries fail the last offset is kept anyway.
        foreach (Vector2D otherOffset in otherProjectileOffsets)
        {
          Fixed32 distanceBetweenTheOffsetsSquared = (otherOffset - offset).Magnitude;
          if (distanceBetweenTheOffsetsSquared < minProjectileDistance)
          {
            poor = true;
            break;
          }
        }

        if (!poor)
        {
          // Found a good spot
          break;
        }
      }

      // Creating a projectile
      ProjectileModel projectile = Army.Battlefield.CreateProjectile (Projectile, fromPosition, this, CurrentState.TargetPosition + offset, volleyID, false, scoutBonus);
      CurrentState.ActiveProjectileIDs.Add (projectile.ID);

      otherProjectileOffsets.Add (offset);
    }
  }
}
} // namespace
