/*
 * Runs an in-battle panel where the player picks at most one consumable. Show clones a hidden
 * template item once for each offered type into a grid, forces the layout to settle, and resets
 * the title, price and Buy state. Clicking an item highlights it, greys the rest and enables Buy
 * when either the gold or the bracelet balance covers its price. Buy records the type in
 * ChosenConsumable and hides the panel; Cancel records None and hides it. Show must store the
 * simulation before the items are built, because each item reads its costs from the simulation's
 * settings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class ConsumablesBattlePanel : BattlePanel
    {
        /// <summary>
        /// Each grid clone gets one record holding its sprites and both of its prices.
        /// </summary>
        private class ConsumableItem
        {
            public Transform Transform;
            public UISprite Icon;
            public UISprite Highlight;
            public ConsumableType Type;
            public int Cost;
            public int BraceletCost;
        }

        //--------------------------------------
        // Properties
        //--------------------------------------

        public ConsumableType ChosenConsumable { get; private set; }

        public float Time
        {
            set
            {
                // Write-only. Seconds are rounded before formatting, so 4.6 shows as 5 and 4.4 as
                // 4.
                m_timerValue.text = string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Seconds), Mathf.RoundToInt(value));
            }
        }

        //--------------------------------------
        // Lifecycle
        //--------------------------------------

        public ConsumablesBattlePanel(ClientBattle clientBattle, GameObject panelObject)
            : base(panelObject)
        {
            m_clientBattle = clientBattle;
            // None means nothing has been chosen, either yet or because the player cancelled.
            ChosenConsumable = ConsumableType.None;

            m_panelWidget = panelObject.transform.GetComponent<UIWidget>();
            m_timerWidget = GetWidget("TimeSection");
            m_infoWidget = GetWidget("InfoSection");
            m_cancelWidget = GetWidget("CancelButton");
            m_gridWidget = GetWidget("ConsumableGrid");
            m_buyButtonWidget = GetWidget("BuyButton");

            m_braceletSprite = GetSprite("BraceletSprite");

            m_goldLabel = GetLabel("GoldLabel");
            m_consumableTitle = GetLabel("ConsumableTitle");
            m_consumableDescription = GetLabel("ConsumableDescription");
            m_timerValue = GetLabel("TimerValue");
            m_buyValueLabel = GetLabel("BuyValue");
            // The second callback runs when Buy is clicked while disabled, so it can explain why.
            m_buyButton = InitialiseButton("BuyButton", OnBuyButtonClicked, OnBuyButtonClickedWhenDisabled);

            // The template is the Item child of ConsumableGrid. It is hidden below so only clones
            // appear.
            m_consumableDefaultItem = TransformHelpers.FindIncludingInactive(TransformHelpers.FindIncludingInactive(panelObject.transform, "ConsumableGrid"), "Item");

            // The timer stays blank until Time is first set.
            m_timerValue.text = string.Empty;

            InitialiseLabel("TimerLabel", LocalizedStringID.Battle_Consumable_TimeLeft);
            InitialiseLabel("BuyLabel", LocalizedStringID.UI_Action_Buy);

            m_cancelWidget.GetComponent<UIButtonClick>().OnClicked = OnCancelButtonClicked;

            NGUITools.SetActive(m_consumableDefaultItem.gameObject, false);
        }

        public void Show(ConsumableType[] consumables, int goldAmount, int braceletAmount, KingdomsBattle.BattleSimulation simulation)
        {
            Show(true);

            m_userCurrentGoldAmount = goldAmount;
            m_userCurrentBraceletAmount = braceletAmount;
            // This must come before AddConsumableToGrid, which reads costs from m_simulation.
            m_simulation = simulation;
            // Clearing the previous selection stops a stale item from a former Show being bought.
            m_selectedConsumable = null;
            ChosenConsumable = ConsumableType.None;

            // Destroys the clones from any earlier Show so repeated calls do not stack items.
            ClearAllConsumableItems();
            foreach(ConsumableType consumable in consumables)
            {
                ConsumableItem newItem = AddConsumableToGrid(consumable);
                newItem.Transform.GetComponent<UIButtonClick>().OnClicked = OnConsumableButtonClicked;
            }

            // ensure that layout is immediately positioned and sized correctly
            for (int i = 0; i < 5; ++i)
            {
                // Each pass updates all anchors and then all widgets in a fixed order, so a widget
                // anchored to one that changes later in a pass catches up on the next pass.
                m_panelWidget.UpdateAnchors();
                m_cancelWidget.UpdateAnchors();
                m_timerWidget.UpdateAnchors();
                m_gridWidget.UpdateAnchors();
                m_infoWidget.UpdateAnchors();
                m_buyButtonWidget.UpdateAnchors();

                m_panelWidget.Update();
                m_cancelWidget.Update();
                m_timerWidget.Update();
                m_gridWidget.Update();
                m_infoWidget.Update();
                m_buyButtonWidget.Update();
            }

            // The grid is repositioned after the layout passes so the new clones are placed in the
            // settled grid.
            m_gridWidget.GetComponent<UIGridExtended>().Reposition();

            // A positive bracelet balance takes precedence. With 3 bracelets and 500 gold the
            // label shows 3 and the bracelet icon; with 0 bracelets it shows 500.
            NGUITools.SetActive(m_braceletSprite.gameObject, (braceletAmount > 0));
            m_goldLabel.text = (braceletAmount > 0 ? braceletAmount : goldAmount).ToString();

            // Buy stays disabled until an item is clicked.
            m_buyButton.isEnabled = false;
            m_buyValueLabel.text = "0 " + (braceletAmount > 0 ? "<Bracelet>" : "<Gold>");
            
            m_consumableTitle.text = this.LanguageManager.GetLocalizedString(LocalizedStringID.Battle_ConsumablesPanel_Title);
            m_consumableDescription.text = this.LanguageManager.GetLocalizedString(LocalizedStringID.Battle_Consumable_MakeSelection);
        }

        //--------------------------------------
        // Private
        //--------------------------------------

        private string GetConsumableName(ConsumableType type)
        {
            LocalizedStringID langID = ConsumableTypeInfo.ConsumableNameStringID(type);
            return this.LanguageManager.GetLocalizedString(langID);
        }

        private string GetConsumableDescription(ConsumableType type) 
        {
            LocalizedStringID langID = ConsumableTypeInfo.ConsumableDescriptionStringID(type);
            return this.LanguageManager.GetLocalizedString(langID);
        }

        private void ClearAllConsumableItems()
        {
            foreach (var consumable in m_consumables)
            {
                NGUITools.Destroy(consumable.Transform.gameObject);
            }
            m_consumables.Clear();
        }

        private ConsumableItem AddConsumableToGrid(ConsumableType consumableType)
        {
            // Clones are named by their index at creation, giving Consumable 0, Consumable 1 and
            // so on.
            Transform newChild = NGUITools.AddChild(m_gridWidget.gameObject, m_consumableDefaultItem.gameObject).transform;
            newChild.name = "Consumable " + m_consumables.Count;

            // The template is inactive, so each clone starts inactive and must be switched on.
            NGUITools.SetActive(newChild.gameObject, true);

            ConsumableItem newItem = new ConsumableItem
            {
                Transform = newChild,
                Icon = TransformHelpers.FindIncludingInactive(newChild, "Icon").GetComponent<UISprite>(),
                Highlight = TransformHelpers.FindIncludingInactive(newChild, "Highlight").GetComponent<UISprite>(),
                Cost = m_simulation.BattleSystemSettings.GetConsumableCost(consumableType),
                BraceletCost = m_simulation.BattleSystemSettings.GetConsumableBraceletCost(consumableType),
                Type = consumableType
            };
            newItem.Icon.spriteName = ConsumableTypeInfo.ConsumableBattleIconName(consumableType);
            // No item is highlighted until one is clicked.
            NGUITools.SetActive(newItem.Highlight.gameObject, false);

            m_consumables.Add(newItem);
            return newItem;
        }

        private void OnConsumableButtonClicked(GameObject buttonObject)
        {
            // Reset first, so a click matching no item leaves nothing selected, greys every icon
            // and disables Buy.
            m_selectedConsumable = null;
            foreach(ConsumableItem item in m_consumables)
            {
                if (item.Transform.gameObject == buttonObject)
                {
                    m_selectedConsumable = item;
                    NGUITools.SetActive(item.Highlight.gameObject, true);
                    item.Icon.color = Color.white;
                }
                else
                {
                    NGUITools.SetActive(item.Highlight.gameObject, false);
                    item.Icon.color = Color.gray;
                }
            }

            // Either currency is enough. With Cost 100 and gold 50, but BraceletCost 2 and 3
            // bracelets, Buy is enabled.
            m_buyButton.isEnabled = m_selectedConsumable != null && (m_selectedConsumable.Cost <= m_userCurrentGoldAmount || m_selectedConsumable.BraceletCost <= m_userCurrentBraceletAmount);

            if (m_selectedConsumable != null)
            {
                m_consumableTitle.text = GetConsumableName(m_selectedConsumable.Type);
                m_consumableDescription.text = GetConsumableDescription(m_selectedConsumable.Type);

                // The bracelet price is shown when bracelets cover it; otherwise the gold price is
                // shown, even when gold cannot cover it either.
                if (m_selectedConsumable.BraceletCost <= m_userCurrentBraceletAmount)
                {
                    m_buyValueLabel.text = m_selectedConsumable.BraceletCost + " <Bracelet>";
                }
                else
                {
                    m_buyValueLabel.text = m_selectedConsumable.Cost + " <Gold>";
                }
            }
        }

        private void OnCancelButtonClicked(GameObject button)
        {
            ChosenConsumable = ConsumableType.None;
            Hide();
        }

        private void OnBuyButtonClicked(GameObject button)
        {
            if (m_selectedConsumable != null)
            {
                ChosenConsumable = m_selectedConsumable.Type;
                Hide();
            }
        }

        private void OnBuyButtonClickedWhenDisabled(GameObject button)
        {
            // Only the gold cost is checked. With no selection, or when gold covers the price, the
            // message asks the player to select a consumable.
            if (m_selectedConsumable != null && m_selectedConsumable.Cost > m_userCurrentGoldAmount)
            {
                m_clientBattle.ShowMessage(LocalizedStringID.Cost_Message_InsufficientFunds, 0);
            }
            else
            {
                m_clientBattle.ShowMessage(LocalizedStringID.Battle_Message_SelectConsumable, 0);
            }
        }

        //--------------------------------------
        // Members
        //--------------------------------------

        private readonly ClientBattle m_clientBattle;
        /// <summary>
        /// Holds every live clone so it can be found on click and destroyed on the next Show.
        /// </summary>
        private readonly List<ConsumableItem> m_consumables = new List<ConsumableItem>();

        private readonly Transform m_consumableDefaultItem;
        private readonly UILabel m_goldLabel;
        private readonly UILabel m_timerValue;
        private readonly UILabel m_consumableTitle;
        private readonly UILabel m_consumableDescription;
        private readonly UIWidget m_panelWidget;
        private readonly UIWidget m_timerWidget;
        private readonly UIWidget m_infoWidget;
        private readonly UIWidget m_cancelWidget;
        private readonly UIWidget m_buyButtonWidget;
        private readonly UIButton m_buyButton;
        private readonly UILabel m_buyValueLabel;
        private readonly UIWidget m_gridWidget;
        private readonly UISprite m_braceletSprite;

        /// <summary>
        /// Replaced on each Show and used only to look up consumable costs.
        /// </summary>
        private KingdomsBattle.BattleSimulation m_simulation;

        private int m_userCurrentGoldAmount;
        private int m_userCurrentBraceletAmount;

        /// <summary>
        /// Null when nothing is selected, which also keeps Buy from choosing anything.
        /// </summary>
        private ConsumableItem m_selectedConsumable;
    }
}
