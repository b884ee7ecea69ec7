/*
 * Shows which siege machine a workshop holds. After the base display is built, it hides the
 * ballista, mangonel and trebuchet models found under the structure model. It then re-enables the
 * one matching the unit in the cell, if there is one.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient {
    public class ClientWorkshopStructure : ClientStructure {
        public ClientWorkshopStructure(RealmState realmState, GridCell cell) : base(realmState, cell) {
        }

        public override void CreateDisplay() {
            base.CreateDisplay();

            // With no model, the method leaves the display as the base built it.
            if(Model != null) {
                // Hiding all three first means a rebuild never leaves a previously shown machine
                // visible. Each lookup is null-checked, so a model missing from the prefab is
                // simply skipped.
                Transform ballistaModel = TransformHelpers.FindIncludingInactive(Model.transform, "RE_workshop_ballista");
                if(ballistaModel != null) {
                    ballistaModel.gameObject.SetActive(false);
                }
                Transform mangonelModel = TransformHelpers.FindIncludingInactive(Model.transform, "RE_workshop_mangonel");
                if(mangonelModel != null) {
                    mangonelModel.gameObject.SetActive(false);
                }
                Transform trebuchetModel = TransformHelpers.FindIncludingInactive(Model.transform, "RE_workshop_trebuchet");
                if(trebuchetModel != null) {
                    trebuchetModel.gameObject.SetActive(false);
                }
                
                // With no unit, or a unit type other than the three below, all machine models stay
                // hidden.
                MilitaryConfig.Unit machine = ClientRealmState.GetUnitInCell(GridCell);
                if(machine != null) {
                    switch(machine.Type) {
                        case UnitType.Ballista:
                            if(ballistaModel != null) {
                                ballistaModel.gameObject.SetActive(true);
                            }
                            break;
                        case UnitType.Mangonel:
                            if(mangonelModel != null) {
                                mangonelModel.gameObject.SetActive(true);
                            }
                            break;
                        case UnitType.Trebuchet:
                            if(trebuchetModel != null) {
                                trebuchetModel.gameObject.SetActive(true);
                            }
                            break;
                    }
                }
            }
        }
    }
}
