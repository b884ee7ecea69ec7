/*
 * Builds and drives NGUI battle panels. BattlePanel wraps a panel object: it finds child widgets
 * by name, including inactive ones, wires click callbacks into UIButtonClick components, and shows
 * or hides the object with a fade-in that FramestepUpdate drives. AdvisorBattlePanel adds a
 * message label and a confirm button that can flash. ButtonsBattlePanel builds one button per
 * artillery and per army power by cloning a template, and tracks which button is selected. Any
 * BattleButton passed through InitialiseButton is registered with the running ClientBattle.
 */
namespace KingdomsClient
{
    using System.Collections.Generic;
    using KingdomsBattle;
    using UnityEngine;

    class AdvisorBattlePanel : BattlePanel
    {
        private readonly UILabel m_messageLabel;
        private readonly FlashingButton m_button;
        private readonly bool m_flashButton;

        public AdvisorBattlePanel(GameObject panelObject, bool flashButton, UIButtonClick.Clicked buttonClickedCallback) : base(panelObject)
        {
            // The confirm button is the child named "Confirm"; its FlashingButton component is
            // kept for starting and stopping the flash.
            m_button = InitialiseButton("Confirm", buttonClickedCallback).gameObject.GetComponent<FlashingButton>();
            m_messageLabel = InitialiseLabel("Message");
            m_flashButton = flashButton;
        }

        /// <summary>
        /// Replaces the message on every call; the button is shown or hidden per call, and
        /// base.Show only restarts the fade when the panel was inactive.
        /// </summary>
        public void Show(LocalizedStringID messageID, bool showButton = true)
        {
            m_messageLabel.text = LanguageManager.GetLocalizedString(messageID);

            NGUITools.SetActive(m_button.gameObject, showButton);
            if (m_flashButton)
            {
                m_button.StartTutorialFlash();
            }

            base.Show();
        }

        /// <summary>
        /// Stops the flash before deactivating, so a panel shown again later starts from a
        /// non-flashing button.
        /// </summary>
        public override void Hide()
        {
            if (m_flashButton)
            {
                m_button.StopTutorialFlash();
            }
            base.Hide();
        }
    }
    
    public class BattleButton : FlashingButton
    {
    }

    public class BattlePanel
    {
        public const float HouseColourScale = 0.7f;

        public GameObject GameObject { get; private set; }
        private readonly UIPanel m_panel;

        protected BattlePanel(GameObject panelObject)
        {
            GameObject = panelObject;
            m_panel = panelObject.GetComponent<UIPanel>();
            // Panels start fully transparent; FramestepUpdate brings them up.
            m_panel.alpha = 0.0f;
        }

        public bool IsVisible
        {
            get 
            {
                return NGUITools.GetActive(GameObject);
            }
        }

        /// <summary>
        /// Acts only on a change of state: becoming active resets alpha to 0 to restart the fade,
        /// while a repeated Show on an active panel leaves the current alpha alone.
        /// </summary>
        public void Show(bool show = true)
        {
            if (!GameObject.activeSelf && show)
            {
                if (m_panel != null)
                {
                    m_panel.alpha = 0.0f;
                }
                NGUIHelpers.SetActive(GameObject, true);
            }
            else if (GameObject.activeSelf && !show)
            {
                NGUIHelpers.SetActive(GameObject, false);
            }
        }

        public virtual void Hide()
        {
            Show(false);
        }

        public void FramestepUpdate(float deltaTime)
        {
            // Fades in at 5 alpha per second, so a full fade takes 0.2 seconds. Each step is
            // capped at 0.2 seconds; e.g. a 0.016 frame adds 0.08, and a 1-second stall adds at
            // most 1.0 instead of overshooting, with the result clamped to 1.
            if (m_panel != null && m_panel.alpha < 1.0f)
            {
                deltaTime = Mathf.Min(0.2f, deltaTime);
                m_panel.alpha = Mathf.Min(1.0f, m_panel.alpha + 5.0f * deltaTime);
            }
        }

        protected LanguageManager LanguageManager
        {
            get { return ClientBattle.LanguageManager; }
        }

        /// <summary>
        /// These lookups search the panel's subtree, including inactive objects, and return
        /// whatever GetComponent gives for the named child.
        /// </summary>
        protected UIWidget GetWidget(string widgetName)
        {
            return TransformHelpers.FindIncludingInactive(GameObject.transform,
                                                   widgetName).GetComponent<UIWidget>();
        }

        protected UILabel GetLabel(string labelName)
        {
            return TransformHelpers.FindIncludingInactive(GameObject.transform,
                                                   labelName).GetComponent<UILabel>();
        }

