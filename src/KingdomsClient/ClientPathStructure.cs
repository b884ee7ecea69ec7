/*
 * Path tile display. CreateDisplay asks PathEvaluator for a prefab and rotation based on the
 * cell's connected paths and instantiates the prefab under the cell's group node. It then swaps
 * each child marker for a random crossroads model at the configured chance and hides the marker.
 * Cells still under construction get a darkened look, and a null prefab clears the model.
 */
using System;
using UnityEngine;

namespace KingdomsClient {
  public class ClientPathStructure : ClientStructure {
    public ClientPathStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }

    public override void
    CreateDisplay() {
      base.CreateDisplay ();
      float angle;
      var model = PathEvaluator.CellPathsPrefab (ClientGridCell, Path.Connected, out angle);
      if (model != null) {
        ChangeModel (UnityEngine.Object.Instantiate (model));
        Model.transform.parent = ClientGridCell.GroupNode;
        Model.transform.rotation = new Quaternion { eulerAngles = new Vector3 (0, angle, 0) };

        var gameObject = Model;
        var childCount = gameObject.transform.childCount;
        for (int i = 0; i < childCount; i++) {
          var sampleCross = gameObject.transform.GetChild (i).gameObject;
          // Range(0, 100) yields 0 to 99, so a CrossroadsPercentage of 30 gives a 30 percent
          // chance per child, and 100 or more gives one every time.
          if (UnityEngine.Random.Range (0, 100) < ClientRealm.ClientCreaturesMiscSettings.CrossroadsPercentage) {
            var crossroads = ClientRealm.ClientCreaturesMiscSettings.Crossroads;
            var fakeCross = UnityEngine.Object.Instantiate (crossroads [UnityEngine.Random.Range (0, crossroads.Count)]);
            if (!Client.PlatformQualitySettings.HighQuality) {
              GameObjectHelpers.RecursiveShadowsOff (fakeCross);
            }
            fakeCross.transform.parent = sampleCross.transform.parent;
            fakeCross.transform.localPosition = sampleCross.transform.localPosition;
            fakeCross.transform.localRotation = sampleCross.transform.localRotation;
            fakeCross.transform.localScale = sampleCross.transform.localScale;
          }
          // The marker child is hidden whether or not a crossroads took its place, so only the
          // substitutes show.
          sampleCross.SetActive (false);
        }
        if (GridCell.IsBeingConstructed) {
          SetDarkenedLook (true);
        }
        m_modelOffset = new Vector3 (0, 0.1f, 0.3f);
        PositionModel ();
      } else {
        ChangeModel (null);
      }
    }
  }
}
