/*
 * Fills the battle header, with the local player on the left and the opponent on the right, each
 * with a name, portrait and house-coloured background. ShowPvPPortraits fills both rank flags,
 * whose three pips switch between normal and _dark sprites by medal index. ShowPvEPortrait hides
 * those flags and instead shows a star rank sprite and a cropped crest portrait on the right. The
 * left side also carries a consumable indicator and a surrender button that can be shown, hidden
 * or flashed through its FlashingButton. The constructor scales the whole panel by the UI root's
 * minimum height relative to 1080.
 */
using System;
using UnityEngine;

namespace KingdomsClient
{
    public class PlayersInfoPanel : BattlePanel
    {
        private class PVPFlag
        {
            public Transform Transform;
            public UIGridExtended Grid;
            public UILabel Value;
            /// <summary>
            /// InitialisePVPFlag replaces this array with the three pips it finds.
            /// </summary>
            public UISprite[] Pips = new UISprite[3];
        }

        //--------------------------------------
        // Lifecycle
        //--------------------------------------

        public PlayersInfoPanel(GameObject panelObject, UIButtonClick.Clicked surrenderButtonClickCallback)
            : base(panelObject)
        {
            m_leftNameLabel = GetLabel("LeftNameLabel");
            m_leftPortraitTexture = GetTexture("LeftPortraitIcon");
            m_leftBackgroundSprite = GetSprite("LeftNameBackground");
            m_leftConsumableIcon = GetSprite("LeftConsumableIcon");
            // No callback is given for clicks while disabled.
            m_leftSurrenderButton = InitialiseButton("SurrenderButton", surrenderButtonClickCallback, null);
            m_leftConsumable = TransformHelpers.FindIncludingInactive(panelObject.transform, "Flag1").gameObject;
            m_leftTransform = TransformHelpers.FindIncludingInactive(panelObject.transform, "Left");
            
            m_rightNameLabel = GetLabel("RightNameLabel");
            m_rightPortraitTexture = GetTexture("RightPortraitIcon");
            m_rightBackgroundSprite = GetSprite("RightNameBackground");            
            m_rightTransform = TransformHelpers.FindIncludingInactive(panelObject.transform, "Right");

            m_leftPVPFlag = InitialisePVPFlag(GetGrid("LeftFlagGrid"));
            m_rightPVPFlag = InitialisePVPFlag(GetGrid("RightFlagGrid"));

            // Requires an object named UIRoot. A minimum height of 720 gives a scale of 720 / 1080
            // ≈ 0.667.
            panelObject.transform.localScale = Vector3.one * (GameObject.Find("UIRoot").GetComponent<UIRoot>().minimumHeight / 1080.0f);
        }

        //--------------------------------------
        // Public
        //--------------------------------------

        public void ShowPvPPortraits(string leftName, string rightName, Texture leftTexture, Texture rightTexture,
                               int leftRank, int rightRank,
                               int leftMedalIndex, int rightMedalIndex,
                               Color leftColor, Color rightColor)
        {
            Show(true);
            NGUITools.SetActive(m_leftTransform.gameObject, true);
            NGUITools.SetActive(m_rightTransform.gameObject, true);

            UpdateRank(m_leftPVPFlag, leftRank, leftMedalIndex);
            UpdateRank(m_rightPVPFlag, rightRank, rightMedalIndex);

            // The star rank is for PvE only, so it is hidden in PvP.
            Transform rightRankTransform = m_rightTransform.FindChild("NameBorder/Rank");
            if(rightRankTransform != null)
            {
                NGUITools.SetActive(rightRankTransform.gameObject, false);
            }

            // Only the left flag grid is repositioned.
            m_leftPVPFlag.Grid.Reposition();

            m_leftNameLabel.text = leftName;
            m_rightNameLabel.text = rightName;
            // A null texture leaves the previous portrait and material in place.
            if (leftTexture != null)
            {
                m_leftPortraitTexture.mainTexture = leftTexture;
                m_leftPortraitTexture.material = Resources.Load<Material>("Avatar/Materials/CompositeMaterial");
            }

            if (rightTexture != null)
            {
                m_rightPortraitTexture.mainTexture = rightTexture;
                m_rightPortraitTexture.material = Resources.Load<Material>("Avatar/Materials/CompositeMaterial");
                // Resets to the full texture, undoing the crop that ShowPvEPortrait applies.
                m_rightPortraitTexture.uvRect = new Rect(0, 0, 1, 1);
            }

            m_leftBackgroundSprite.color = leftColor.ScaleRGB(HouseColourScale);
            m_rightBackgroundSprite.color = rightColor.ScaleRGB(HouseColourScale);
        }