        /// <summary>
        /// searchStartTransform lets the caller search under another subtree; it defaults to the
        /// panel root.
        /// </summary>
        protected UISprite GetSprite(string gameObjectName, Transform searchStartTransform = null)
        {
            return TransformHelpers.FindIncludingInactive(searchStartTransform ?? GameObject.transform,
                                                   gameObjectName).GetComponent<UISprite>();
        }

        protected UITexture GetTexture(string gameObjectName)
        {
            return TransformHelpers.FindIncludingInactive(GameObject.transform,
                                                   gameObjectName).GetComponent<UITexture>();
        }

        protected UIGridExtended GetGrid(string gameObjectName)
        {
            return TransformHelpers.FindIncludingInactive(GameObject.transform,
                                                   gameObjectName).GetComponent<UIGridExtended>();
        }

        /// <summary>
        /// Resolves the localized text and passes it on as the label text.
        /// </summary>
        protected UIButton InitialiseButton(string gameObjectName,
                                            UIButtonClick.Clicked onClicked,
                                            UIButtonClick.Clicked onClickedDisabled,
                                            LocalizedStringID labelID)
        {
            return InitialiseButton(gameObjectName, onClicked, onClickedDisabled, LanguageManager.GetLocalizedString(labelID));
        }
        
        /// <summary>
        /// Finds the UIButtonClick on the named child of the panel, then wires it up.
        /// </summary>
        protected UIButton InitialiseButton(string gameObjectName, UIButtonClick.Clicked onClicked,
                                            UIButtonClick.Clicked onClickedDisabled = null, string labelName = null,
                                            int buttonID = 0)
        {
            var transform = TransformHelpers.FindIncludingInactive(GameObject.transform, gameObjectName);
            UIButtonClick buttonClick = transform.GetComponent<UIButtonClick>();
            return InitialiseButton(buttonClick, onClicked, onClickedDisabled, labelName, buttonID);
        }

        protected static UIButton InitialiseButton(UIButtonClick buttonClick, UIButtonClick.Clicked onClicked,
                                           UIButtonClick.Clicked onClickedDisabled = null, string labelName = null,
                                           int buttonID = 0)
        {
            // The ID and both callbacks are overwritten on every call, so initialising a button
            // again replaces its earlier handlers.
            buttonClick.ID = buttonID;
            buttonClick.OnClicked = onClicked;
            buttonClick.OnClickedDisabled = onClickedDisabled;
            
            // Only direct children are searched, and the first UILabel found gets the text.
            if (labelName != null)
            {
                foreach (Transform child in buttonClick.transform)
                {
                    var label = child.GetComponent<UILabel>();
                    if (label != null)
                    {
                        label.text = labelName;
                        break;
                    }
                }
            }

            // Buttons that are BattleButtons are also handed to the running ClientBattle.
            var battleButton = buttonClick as BattleButton;
            if (battleButton != null)
            {
                ClientBattle.Instance.AddButton(battleButton);
            }

            return buttonClick.GetComponent<UIButton>();
        }

        /// <summary>
        /// With no text given, the label keeps whatever text it already has.
        /// </summary>
        protected UILabel InitialiseLabel(string gameObjectName = "Label", string labelText = null)
        {
            var label = TransformHelpers.FindIncludingInactive(GameObject.transform,
                                                gameObjectName).GetComponent<UILabel>();
            if (labelText != null)
            {
                label.text = labelText;
            }

            return label;
        }

        /// <summary>
        /// Resolves text through Client.Instance's language manager, unlike the LanguageManager
        /// property, which uses ClientBattle's.
        /// </summary>
        protected UILabel InitialiseLabel(string gameObjectName, LocalizedStringID labelID)
        {
            return InitialiseLabel(gameObjectName, Client.Instance.LanguageManager.GetLocalizedString(labelID));
        }

    }

    public class ButtonsBattlePanel : BattlePanel
    {
        public delegate void ButtonClickedCallback(ButtonsBattlePanelButton button);
        public event ButtonClickedCallback OnButtonClicked;

        public ButtonsBattlePanelButton SelectedButton { get; private set; }
        
        private readonly List<ButtonsBattlePanelButton> m_buttons = new List<ButtonsBattlePanelButton>();

        /// <summary>
        /// Buttons are added for artilleries from last to first, then for powers from last to
        /// first, so m_buttons ends with the army's first power; ToggleButton and the layout both
        /// depend on this order.
        /// </summary>
        public ButtonsBattlePanel(GameObject panelObject, ArmyView army) : base(panelObject)
        {
            var buttonTemplateTransform = TransformHelpers.FindIncludingInactive(GameObject.transform, "Button");

            for (int index = army.Artilleries.Length - 1; index >= 0; --index)
            {
                ArtilleryView artillery = army.Artilleries[index];
                AddButton(buttonTemplateTransform, artillery);
            }

            for (int powerIndex = army.Model.Powers.Length - 1; powerIndex >= 0; --powerIndex)
            {
                AddButton(buttonTemplateTransform, army.Model.Powers[powerIndex].Type, army);
            }
            // The template object becomes the first button, so it is destroyed only when the army
            // yields no buttons at all.
            if (m_buttons.Count == 0)
            {
                // Disable the power buttons since the unit has no active powers
                Object.Destroy(buttonTemplateTransform.gameObject);
            }
        }

