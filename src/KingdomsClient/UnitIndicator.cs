/*
 * Points out one unit with a 3D icon placed under the 3D UI group and a 2D NGUI arrow taken from
 * the UI root. Show switches each icon on or off, and Update moves both to the focused unit's
 * terrain position.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class UnitIndicator
    {
        public UnitView FocusUnit { private get; set; }

        private readonly GameObject m_indicateUnit3DIcon;
        private readonly UISprite m_indicateUnit2DIcon;

        public UnitIndicator()
        {
            m_indicateUnit3DIcon = InitialiseUnitIcon(ClientBattle.BattleSettings.TutorialIndicateUnitIconPrefab);
            m_indicateUnit2DIcon = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "TutorialIndicatorArrow").GetComponent<UISprite>();
        }

        private static GameObject InitialiseUnitIcon(GameObject prefab)
        {
            GameObject go = Object.Instantiate(prefab);
            go.transform.parent = ClientBattle.UI3DGroup.transform;

            // The icon stays hidden until Show turns it on.
            go.SetActive(false);

            return go;
        }

        public void Show(bool show3DIcon, bool show2DIcon)
        {
            m_indicateUnit3DIcon.SetActive(show3DIcon);

            NGUITools.SetActive(m_indicateUnit2DIcon.gameObject, show2DIcon);
        }

        public void Update()
        {
            // With no focus unit, both icons keep their last positions.
            if (FocusUnit != null)
            {
                var position = FocusUnit.Army.GetLocalTerrainPosition(FocusUnit.CentrePosition);

                m_indicateUnit3DIcon.transform.localPosition = position + ClientBattle.ProjectorOffset;

                // Time modulo 1 times PI runs from 0 to PI each second, so the sine runs 0 to 1
                // and back, bobbing the arrow between 10 and 70 units above the unit.
                m_indicateUnit2DIcon.transform.localPosition =
                    NGUIHelpers.WorldToScreenPosition(position)
                        + new Vector3(0f, 10f + Mathf.Sin(Time.realtimeSinceStartup % 1f * Mathf.PI) * 60f, 0f);

                // Dividing by the battle panel's ScaleAspect puts the screen position into the
                // panel's scaled coordinates.
                m_indicateUnit2DIcon.transform.localPosition /= (Client.Instance.ActiveComponent as ClientBattle).BattlePanelManager.ScaleAspect;
            }
        }
    }
}