        public void ShowPvEPortrait(string leftName, string rightName, Color leftColor, Color rightColor, Texture leftTexture, Texture rightTexture, string rankStarsSpriteName)
        {
            Show(true);

            NGUITools.SetActive(m_leftTransform.gameObject, true);
            NGUITools.SetActive(m_rightTransform.gameObject, true);
            // PvE has no PvP ranks, so both flags are hidden.
            NGUITools.SetActive(m_leftPVPFlag.Transform.gameObject, false);
            NGUITools.SetActive(m_rightPVPFlag.Transform.gameObject, false);

            m_leftPVPFlag.Grid.Reposition();

            Transform rightRankTransform = m_rightTransform.FindChild("NameBorder/Rank");
            if (rightRankTransform != null)
            {
                NGUITools.SetActive(rightRankTransform.gameObject, true);
                rightRankTransform.GetComponent<UISprite>().spriteName = rankStarsSpriteName;
            }

            m_leftNameLabel.text = leftName;

            if (leftTexture != null)
            {
                m_leftPortraitTexture.mainTexture = leftTexture;
            }

            m_leftBackgroundSprite.color = leftColor.ScaleRGB(HouseColourScale);

            m_rightNameLabel.text = rightName;
            m_rightBackgroundSprite.color = rightColor.ScaleRGB(HouseColourScale);

            if (rightTexture != null)
            {
                m_rightPortraitTexture.mainTexture = rightTexture;
                // A new material copy is made on each call, so setting its texture leaves the
                // loaded asset unchanged.
                m_rightPortraitTexture.material = MonoBehaviour.Instantiate(Resources.Load<Material>("Crest/Materials/CrestBanner"));
                m_rightPortraitTexture.material.SetTexture("_MainTex", rightTexture);
                // Shows only part of the crest texture; ShowPvPPortraits restores the full
                // rectangle.
                m_rightPortraitTexture.uvRect = new Rect(0.14f, 0.0f, 0.72f, 0.93f);              
            }
        }

        public void ShowConsumable(ConsumableType consumable)
        {
            // The left consumable flag is visible exactly when a consumable other than None is
            // given.
            NGUITools.SetActive(m_leftConsumable, !(consumable == ConsumableType.None));
            if(consumable != ConsumableType.None)
            {
                m_leftConsumableIcon.spriteName = ConsumableTypeInfo.ConsumableBattleSmallIconName(consumable);
            }
        }

        public void ShowSurrenderButton(bool show)
        {
            NGUITools.SetActive(m_leftSurrenderButton.gameObject, show);
        }

        public bool IsSurrenderButtonVisible
        {
            // Reads the button's own active flag, not whether its parents are active.
            get { return m_leftSurrenderButton.gameObject.activeSelf; }
        }

        public void FlashSurrenderButton(bool flash)
        {
            // The surrender button must carry a FlashingButton component.
            FlashingButton flashingButton = m_leftSurrenderButton.GetComponent<FlashingButton>();
            if (flash)
            {
                flashingButton.StartFlash(false);
            }
            else
            {
                flashingButton.StopFlash();
            }
        }
        
        //--------------------------------------
        // Private
        //--------------------------------------

        private PVPFlag InitialisePVPFlag(UIGridExtended flagGrid)
        {
            // The flag root is the Flag0 child of the grid, and its pips and rank label are found
            // under it.
            Transform rank0 = TransformHelpers.FindIncludingInactive(flagGrid.transform, "Flag0");

            return new PVPFlag
            {
                Transform = rank0,
                Grid = flagGrid,
                Value = TransformHelpers.FindIncludingInactive(rank0, "RankLabel").GetComponent<UILabel>(),
                Pips = new[]
                {
                    GetSprite("Pip0", rank0),
                    GetSprite("Pip1", rank0),
                    GetSprite("Pip2", rank0)                
                }
            };
        }

        private void UpdateRank(PVPFlag pvpFlag, int pvpRank, int pvpMedalIndex)
        {
            NGUITools.SetActive(pvpFlag.Transform.gameObject, true);

            for (int i = 0; i < 3; ++i)
            {
                // Pip i turns gold when i ≤ medal index. Index 1 gives gold, gold, dark; -1 makes
                // all three dark; 2 or more makes all gold.
                bool showGold = i <= pvpMedalIndex;
                UISprite pip = pvpFlag.Pips[i].GetComponent<UISprite>();

                string spriteName = pip.spriteName;

                // A name without _dark counts as gold, so the name changes only when its current
                // state differs from the wanted one.
                if (!spriteName.EndsWith("_dark") != showGold)
                {
                    if (spriteName.EndsWith("_dark"))
                    {
                        // Cuts at the first _dark, so repeated calls never stack or lose the
                        // suffix.
                        spriteName = spriteName.Substring(0, spriteName.IndexOf("_dark", StringComparison.Ordinal));
                    }
                    else
                    {
                        spriteName = spriteName + "_dark";
                    }
                }

                pip.spriteName = spriteName;
            }

            pvpFlag.Value.text = pvpRank.ToString();
        }
        
        //--------------------------------------
        // Members
        //--------------------------------------
        
        private readonly UILabel m_leftNameLabel;
        private readonly UILabel m_rightNameLabel;

        private readonly UITexture m_leftPortraitTexture;
        private readonly UITexture m_rightPortraitTexture;

        private readonly UISprite m_leftBackgroundSprite;
        private readonly UISprite m_rightBackgroundSprite;

        private readonly Transform m_leftTransform;
        private readonly Transform m_rightTransform;

        private readonly UIButton m_leftSurrenderButton;

        private readonly GameObject m_leftConsumable;
        private readonly UISprite m_leftConsumableIcon;

        private readonly PVPFlag m_leftPVPFlag;
        private readonly PVPFlag m_rightPVPFlag;
    }
}