        public void ToggleButton(int buttonIndex)
        {
            // Counts from the end of m_buttons. E.g. with 2 artilleries and 3 powers the list is
            // art1, art0, pow2, pow1, pow0, so index 0 toggles pow0 and index 4 toggles art1. An
            // index at or beyond the count is ignored.
            if (buttonIndex < m_buttons.Count)
            {
                m_buttons[m_buttons.Count - 1 - buttonIndex].Execute();
            }
        }

        public void SetPowerRechargeProgress(PowerType powerType, float progress)
        {
            // Every button with a matching power type gets the progress.
            foreach (var button in m_buttons)
            {
                if (button.PowerType == powerType)
                {
                    button.RechargeProgress = progress;
                }
            }
        }

        public void SetArtilleryRechargeProgress(ArtilleryView artillery, float progress)
        {
            foreach (var button in m_buttons)
            {
                // Matches the artillery by reference.
                if (button.Artillery == artillery)
                {
                    button.RechargeProgress = progress;
                }
            }
        }

        public void Deselect()
        {
            if (SelectedButton != null)
            {
                SelectedButton.Deselect();
                SelectedButton = null;
            }
        }

        /// <summary>
        /// Count shows every power button, any other type shows only the matching one, and None
        /// hides them all. Buttons whose own type is None are left as they are.
        /// </summary>
        public void ShowPower(PowerType powerType = PowerType.Count)
        {
            foreach (var button in m_buttons)
            {
                if (button.PowerType == PowerType.None)
                {
                    continue;
                }

                button.Show(powerType == PowerType.Count || powerType == button.PowerType);
            }
        }

        /// <summary>
        /// The button takes its type from the power the model returns for powerType, and its name
        /// includes that type.
        /// </summary>
        private void AddButton(Transform masterButtonTransform, PowerType powerType, ArmyView army)
        {
            ButtonsBattlePanelButton armyButton = CreateButton(masterButtonTransform);

            Power power = army.Model.GetPower(powerType);
            armyButton.PowerType = power.Type;
            armyButton.name = "PowerButton " + armyButton.PowerType;
            armyButton.Army = army;

            armyButton.SetPower(army, powerType);
        }

        private void AddButton(Transform masterButtonTransform, ArtilleryView artillery)
        {
            ButtonsBattlePanelButton armyButton = CreateButton(masterButtonTransform);

            armyButton.Artillery = artillery;
            armyButton.name = "UnitButton " + artillery.Model.Type + " " + artillery.Model.ID;
        }

        /// <summary>
        /// The first button reuses the template in place. Each later button is a clone placed 150
        /// units further left per existing button, so the last one added, the first power, ends up
        /// leftmost.
        /// </summary>
        private ButtonsBattlePanelButton CreateButton(Transform masterButtonTransform)
        {
            Transform buttonTransform = masterButtonTransform;
            if (m_buttons.Count > 0)
            {
                buttonTransform =
                    Object.Instantiate(masterButtonTransform.gameObject).transform;
                buttonTransform.parent = masterButtonTransform.parent;
                buttonTransform.localPosition =
                    masterButtonTransform.localPosition - new Vector3(m_buttons.Count * 150.0f, 0.0f, 0.0f);
                buttonTransform.localScale = masterButtonTransform.localScale;
            }
            var battlePanelButton = buttonTransform.GetComponent<ButtonsBattlePanelButton>();
            // Clicks on the enabled and disabled states both go to ButtonClicked.
            InitialiseButton(battlePanelButton, ButtonClicked, ButtonClicked);
            m_buttons.Add(battlePanelButton);
            battlePanelButton.Awake();

            return battlePanelButton;
        }

        private void ButtonClicked(GameObject buttonObject)
        {
            // Switching buttons deselects the old one. If the clicked button reports itself not
            // selected afterwards, nothing stays selected. The event fires in every case.
            var button = buttonObject.GetComponent<ButtonsBattlePanelButton>();
            if (button != SelectedButton)
            {
                if (SelectedButton != null)
                {
                    SelectedButton.Deselect();
                }
                SelectedButton = button;
            }
            if (!button.Selected)
            {
                SelectedButton = null;
            }

            OnButtonClicked(button);
        }
    }
}
