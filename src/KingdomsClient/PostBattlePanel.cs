/*
 * Shows the results screen after a battle: a victory, defeat or surrender title, the battle or
 * opponent name, a staged count-up of experience, rewards and duel medals, and the list of wounded
 * units with a button that heals them all. Setup picks the header colours, works out the rewards
 * on a win, hides or shows each result section, and starts the animation sequence at its first
 * stage. Each frame, PanelFrameStepUpdate refreshes the heal cost and button, then ticks the
 * active animation. When that animation reports done, its sounds stop and the next stage is built,
 * skipping stages that have nothing to show. Confirm stops any running sounds, closes the panel
 * and hands control back to the realm state.
 */
using System;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    //--------------------------------------------------------------------------
    /// <summary>
    /// UI control for the Post-Battle UI.
    /// </summary>
    public class PostBattlePanel : GamePanel
    {
        //..........................................................
        #region Animations

        private PostBattleAnimation m_activeAnimation;

        /// <summary>
        /// Stages run in declaration order because UpdateAnimStage advances with ++, so reordering
        /// members changes the on-screen sequence.
        /// </summary>
        private enum AnimStage
        {
            InitialDelay,
            XPCount,
            XPBounce,
            RewardsCount1,
            RewardsBling1,
            RewardsCount2,
            RewardsBling2,
            PVPMedals,
            /// <summary>
            /// Defined as one past the last real stage, so incrementing from PVPMedals lands on
            /// None and ends the sequence; it must stay last.
            /// </summary>
            None = PVPMedals + 1,
        }

        /// <summary>
        /// The stage being shown; it is advanced in place by UpdateAnimStage and by the skip
        /// branches of SetAnimStage.
        /// </summary>
        private AnimStage m_animStage;

        /// <summary>
        /// Base for a timed step: m_time counts down from m_startTime, and Update returns true once
        /// it reaches zero so the panel can advance.
        /// </summary>
        private abstract class PostBattleAnimation
        {
            /// <summary>
            /// Seconds left; every subclass clamps it at zero so Progress never goes past 1.
            /// </summary>
            protected float m_time;
            protected float m_startTime;
            protected readonly Transform m_section;

            protected PostBattleAnimation(Transform section)
            {
                m_section = section;
            }

            public abstract bool Update(float deltaTime);

            public virtual void StopSounds()
            {
            }

            /// <summary>
            /// Runs from 0 to 1 as m_time drains; for example, start 2 s with 0.5 s left gives 1 -
            /// 0.25 = 0.75. A zero duration yields 1 straight away, so the last frame is drawn at
            /// once and nothing divides by zero.
            /// </summary>
            protected float Progress
            {
                get { return m_startTime > 0f ? 1f - Mathf.Clamp01(m_time / m_startTime) : 1f; }
            }

            /// <summary>
            /// Sets the section's Title widget colour; the null check lets WaitAnimation run with
            /// no section at all.
            /// </summary>
            protected Color TitleColor
            {
                set
                {
                    if (m_section != null)
                    {
                        m_section.FindIncludingInactive("Title").GetComponent<UIWidget>().color = value;
                    }
                }
            }
        }

        /// <summary>
        /// Plain pause before the first visible stage, lasting the configured initial delay and
        /// touching no widgets.
        /// </summary>
        private class WaitAnimation : PostBattleAnimation
        {
            public WaitAnimation(Transform section)
                : base(section)
            {
                m_startTime = ClientRealm.RealmUISettings.BattleResultsSettings.InitialDelay;
                m_time = m_startTime;
            }

            public override bool Update(float deltaTime)
            {
                m_time = Mathf.Max(0f, m_time - deltaTime);
                var done = m_time <= 0f;
                return done;
            }
        }

        /// <summary>
        /// Counts the XP label up from 0 to the gained amount after a short highlight wait, with
        /// start and stop sounds.
        /// </summary>
        private class XPCountAnimation : PostBattleAnimation
        {
            private float m_highlightWait;
            private readonly int m_xpGain;
            private readonly string m_xpString;
            private readonly UILabel m_valueLabel;

            public XPCountAnimation(Transform section, int xpGain, string xpString)
                : base(section)
            {
                // Turns the title from the gray set by PrepAnimSection to white, so the section
                // lights up as its count begins.
                TitleColor = Color.white;
                m_xpGain = xpGain;
                m_xpString = xpString;

                m_valueLabel = m_section.FindIncludingInactive("Value").GetComponent<UILabel>();
                m_valueLabel.text = "0";
                NGUITools.SetActive(m_valueLabel.gameObject, true);

                // Duration grows with the gain but is capped: for example, 50 XP at 0.02 s per
                // unit gives 1.0 s, unless the maximum is lower. With zero gain the duration is 0,
                // so the first Update already reports done.
                m_startTime = Mathf.Min(xpGain * ClientRealm.RealmUISettings.BattleResultsSettings.XPUnitCountTime,
                    ClientRealm.RealmUISettings.BattleResultsSettings.XPMaxCountTime);
                m_time = m_startTime;

                m_highlightWait = ClientRealm.RealmUISettings.BattleResultsSettings.LightUpWait;

                SoundEngine.TriggerUISound("realm_ui_post_battle_animation_xp_start");
            }

            public override bool Update(float deltaTime)
            {
                // The highlight wait runs down first, and only then does the count timer start, so
                // the lit title shows for a moment with the label still at 0.
                m_highlightWait = Mathf.Max(0f, m_highlightWait - deltaTime);
                if (m_highlightWait <= 0f)
                {
                    m_time = Mathf.Max(0f, m_time - deltaTime);
                    // The int cast truncates, so the label reaches the full gain only on the frame
                    // where Progress hits 1.
                    m_valueLabel.text = ((int) Mathf.Lerp(0f, m_xpGain, Progress)) + " " + m_xpString;
                }

                var done = m_time <= 0f;
                return done;
            }

            public override void StopSounds()
            {
                SoundEngine.TriggerUISound("realm_ui_post_battle_animation_xp_stop");
            }
        }

        /// <summary>
        /// Pulses the XP value once after counting: the scale and overbright follow a sine arch
        /// from 0 up to 1 and back to 0.
        /// </summary>
        private class XPBounceAnimation : PostBattleAnimation
        {
            public XPBounceAnimation(Transform section) : base(section)
            {
                m_startTime = ClientRealm.RealmUISettings.BattleResultsSettings.XPBounceTime;
                m_time = m_startTime;
            }

            public override bool Update(float deltaTime)
            {
                m_time = Mathf.Max(0f, m_time - deltaTime);
                // At Progress 0.5 the sine is 1, so the value is drawn at 1 + XPBounceScale size
                // and fully overbright; at both ends it is back to normal.
                var t = Mathf.Sin(Mathf.PI*Progress);
                var xValue = m_section.FindIncludingInactive("Value").GetComponent<UIWidget>();
                xValue.overbright = t;
                xValue.transform.localScale = Vector3.one +
                                              Vector3.one*t*ClientRealm.RealmUISettings.BattleResultsSettings.
                                                  XPBounceScale;

                var done = m_time <= 0f;
                return done;
            }
        }

        /// <summary>
        /// Counts one of the two reward amounts up from 0. Index 0 drives Value1 with Amount1, and
        /// any other index drives Value2 with Amount2.
        /// </summary>
        private class RewardsCountAnimation : PostBattleAnimation
        {
            private float m_highlightWait;
            private readonly int m_rewardValue;
            private readonly UILabel m_valueLabel;

            public RewardsCountAnimation(Transform section, BattleReward rewards, int rewardIndex)
                : base(section)
            {
                m_rewardValue = rewardIndex > 0 ? rewards.Amount2 : rewards.Amount1;
                // Same capped formula as XP, using the reward time settings.
                m_startTime = m_time = RewardAnimTime(m_rewardValue);

                NGUITools.SetActive(m_section.FindIncludingInactive("IconsPanel").gameObject, true);
                NGUITools.SetActive(m_section.FindIncludingInactive("Rewards1").gameObject, true);
                // The second reward row and its icon are shown only when Amount2 is positive, so a
                // single reward leaves one row.
                NGUITools.SetActive(m_section.FindIncludingInactive("Rewards2").gameObject, rewards.Amount2 > 0);

                var value1 = m_section.FindIncludingInactive("Value1").GetComponent<UILabel>();
                var value2 = m_section.FindIncludingInactive("Value2").GetComponent<UILabel>();
                // Value1 is reset only for the first count, so Amount1's final figure stays on
                // screen while the second amount counts up; Value2 is always cleared.
                if (rewardIndex < 1)
                {
                    value1.text = "0";
                }
                value2.text = "0";
                m_valueLabel = rewardIndex > 0 ? value2 : value1;

                var icon1 = m_section.FindIncludingInactive("Icon1");
                var icon2 = m_section.FindIncludingInactive("Icon2");
                NGUITools.SetActive(icon1.gameObject, true);
                icon1.FindIncludingInactive("Image").GetComponent<UISprite>().spriteName =
                    IconTypeInfo.GetIconSpriteName(rewards.Type1);
                NGUITools.SetActive(icon2.gameObject, rewards.Amount2 > 0);
                if (rewards.Amount2 > 0)
                {
                    icon2.FindIncludingInactive("Image").GetComponent<UISprite>().spriteName =
                        IconTypeInfo.GetIconSpriteName(rewards.Type2);
                }

                // Only the first reward count waits and lights the title; the second one follows
                // straight on, since the section is already lit.
                m_highlightWait = rewardIndex == 0 ? ClientRealm.RealmUISettings.BattleResultsSettings.LightUpWait : 0f;
                if (m_highlightWait > 0f)
                {
                    TitleColor = Color.white;
                }

                SoundEngine.TriggerUISound("realm_ui_post_battle_animation_loot_start");
            }

            /// <summary>
            /// Same wait-then-count pattern as XPCountAnimation, without a unit suffix on the
            /// label.
            /// </summary>
            public override bool Update(float deltaTime)
            {
                m_highlightWait = Mathf.Max(0f, m_highlightWait - deltaTime);
                if (m_highlightWait <= 0f)
                {
                    m_time = Mathf.Max(0f, m_time - deltaTime);
                    m_valueLabel.text = ((int) (m_rewardValue*Progress)).ToString();
                }

                var done = m_time <= 0f;
                return done;
            }

            public override void StopSounds()
            {
                SoundEngine.TriggerUISound("realm_ui_post_battle_animation_loot_stop");
            }

            /// <summary>
            /// Returns amount × per-unit time, clamped to the maximum count time.
            /// </summary>
            private float RewardAnimTime(int rewardAmount)
            {
                return Mathf.Min(rewardAmount * ClientRealm.RealmUISettings.BattleResultsSettings.RewardUnitCountTime,
                    ClientRealm.RealmUISettings.BattleResultsSettings.RewardMaxCountTime);
            }
        }

        /// <summary>
        /// Plays a flash on one reward after it has counted: its row swells, and its "Bright"
        /// sprite fades in, spins and grows along a sine arch.
        /// </summary>
        private class RewardsBlingAnimation : PostBattleAnimation
        {
            private readonly Transform m_icon;
            private readonly Transform m_iconBling;
            private readonly Transform m_rewardsSection;

            public RewardsBlingAnimation(Transform section, int rewardIndex)
                : base(section)
            {
                // Index 0 maps to "Rewards1" and index 1 to "Rewards2".
                m_rewardsSection = m_section.FindIncludingInactive("Rewards" + (rewardIndex + 1));
                var icon1 = m_section.FindIncludingInactive("Icon1");
                var icon2 = m_section.FindIncludingInactive("Icon2");

                m_icon = rewardIndex < 1 ? icon1 : icon2;
                m_iconBling = m_icon.FindIncludingInactive("Bright");
                m_iconBling.GetComponent<UISprite>().alpha = 0f;
                // A random start angle makes each flash look different.
                m_iconBling.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
                NGUITools.SetActive(m_iconBling.gameObject, true);

                m_startTime = ClientRealm.RealmUISettings.BattleResultsSettings.RewardBlingTime;
                m_time = m_startTime;

                // The flashing icon is drawn at depth 3 above the other at 2, with each Bright
                // sprite one step below its own icon, so the growing glow sits behind its image
                // but over the neighbouring icon.
                var depth1 = rewardIndex < 1 ? 3 : 2;
                var depth2 = rewardIndex < 1 ? 2 : 3;
                icon1.GetComponent<UIWidget>().depth = depth1;
                icon1.FindIncludingInactive("Image").GetComponent<UIWidget>().depth = depth1;
                icon1.FindIncludingInactive("Bright").GetComponent<UIWidget>().depth = depth1 - 1;
                icon2.GetComponent<UIWidget>().depth = depth2;
                icon2.FindIncludingInactive("Image").GetComponent<UIWidget>().depth = depth2;
                icon2.FindIncludingInactive("Bright").GetComponent<UIWidget>().depth = depth2 - 1;
            }

            /// <summary>
            /// The row scale, glow alpha, overbright and glow scale all share t = sin(π·Progress),
            /// so they peak halfway through and fall back to rest at the end.
            /// </summary>
            public override bool Update(float deltaTime)
            {
                m_time = Mathf.Max(0f, m_time - deltaTime);
                var t = Mathf.Sin(Mathf.PI*Progress);
                m_rewardsSection.localScale = Vector3.one +
                                              Vector3.one*t*ClientRealm.RealmUISettings.BattleResultsSettings.
                                                  RewardScale;

                var gain = t;
                var xBling = m_iconBling.GetComponent<UIWidget>();
                xBling.alpha = gain*ClientRealm.RealmUISettings.BattleResultsSettings.RewardBlingAlpha;
                xBling.overbright = gain;
                m_iconBling.localRotation = Quaternion.Euler(0, 0, m_iconBling.localRotation.z +
                                                                   Progress*
                                                                   ClientRealm.RealmUISettings.BattleResultsSettings.
                                                                       RewardBlingRotate);
                m_iconBling.localScale = Vector3.one +
                                         Vector3.one*t*
                                         ClientRealm.RealmUISettings.BattleResultsSettings.RewardBlingScaleMore;

                var done = m_time <= 0f;
                return done;
            }
        }

        /// <summary>
        /// Fades duel medal pips from the old count to the new one and shows the new rank number
        /// straight away.
        /// </summary>
        private class PVPMedalAnimation : PostBattleAnimation
        {
            /// <summary>
            /// Number of pips looked up, named "Pip0" to "Pip2"; counts above three still fill only
            /// these.
            /// </summary>
            private const int MaxMedalCount = 3;
            private float m_highlightWait;
            private readonly bool[] m_oldPipStates = new bool[MaxMedalCount];
            private readonly bool[] m_newPipStates = new bool[MaxMedalCount];

            public PVPMedalAnimation(Transform section, int oldMedalCount, int newMedalCount, int newRank)
                : base(section)
            {
                NGUITools.SetActive(m_section.FindIncludingInactive("Display").gameObject, true);

                // Pip i is lit when i is below the count: for example, old 1 and new 2 give pip 0
                // on in both states and pip 1 fading from 0 to 1.
                for (int i = 0; i < MaxMedalCount; i++)
                {
                    var pipWidget = m_section.FindIncludingInactive("Pip" + i).GetComponent<UIWidget>();
                    m_oldPipStates[i] = i < oldMedalCount;
                    m_newPipStates[i] = i < newMedalCount;
                    pipWidget.alpha = i < oldMedalCount ? 1 : 0;
                }
                var valueLabel = m_section.FindIncludingInactive("Value").GetComponent<UILabel>();
                NGUITools.SetActive(valueLabel.gameObject, true);
                valueLabel.text = newRank.ToString();

                m_highlightWait = ClientRealm.RealmUISettings.BattleResultsSettings.LightUpWait;
                TitleColor = Color.white;
                m_startTime = ClientRealm.RealmUISettings.BattleResultsSettings.MedalsChangeTime;
                m_time = m_startTime;
            }

            public override bool Update(float deltaTime)
            {
                m_highlightWait = Mathf.Max(0f, m_highlightWait - deltaTime);
                if (m_highlightWait <= 0f)
                {
                    m_time = Mathf.Max(0f, m_time - deltaTime);

                    for (int i = 0; i < MaxMedalCount; i++)
                    {
                        // Only pips whose state changes are touched, so unchanged pips keep the
                        // alpha set in the constructor.
                        if (m_oldPipStates[i] != m_newPipStates[i])
                        {
                            var pipWidget = m_section.FindIncludingInactive("Pip" + i).GetComponent<UIWidget>();
                            pipWidget.alpha = Mathf.Lerp(m_oldPipStates[i] ? 1 : 0, m_newPipStates[i] ? 1 : 0,
                                Progress);
                        }
                    }
                }

                var done = m_time <= 0f;
                return done;
            }
        }

        #endregion

        //..........................................................

        #region Variables

        private readonly UISprite m_headerBackgroundSprite;
        private readonly UISprite m_headerHighlightSprite;
        private readonly UILabel m_battleNameLabel;
        private readonly UILabel m_healButtonLabel;
        private readonly UILabel m_healValue;
        private readonly UIButton m_healButton;
        private readonly UIGridExtended m_sectionsGrid;
        private readonly UIGridExtended m_unitsGrid;
        private readonly UILabel m_listHeaderLabel;
        private readonly Transform m_unitCardTransform;
        private readonly UILabel m_titleLabel;
        private readonly Transform m_xpSection;
        private readonly Transform m_rewardsSection;
        private readonly Transform m_pvpSection;

        // state data
        private KingdomsRealm.BattleReward m_rewards;
        /// <summary>
        /// The battle result passed to Setup; the animation stages, the wounded list and Confirm
        /// all read it, so Setup must run before the panel updates.
        /// </summary>
        private CompletedBattleInfo m_completedBattleInfo;


        #endregion

        #region Public methods and Properties

        //-------------------------------------------------------
        /// <summary> 
        /// Create and initialise the Post-Battle UI control.
        /// </summary> 
        //-------------------------------------------------------
        public PostBattlePanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.PostBattlePanel, null)
        {
            // Looks up all widgets once here; the fields are readonly, so the hierarchy names must
            // exist in the panel prefab.
            m_titleLabel = GetTitleLabel();

            m_unitsGrid = Transform.FindIncludingInactive("UnitsGrid").GetComponent<UIGridExtended>();
            m_sectionsGrid = Transform.FindIncludingInactive("Sections").GetComponent<UIGridExtended>();

            var headerTrans = Transform.FindIncludingInactive("Header");
            m_headerBackgroundSprite = headerTrans.GetComponent<UISprite>();
            m_headerHighlightSprite = headerTrans.FindIncludingInactive("Highlight").GetComponent<UISprite>();
            m_battleNameLabel = Transform.FindIncludingInactive("BattleName").GetComponent<UILabel>();

            // Prep the xp and rewards sections for animation.
            m_xpSection = Transform.FindIncludingInactive("XPSection");
            // Passing false hides each result section until Setup decides which ones apply.
            PrepAnimSection(m_xpSection, LocalizedStringID.Experience_Title, false);

            m_rewardsSection = Transform.FindIncludingInactive("RewardsSection");
            PrepAnimSection(m_rewardsSection, LocalizedStringID.Missions_Reward, false);

            m_pvpSection = Transform.FindIncludingInactive("PVPSection");
            PrepAnimSection(m_pvpSection, LocalizedStringID.Friends_Header_DuelRank, false);

            var healTrans = Transform.FindIncludingInactive("HealSquareButton");
            m_healButton = healTrans.GetComponent<UIButton>();
            healTrans.GetComponent<UIButtonClick>().OnClicked = OnHealClicked;
            healTrans.GetComponent<UIButtonClick>().OnClickedDisabled = OnHealClickedWhenDisabled;
            m_healButtonLabel = Transform.FindIncludingInactive("HealAllLabel").GetComponent<UILabel>();
            m_healValue = Transform.FindIncludingInactive("HealValue").GetComponent<UILabel>();
            m_listHeaderLabel = Transform.FindIncludingInactive("WoundedHeader").GetComponent<UILabel>();

            Transform button = Transform.FindIncludingInactive("Confirm");
            var buttonClick = button.GetComponent<UIButtonClick>();
            buttonClick.OnClicked = this.OnConfirmClicked;

            // The first UnitCard is kept as a template: deactivated, flagged HideAndDontSave and
            // detached from the grid, so the grid's Reposition ignores it and the clearing loop in
            // ShowWoundedUnitsSection never destroys it.
            m_unitCardTransform = m_unitsGrid.transform.FindIncludingInactive("UnitCard");
            NGUITools.SetActive(m_unitCardTransform.gameObject, false);
            m_unitCardTransform.hideFlags = HideFlags.HideAndDontSave;
            m_unitCardTransform.parent = null;

            // The no-wounded text is localized once here; ShowWoundedUnitsSection only toggles its
            // visibility.
            InitialiseLabel("NoWoundedMessage", LocalizedStringID.PostBattle_FriendlyDuel_NoWounded, null);
        }

        /// <summary>
        /// Always true, so the panel stays until the player presses Confirm.
        /// </summary>
        public override bool UserMustClose
        {
            get { return true; }
        }

        /// <summary>
        /// Fills the panel for one completed battle and restarts the animation sequence from
        /// InitialDelay.
        /// </summary>
        public void Setup(CompletedBattleInfo completedBattleInfo)
        {
            m_completedBattleInfo = completedBattleInfo;
            var color = Client.Instance.SharedUISettings;
            if (completedBattleInfo.PlayerWon)
            {
                m_titleLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.PostBattle_Title_Victory);
                m_headerBackgroundSprite.color = color.WinningPanelColorBackground;
                m_headerHighlightSprite.color = color.WinningPanelColorForeground;
                // Rewards are computed only on a win, from difficulty, bonus, battle ID and the
                // friendly flag.
                m_rewards = ClientRealmState.GetBattleReward(completedBattleInfo.Difficulty,
                    completedBattleInfo.RewardBonus, completedBattleInfo.BattleID, completedBattleInfo.Friendly,
                    m_clientRealm.BattleSystemSettings);
            }
            else
            {
                m_titleLabel.text = completedBattleInfo.Surrendered
                    ? LanguageManager.GetLocalizedString(LocalizedStringID.PostBattle_Surrendered)
                    : LanguageManager.GetLocalizedString(LocalizedStringID.PostBattle_Title_Defeat);
                m_headerBackgroundSprite.color = color.LosingPanelColorBackground;
                m_headerHighlightSprite.color = color.LosingPanelColorForeground;
                m_rewards = null;
            }

            // The XP section is always shown, rewards only with a positive first amount, and the
            // medal section only for duel battles.
            PrepAnimSection(m_xpSection, LocalizedStringID.Experience_Title, true);
            PrepAnimSection(m_rewardsSection, LocalizedStringID.Missions_Reward,
                m_rewards != null && m_rewards.Amount1 > 0);
            PrepAnimSection(m_pvpSection, LocalizedStringID.Friends_Header_DuelRank, m_completedBattleInfo.WasDuelBattle);
            m_animStage = AnimStage.InitialDelay;
            // Builds the first animation right away, so the next frame update already ticks the
            // initial delay.
            SetAnimStage(m_animStage);

            ShowWoundedUnitsSection();
            // This value is used only for non-PVP battles, where it is parsed as a
            // LocalizedStringID name.
            string missionName = ClientRealmState.GetMissionIDFromName(completedBattleInfo.BattleID);

            // Battle IDs that are "PVP" after trimming show an opponent line; any other ID must
            // name a LocalizedStringID member through the mission lookup, or Enum.Parse throws.
            if (completedBattleInfo.BattleID.Trim() != "PVP")
            {
                LocalizedStringID missionId = (LocalizedStringID) Enum.Parse(typeof(LocalizedStringID), missionName);
                m_battleNameLabel.text = LanguageManager.GetLocalizedString(missionId);
            }
            else
            {
                // A null or empty opponent name falls back to a fixed placeholder before
                // formatting.
                var opponentName = string.IsNullOrEmpty(completedBattleInfo.OpponentName)
                    ? "*Anonymous*"
                    : completedBattleInfo.OpponentName;

                // The header string depends on both the win flag and the surrender flag, and gets
                // the opponent name as its format argument.
                LocalizedStringID battleResult;
                if (completedBattleInfo.PlayerWon)
                {
                    battleResult = completedBattleInfo.Surrendered
                        ? LocalizedStringID.PostBattle_Header_WeSurrended
                        : LocalizedStringID.PostBattle_Header_WeBeat;
                }
                else
                {
                    battleResult = completedBattleInfo.Surrendered
                        ? LocalizedStringID.PostBattle_Header_WeSurrender
                        : LocalizedStringID.PostBattle_Header_WeLost;
                }

                m_battleNameLabel.text = string.Format(
                    LanguageManager.GetLocalizedString(battleResult), opponentName);
            }

            m_healButtonLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.UI_Action_ReinforceAll);
            m_listHeaderLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.PostBattle_WoundedUnits);
        }


        /// <summary>
        /// Rebuilds the wounded list after fresh realm data arrives, so healing done through the
        /// button shows up on the cards.
        /// </summary>
        public override void PostRealmDeserialization(int ackID)
        {
            ShowWoundedUnitsSection();
        }

        /// <summary>
        /// Heal cost and button state are recomputed every frame, so they follow gold and wound
        /// changes without any event; the animation then advances by the same delta time.
        /// </summary>
        public override void PanelFrameStepUpdate(float deltaTime)
        {
            m_healValue.text = ClientRealmState.GetHealAssignedUnitsGoldCost(ClientRealmState.ClientRealm.
                BattleSystemSettings.HealSettings).ToString() + " <Gold>";
            m_healButton.isEnabled = ClientRealmState.CanHealAssignedUnits(ClientRealmState.ClientRealm.
                BattleSystemSettings.HealSettings);

            UpdateAnimStage(deltaTime);
        }

        /// <summary>
        /// When valid is false the whole section is hidden. Otherwise its title is localized and
        /// dimmed to gray, and every child except the title and those whose names start with "Dark"
        /// is deactivated, leaving the animations to switch parts on. The grid is repositioned on
        /// every call so the layout closes up around hidden sections.
        /// </summary>
        private void PrepAnimSection(Transform section, LocalizedStringID label, bool valid)
        {
            NGUITools.SetActive(section.gameObject, valid);
            if (valid)
            {
                // Don't hide the title or the dark panel.
                Transform useSection = section.FindIncludingInactive("Title");
                useSection.GetComponent<UILabel>().text =
                    LanguageManager.GetLocalizedString(label);
                useSection.GetComponent<UIWidget>().color = Color.gray;
                // Only activate things that should be active at the start of the animation
                foreach (
                    Transform child in section)
                {
                    NGUITools.SetActive(child.gameObject,
                        (child == useSection ||
                         child.name.StartsWith("Dark")));
                }
            }
            m_sectionsGrid.GetComponent<UIGridExtended>().Reposition();
        }

        /// <summary>
        /// StopSounds runs before moving on, so each animation's stop cue plays exactly when its
        /// count ends.
        /// </summary>
        private void UpdateAnimStage(float deltaTime)
        {
            if (m_activeAnimation != null)
            {
                var done = m_activeAnimation.Update(deltaTime);
                if (done)
                {
                    m_activeAnimation.StopSounds();
                    SetAnimStage(++m_animStage);
                }
            }
        }

        /// <summary>
        /// Builds the animation for a stage. Stages with nothing to show call themselves again with
        /// the next stage in the same frame; for example, with Amount1 5 and Amount2 0,
        /// RewardsCount2 skips through RewardsBling2 on to PVPMedals.
        /// </summary>
        private void SetAnimStage(AnimStage stage)
        {
            switch (stage)
            {
                case AnimStage.None:
                    // Leaving no active animation ends the sequence for good, since only Setup
                    // restarts it.
                    m_activeAnimation = null;
                    break;
                case AnimStage.InitialDelay:
                    m_activeAnimation = new WaitAnimation(null);
                    break;
                case AnimStage.XPCount:
                    // Negative experience is clamped to 0 so the count never runs backwards.
                    m_activeAnimation = new XPCountAnimation(m_xpSection, Mathf.Max(0, m_completedBattleInfo.Experience),
                        LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Header_EXP));
                    break;
                case AnimStage.XPBounce:
                    m_activeAnimation = new XPBounceAnimation(m_xpSection);
                    break;
                case AnimStage.RewardsCount1:
                    // After a defeat m_rewards is null, so both reward stages fall through to the
                    // medal stage.
                    if (m_rewards == null || m_rewards.Amount1 <= 0)
                    {
                        SetAnimStage(++m_animStage);
                    }
                    else
                    {
                        m_activeAnimation = new RewardsCountAnimation(m_rewardsSection, m_rewards, 0);
                    }
                    break;
                case AnimStage.RewardsBling1:
                    if (m_rewards == null || m_rewards.Amount1 <= 0)
                    {
                        SetAnimStage(++m_animStage);
                    }
                    else
                    {
                        m_activeAnimation = new RewardsBlingAnimation(m_rewardsSection, 0);
                    }
                    break;
                case AnimStage.RewardsCount2:
                    if (m_rewards == null || m_rewards.Amount2 <= 0)
                    {
                        SetAnimStage(++m_animStage);
                    }
                    else
                    {
                        m_activeAnimation = new RewardsCountAnimation(m_rewardsSection, m_rewards, 1);
                    }
                    break;
                case AnimStage.RewardsBling2:
                    if (m_rewards == null || m_rewards.Amount2 <= 0)
                    {
                        SetAnimStage(++m_animStage);
                    }
                    else
                    {
                        m_activeAnimation = new RewardsBlingAnimation(m_rewardsSection, 1);
                    }
                    break;
                case AnimStage.PVPMedals:
                    // The new rank is a copy of the current one, changed by the battle result
                    // unless the fight was friendly; the stored rank itself is left as it is.
                    var newPVPRank = new PVPRank(ClientRealmState.PVPRank);
                    if (!m_completedBattleInfo.Friendly)
                    {
                        newPVPRank.Modify(m_completedBattleInfo.PlayerWon, false);
                    }

                    // Outside duels this goes straight to None while m_animStage stays PVPMedals;
                    // the null animation stops any further advancing.
                    if (!m_completedBattleInfo.WasDuelBattle)
                    {
                        //  "Only gain medals in Duel"
                        SetAnimStage(AnimStage.None);
                    }
                    else
                    {
                        // MedalIndex is shifted by one to get the number of lit pips.
                        m_activeAnimation = new PVPMedalAnimation(m_pvpSection,
                            ClientRealmState.PVPRank.MedalIndex + 1, newPVPRank.MedalIndex + 1, newPVPRank.Rank);
                    }
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the wounded-unit cards from the template, one card for each assigned unit the
        /// realm state marks as wounded.
        /// </summary>
        private void ShowWoundedUnitsSection()
        {
            // The loop relies on NGUITools.Destroy detaching the child at once; Unity's plain
            // Destroy is deferred to the end of the frame, so childCount would not drop and the
            // loop would spin.
            while (m_unitsGrid.transform.childCount > 0)
            {
                NGUITools.Destroy(m_unitsGrid.transform.GetChild(0).gameObject);
            }

            // show the damaged units.
            foreach (var unitConfig in ClientRealmState.MilitaryConfig.GetAssignedUnits())
            {
                var unit = ClientRealmState.MilitaryConfig.GetUnit(unitConfig.ID);
                if (ClientRealmState.IsUnitWounded(unitConfig.ID))
                {
                    // clone the unit card
                    var cardTransform = NGUITools.AddChild(m_unitsGrid.gameObject, m_unitCardTransform.gameObject).
                        transform;

                    // Clones inherit the template's HideAndDontSave flag and inactive state, so
                    // both are reset to make the card visible and part of the scene.
                    cardTransform.hideFlags = HideFlags.None;
                    NGUITools.SetActive(cardTransform.gameObject, true);

                    var rankLabel = cardTransform.FindIncludingInactive("Rank").GetComponent<UILabel>();
                    rankLabel.text = string.Empty;
                    // Shows one star per rank step, RankIndex + 1 in all; for example, index 2
                    // gives three star tokens.
                    for (var star = 0;
                        star < unit.RankIndex + 1;
                        star++)
                    {
                        rankLabel.text += "<Star>";
                    }

                    var image = cardTransform.FindIncludingInactive("Image").GetComponent<UISprite>();
                    image.spriteName = UnitTypeInfo.GetPortraitSpriteName(unit.Type, false);
                }
            }

            // The no-wounded message is tied to the friendly flag alone, not to whether any cards
            // were created.
            NGUITools.SetActive(Transform.FindIncludingInactive("NoWoundedMessage").gameObject,
                m_completedBattleInfo.Friendly);

            // update the cards.
            m_unitsGrid.GetComponent<UIGridExtended>().Reposition();
        }

        /// <summary>
        /// Sends the heal request; the cost and button update on later frames through
        /// PanelFrameStepUpdate.
        /// </summary>
        private void OnHealClicked(GameObject button)
        {
            this.ClientRealmState.IssueHealAssignedUnits();
        }

        /// <summary>
        /// Explains why the disabled button does nothing: no wounded units, or too little gold for
        /// the current cost; in any other case no message is shown.
        /// </summary>
        private void OnHealClickedWhenDisabled(GameObject button)
        {
            if (!this.ClientRealmState.HasWoundedAssignedUnits())
            {
                this.ClientRealmState.ShowMessage(LocalizedStringID.ArmySetup_Message_NoHealUnits, false, 0f, true);
            }
            else
            {
                Int32 healCost = this.ClientRealmState.GetHealAssignedUnitsGoldCost(this.ClientRealmState.ClientRealm.
                    BattleSystemSettings.HealSettings);
                if (this.ClientRealmState.GetResourceAmount(ResourceType.Gold) < healCost)
                {
                    ShowInsufficientResourcesMessage(button, healCost, true);
                }
            }
        }

        /// <summary>
        /// A running animation never reaches its own stop, so its sounds are cut here before the
        /// panel hides.
        /// </summary>
        private void OnConfirmClicked(GameObject button)
        {
            if (m_activeAnimation != null)
            {
                m_activeAnimation.StopSounds();
            }

            GamePanelManager.HideCurrentPanel(false);

            ClientRealmState.OnUserConfirmedBattleResults();

            // The PVP celebration is offered only after a won duel whose rank the realm state
            // reports as changed, checked after the results are confirmed.
            if (m_completedBattleInfo.PlayerWon &&
                m_completedBattleInfo.WasDuelBattle &&
                ClientRealmState.PVPRank.Changed)
            {
                GamePanelManager.TryShowCelebrationPanel(CelebrationType.PVP);
            }
        }

        #endregion
    }
}
