/*
 * Shows a barrack's Viking boat and moves it as the structure is built. While the cell's action is
 * Construct, the boat sails along a water path from a grid edge to the barrack, following
 * construction progress, and docks at the end. Otherwise it sits docked beside a suitable water
 * neighbour, with a variant chosen by season. CreateDisplay builds the path and the boat, and
 * FrameStepUpdate moves it each frame or rebuilds the display when the water neighbour changes.
 * Paths come from a layer-by-layer flood over water cells with matching WaterCount, then a walk
 * back through falling costs.
 */
using KingdomsClient;
using KingdomsRealm;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
  public class ClientVikingBarrackStructure : ClientStructure
  {
    /// <summary>
    /// Set once the boat snaps to its dock; after that FrameStepUpdate no longer moves it.
    /// </summary>
    bool m_isArrived;
    /// <summary>
    /// Water neighbour last seen by FrameStepUpdate, compared each frame to detect changes that
    /// need a rebuild.
    /// </summary>
    GridCell m_oldWaterNeighbour;

    /// <summary>
    /// Cleared by StopSound and never set again, so the landing sound plays at most once per
    /// instance.
    /// </summary>
    bool m_isSoundActive = true;

    /// <summary>
    /// Progress at which the current path began and the share left for it; both are reset whenever
    /// the path is replaced, so perc covers 0..1 over the current path.
    /// </summary>
    float m_progressStart;
    float m_progressRemain;
    List<GridCell> m_path;

    /// <summary>
    /// Heading per path cell, filled by SetPath; the last entry repeats the previous one.
    /// </summary>
    List<Quaternion> m_pathAngs = new List<Quaternion>();
    GameObject m_boat;

    /// <summary>
    /// Boat yaw in degrees: OrientateModel sets it to the structure's heading, and docking adds 90.
    /// </summary>
    float m_ang;

    public ClientVikingBarrackStructure(ClientRealmState realmState, ClientGridCell cell)
      : base(realmState, cell)
    {
    }

    public override void DestroySelf()
    {
      base.DestroySelf();

      if (m_boat != null)
        UnityEngine.Object.Destroy(m_boat);
    }

    /// <summary>
    /// The old boat is destroyed first, because FrameStepUpdate calls this again when the water
    /// neighbour changes.
    /// </summary>
    public override void CreateDisplay()
    {
      if (m_boat != null)
        UnityEngine.Object.Destroy(m_boat);
      
      base.CreateDisplay();

      CellActionType action;
      float time;
      RealmState.CellActionProgress(ClientGridCell, out action, out time);

      // Seeded from the cell, so a tie between the two paths resolves the same way on each
      // rebuild.
      System.Random random = new System.Random(ClientGridCell.RandomSeed);

      // Walks down-left and down-right to the grid edge; each edge cell is a candidate start for
      // the boat.
      ClientGridCell end1 = FindEnd(ClientGridCell, (int)CellNeighbour.LeftDown);
      ClientGridCell end2 = FindEnd(ClientGridCell, (int)CellNeighbour.RightDown);
      List<GridCell> path1 = CalculatePath(end1, ClientGridCell);
      // CalculatePath leaves out its start cell, so the edge is put back at the front; a failed
      // search leaves a one-cell list, hence the Count > 1 checks.
      path1.Insert(0, end1);
      List<GridCell> path2 = CalculatePath(end2, ClientGridCell);
      path2.Insert(0, end2);
      Vector3 pos;
      if (path1.Count > 1 || path2.Count > 1)
      {
        // Takes the route that exists; if both exist, the shorter one, with a seeded coin toss on
        // equal lengths.
        SetPath(path1.Count <= 1 ? path2 : path2.Count <= 1 ? path1 : path1.Count == path2.Count ?  random.NextDouble() > 0.5f ? path1 : path2 : path1.Count < path2.Count ? path1 : path2);
        Vector3 dir1 = OrientateModel();

        if (action == CellActionType.Construct)
        {
          ClientGridCell c1 = (ClientGridCell)m_path[0];
          pos = c1.Position + (c1.WaterPoolHeight  + 0.5f) * Vector3.up;
          m_ang = 0f;
        }
        else
        {
          ClientGridCell end = (ClientGridCell)m_path[m_path.Count - 1];
          // Docked pose: one unit up, 0.4 cell widths back from the target along the final
          // heading. Arrived and the last segment in FrameStepUpdate use the same formula.
          pos = end.Position + Vector3.up + dir1 * ClientGridCell.ClientHexGrid.CellWidth * -0.4f;
          m_ang += 90f;
        }
      }
      else
      {
        pos = ClientGridCell.Position;
        m_path = null;
        // With no route from the edge, a two-cell path from an adjacent water cell is used
        // instead, so the boat can still dock.
        GridCell c1 = BoatWaterNeighbour;
        if (c1 != null)
        {
          List <GridCell> path = new List<GridCell>();
          path.Add(c1); path.Add(ClientGridCell);
          SetPath(path);
          Vector3 dir1 = OrientateModel();

          ClientGridCell end = (ClientGridCell)m_path[m_path.Count - 1];
          pos = end.Position + Vector3.up + dir1 * ClientGridCell.ClientHexGrid.CellWidth * -0.4f;
          m_ang += 90f;
        }
      }

      if (action == CellActionType.Construct)
      {
        // SeasonType.None falls to the default case in CreateVikingBoat, giving the sailing model.
        m_boat = CreateVikingBoat(SeasonType.None, pos, m_ang);
      }
      else if (!ClientGridCell.HasWater && m_path != null && BoatWaterNeighbour != null)
        m_boat = CreateVikingBoat(RealmState.Season, pos, m_ang);
      

      m_progressStart = 0;
      m_progressRemain = 1f;

      if (action != CellActionType.Construct || time < 7f)
        StopSound();
    }

    /// <summary>
    /// Returns the first neighbour, in enumeration order, at Level 0 that has water, no structure
    /// and a water pool at least 2 units below this cell's height.
    /// </summary>
    GridCell BoatWaterNeighbour
    {
      get
      {
        foreach (ClientGridCell gameParty in ClientGridCell.NeighboursIncludingHardLocked)
        {
          if (gameParty.HasWater && gameParty.Level == 0 && (gameParty.WaterPoolHeight  ) <= ClientGridCell.Position.y - 2f && gameParty.Structure == null)
            return gameParty;
        }
        return null;
      }
    }

    public override void FrameStepUpdate()
    {
      base.FrameStepUpdate();

      CellActionType action;
      float time;
      float progress = RealmState.CellActionProgress(ClientGridCell, out action, out time);
      // Maps overall progress onto the current path. With no rerouting, start 0 and remain 1 leave
      // it unchanged.
      float perc = (progress - m_progressStart) / m_progressRemain;

      if (m_path != null && action == CellActionType.Construct && !m_isArrived)
      {
        int index = m_path.Count - 1;
        // Example: five cells give index 4; perc 0.6 gives segment 2, and once perc reaches 1 the
        // boat no longer moves.
        int pathIndex = (int)(index * perc);
        if (pathIndex < index)
        {
          ClientGridCell c1 = (ClientGridCell)m_path[pathIndex];
          ClientGridCell c2 = (ClientGridCell)m_path[pathIndex + 1];
          
          // Only segments before the last are checked. If either cell has lost its water or gained
          // a structure, the route is rebuilt from c1, or the boat docks when none is found. The
          // frame then ends early.
          if (pathIndex < m_path.Count - 2)
          {
            if (!c1.HasWater || !c2.HasWater || c1.Structure != null || c2.Structure != null)
            {
              List<GridCell> newPath = CalculatePath(c1, ClientGridCell);
              if (newPath.Count > 0)
              {
                m_progressStart = perc;
                m_progressRemain = 1f - perc;
                newPath.Insert(0, c1);
                SetPath(newPath);
              }
              else
                Arrived();

              return;
            }
          }

          Vector3 dir = (c2.Position - c1.Position).normalized;

          Vector3 pos = c1.Position + (c1.WaterPoolHeight + 0.75f) * Vector3.up;
          // Middle segments end 0.75 above the water. The final one ends at the docked pose.
          Vector3 posEnd = pathIndex + 1 < index ? c2.Position + (c2.WaterPoolHeight + 0.75f) * Vector3.up : c2.Position + Vector3.up + dir * ClientGridCell.ClientHexGrid.CellWidth * -0.4f;

          float t = 1f / index;
          // Fraction within the segment: with index 4 and perc 0.6, t is 0.25 and tt is 0.1 / 0.25
          // = 0.4.
          float tt = Mathf.Repeat(perc, t) / t;

          m_boat.transform.position = Vector3.Lerp(pos, posEnd, tt);
          if (pathIndex > 0)
          {
            // Blends from the previous heading with BackOut easing, so the turn overshoots
            // slightly before settling.
            Quaternion ang1 = Quaternion.Lerp(m_pathAngs[pathIndex - 1], m_pathAngs[pathIndex],
                                              Easing.Function(Easing.Equation.BackOut, tt, 0, 1, 1));
            m_ang = ang1.eulerAngles.y + 90f;
          }
          else
          {
            m_ang = m_pathAngs[pathIndex].eulerAngles.y + 90f;
          }
          // Adds a small pitch and roll, driven by time, so the moving boat bobs.
          m_boat.transform.rotation = Quaternion.Euler(new Vector3(Mathf.Sin(time * 3f) * 1.5f, m_ang, Mathf.Cos(time * 4f) * 3f));
        }
      }

      if (action != CellActionType.Construct)
      {
        GridCell n = BoatWaterNeighbour;
        // Rebuilds when the chosen water neighbour changes, or when a boat exists without one or
        // is missing although one exists.
        if (n != m_oldWaterNeighbour || (m_boat == null && n != null) || (m_boat != null && n == null))
        {
          CreateDisplay();
          m_oldWaterNeighbour = n;
        }
      }

      if (m_isSoundActive)
      {      
        // Same threshold pattern as CreateDisplay, which stops the sound already when time is
        // below 7.
        if (action != CellActionType.Construct || time < 6f)
        {
          SoundEngine.TriggerOneShotSound("realm_ship_landing", m_boat.transform.position);
          StopSound();
        }
      }
    }

    /// <summary>
    /// Follows one neighbour direction until no neighbour exists, and returns the last cell
    /// reached.
    /// </summary>
    ClientGridCell FindEnd(ClientGridCell cell, int neighbourIndex)
    {
      GridCell n = cell.NeighboursIncludingHardLocked[neighbourIndex];
      if (n != null)
        return FindEnd((ClientGridCell)n, neighbourIndex);
      
      return cell;
    }

    /// <summary>
    /// Needs at least two cells, since the last heading copies the one before it and OrientateModel
    /// reads the last two cells.
    /// </summary>
    void SetPath(List<GridCell> path)
    {
      m_path = path;
      m_pathAngs.Clear();
      for (int a = 0; a < m_path.Count; ++a)
      {
        if (a < m_path.Count - 1)
        {
          Vector3 dir2 = (((ClientGridCell)m_path[a + 1]).Position - ((ClientGridCell)m_path[a]).Position).normalized;
          m_pathAngs.Add(Quaternion.LookRotation(dir2));
        }
        else
        {
          m_pathAngs.Add(m_pathAngs[a - 1]);
        }
      }

      OrientateModel();
    }

    /// <summary>
    /// Turns the structure model, and its scaffolding if present, to face along the final segment,
    /// and returns that direction.
    /// </summary>
    Vector3 OrientateModel()
    {
      ClientGridCell c1 = (ClientGridCell)m_path[m_path.Count - 2];
      ClientGridCell c2 = (ClientGridCell)m_path[m_path.Count - 1];
      Vector3 dir = (c2.Position - c1.Position).normalized;

      m_ang = Quaternion.LookRotation(dir).eulerAngles.y;
      Model.transform.rotation = Quaternion.Euler(0, m_ang, 0);
      if (m_scaffolding != null) 
        m_scaffolding.transform.rotation = Model.transform.rotation;
      return dir;

    }

    void Arrived()
    {
      Vector3 dir1 = OrientateModel();

      ClientGridCell end = (ClientGridCell)m_path[m_path.Count - 1];
      Vector3 pos = end.Position + Vector3.up + dir1 * ClientGridCell.ClientHexGrid.CellWidth * -0.4f;
      m_ang += 90f;

      m_boat.transform.position = pos;
      m_boat.transform.rotation = Quaternion.Euler(0, m_ang, 0);

      m_isArrived = true;
    }

    /// <summary>
    /// Removing the looping sound components silences the boat.
    /// </summary>
    void StopSound()
    {
      if (m_boat != null)
      {
        AkLoopingSound[] aks = m_boat.GetComponents<AkLoopingSound>();
        foreach (AkLoopingSound ak in aks)
          UnityEngine.Object.Destroy(ak);
      }

      m_isSoundActive = false;
    }

    /// <summary>
    /// Floods outward one layer per call. A cell is admitted only if it has water, the same
    /// WaterCount as the cell it is reached from, and no structure. The target is pre-marked -1, so
    /// it is admitted even without water. Returns true once the target is among the current nodes.
    /// </summary>
    bool PathfinderAStart(Dictionary<GridCell, int> area, List<GridCell> nodes, GridCell end, int cost = 0)
    {
      List<GridCell> nextNodes = new List<GridCell>();
      foreach (GridCell node in nodes)
      {
        if (node == end)
          return true;

        foreach (GridCell nei in node.NeighboursIncludingHardLocked)
        {
          if (!area.ContainsKey(nei) && nei.HasWater && nei.WaterCount == node.WaterCount && nei.Structure == null)
            area.Add(nei, -1);

          if (area.ContainsKey(nei) &&  area[nei] == -1)
          {
            area[nei] = cost + 1;
            nextNodes.Add(nei);
          }
        }
      }

      if (nextNodes.Count > 0)
        return PathfinderAStart(area, nextNodes, end, cost + 1);

      return false;
    }

    /// <summary>
    /// Walks from the target to the lowest-cost neighbour each step. The start holds cost 1, the
    /// same as the first layer, so the walk stops on a first-layer cell and the start is left out.
    /// </summary>
    void GetPathfinderAStart(Dictionary<GridCell, int> area, GridCell end, ref List<GridCell> path)
    {      
      path.Add(end);
      if (area[end] != 0)
      {
        int minCost = area[end];
        GridCell node = null;
        foreach (GridCell nei in end.NeighboursIncludingHardLocked)
        {
          if (area.ContainsKey(nei) && area[nei] != -1 && area[nei] < minCost)
          {
            node = nei; minCost = area[nei];
          }
        }
        if (node != null)
          GetPathfinderAStart(area, node, ref path);
      }
    }

    List<GridCell> CalculatePath(GridCell start, GridCell end)
    {
      List<GridCell> path = new List<GridCell>();
      // The start is pre-marked with a cost so the flood never reopens it.
      Dictionary<GridCell, int> area = new Dictionary<GridCell, int>(); area[end] = -1; area[start] = 1;
      if (PathfinderAStart(area, new List<GridCell>(new GridCell[] { start }), end))
      {
        GetPathfinderAStart(area, end, ref path);
        path.Reverse();
      }
      return path;    
    }

    GameObject CreateVikingBoat(SeasonType season, Vector3 position, float rotationY)
    {
      GameObject viking;

      // Autumn and Winter use the sail-up docked prefab, Spring and Summer the sail-down one, and
      // any other value the sailing boat.
      switch (season)
      {
        case (SeasonType.Autumn):
        case (SeasonType.Winter):
          viking = GameObject.Instantiate(ClientRealm.VikingsBoatsSettings.VikingBoatDockedSailUp);
          break;

        case (SeasonType.Summer):
        case (SeasonType.Spring):
          viking = GameObject.Instantiate(ClientRealm.VikingsBoatsSettings.VikingBoatDockedSailDown);
          break;

        default:
          viking = GameObject.Instantiate(ClientRealm.VikingsBoatsSettings.VikingBoat);
          break;
      }

      viking.transform.position = position;
      viking.transform.rotation = Quaternion.Euler(new Vector3(0, rotationY, 0));
      // Each prefab must have a child with this name, whose sail material is replaced.
      Transform trSailSpr = viking.transform.FindChild("RE_viking_boat_sail");
      trSailSpr.GetComponent<Renderer>().material = ClientRealm.VikingsBoatsSettings.MaterialSail;


      return viking;
    }
  }
}
