/*
 * Shows the realm's resource counts and a season wheel in the top bar. The constructor builds one
 * ResourceItem per displayed resource and seeds each from ClientRealmState through
 * SetResourceAmount, the same entry point later updates use. SetResourceAmount records the amount
 * and stamps a highlight start time when a count rises after its first assignment. Every frame,
 * PanelFrameStepUpdate recolours each label against its limit, runs the icon bounce from that
 * stamp, and rotates the season wheel. Clicking an icon shows a message with the current amount,
 * and clicking the wheel opens the season change panel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KingdomsClient
{
    public class TopPanel : GamePanel
    {
        private const float HighlightAttackTime = 0.5f;
        private const float HighlightHoldTime = 0.5f;
        private const float HighlightDecayTime = 1f;
        private const float HighlightTotalTime = 1f;
        
        /// <summary>
        /// Keyed by resource type; only types passed to CreateResourceItem are present, so indexing
        /// with any other type throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ResourceType, ResourceItem> m_items = new Dictionary<ResourceType, ResourceItem>();
        private readonly Transform m_seasonsWheel;

        public TopPanel(PanelManager panelManager) : base(panelManager, GamePanelType.TopPanel)
        {
            // The items must exist before SetInitialResourceValues runs at the end of the
            // constructor, because SetResourceAmount indexes m_items directly.
            CreateResourceItem(ResourceType.Gold);
            CreateResourceItem(ResourceType.Silver);
            CreateResourceItem(ResourceType.Food);
            CreateResourceItem(ResourceType.Stone);
            CreateResourceItem(ResourceType.Wood);
            NGUITools.Destroy(TransformHelpers.FindIncludingInactive(Transform, "Debug").gameObject);

            // CraftingMaterial gets an item only in Outpost mode, and SetInitialResourceValues
            // applies the same test so it never indexes a missing entry.
            if (ClientRealmState.RealmMode == RealmModeType.Outpost)
            {
                TransformHelpers.FindIncludingInactive(Transform, "Background").gameObject.SetActive(false);
                TransformHelpers.FindIncludingInactive(Transform, "OutpostBackground").gameObject.SetActive(true);
                TransformHelpers.FindIncludingInactive(Transform, "CraftingMaterialIcon").gameObject.SetActive(true);
                TransformHelpers.FindIncludingInactive(Transform, "CraftingMaterialLabel").gameObject.SetActive(true);
                CreateResourceItem(ResourceType.CraftingMaterial);
            }
            else
            {
                TransformHelpers.FindIncludingInactive(Transform, "Background").gameObject.SetActive(true);
                TransformHelpers.FindIncludingInactive(Transform, "OutpostBackground").gameObject.SetActive(false);
                TransformHelpers.FindIncludingInactive(Transform, "CraftingMaterialIcon").gameObject.SetActive(false);
                TransformHelpers.FindIncludingInactive(Transform, "CraftingMaterialLabel").gameObject.SetActive(false);
            }
            
            var seasonButton = TransformHelpers.FindIncludingInactive(Transform, "SeasonsWheel");
            // The wheel's "Background" child is what rotates; the parent keeps the click handler.
            m_seasonsWheel = seasonButton.FindChild("Background");

            seasonButton.GetComponent<UIButtonClick>().OnClicked = OnSeasonButtonClicked;

            SetInitialResourceValues();
        }
        
        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            foreach (var resourceAndItem in m_items)
            {
                var resource = resourceAndItem.Key;
                var item = resourceAndItem.Value;
                // A resource counts as capped only if it is a common resource and its last shown
                // amount has reached the limit; other resources never turn the capped colour.
                var isResourceCapped = item.Amount >= ClientRealmState.GetResourceLimit(resource) && ClientRealmState.IsCommonResource(resource);
                // This overwrites the white that SetResourceAmount sets, so white lasts at most
                // until the next frame.
                var color = (isResourceCapped ? ClientRealm.RealmUISettings.ResourceTextCappedColor : ClientRealm.RealmUISettings.ResourceTextNormalColor);
                item.Label.color = color;

                // no bounce effect if already full because the bounce is intended to signal large changes from external events where we could easily miss a quick flash
                if (isResourceCapped)
                {
                    m_items[resource].Icon.transform.Find("Bright").gameObject.SetActive(false);
                    m_items[resource].Icon.transform.localScale = Vector3.one;
                    m_items[resource].Icon.overbright = 0f;
                }
                // bounce if we've recently got more
                else if (m_items[resource].HighlightTime > 0f)
                {
                    // Elapsed time is clamped to HighlightTotalTime. During the first
                    // HighlightAttackTime, t falls from 1 to 0 along a sine curve, and after that
                    // it stays 0 until the reset. For example, 0.25 s after an increase gives
                    // sin(π/4) ≈ 0.707, so t ≈ 0.293 and the icon scale is about 1.029.
                    var highlightTime = Mathf.Min(HighlightTotalTime, Time.realtimeSinceStartup - item.HighlightTime);
                    var t = 0f;
                    if (highlightTime > HighlightTotalTime) {
                        t = (highlightTime - HighlightTotalTime) / HighlightDecayTime;
                    }
                    else if (highlightTime <= HighlightAttackTime) {
                        t = 1 - Mathf.Sin(0.5f * Mathf.PI * (highlightTime / HighlightAttackTime));
                    }
                    // The peak t of 1 gives a 10% larger icon, a fully opaque "Bright" overlay and
                    // full overbright.
                    m_items[resource].Icon.transform.localScale = (Vector3.one * (1 + (t * 0.1f)));
                    m_items[resource].Icon.transform.Find("Bright").gameObject.SetActive(true);
                    m_items[resource].Icon.transform.Find("Bright").gameObject.GetComponent<UISprite>().alpha = t;
                    m_items[resource].Icon.overbright = t;
                    
                    // Once a full HighlightTotalTime has passed, a zero stamp drops the item into
                    // the no-bounce branch on later frames.
                    if (highlightTime >= HighlightTotalTime) {
                        item.HighlightTime = 0f;
                    }
                }
                // no bounce
                else
                {
                    m_items[resource].Icon.transform.Find("Bright").gameObject.SetActive(false);
                    m_items[resource].Icon.transform.localScale = Vector3.one;
                    m_items[resource].Icon.overbright = 0f;
                }
            }

            UpdateSeasonWheel();
        }

        /// <summary>
        /// Throws if the type has no item. The first call for an item never highlights because
        /// PostInitialFlag is still false. A later call highlights only when the label already
        /// holds text and the new amount is strictly greater than the stored one, so equal or lower
        /// amounts just update the text.
        /// </summary>
        public void SetResourceAmount(ResourceType type, int amount)
        {
            var item = m_items[type];

            var isIncreasing = !string.IsNullOrEmpty(item.Label.text) && amount > m_items[type].Amount;
            item.Label.text = amount.ToString();
            // Temporary: the next PanelFrameStepUpdate replaces this with the capped or normal
            // colour.
            item.Label.color = Color.white;
            if (item.PostInitialFlag && isIncreasing)
            {
                item.HighlightTime = Time.realtimeSinceStartup;
            }
            item.PostInitialFlag = true;

            // Stored after the comparison above so that isIncreasing compares against the previous
            // amount.
            item.Amount = amount;
        }

        private void SetInitialResourceValues()
        {
            // Walks enum values 0 to 13 and acts only on the six displayed types; any other value
            // falls through the switch without effect.
            for (var index = 0; index < 14; index++)
            {
                var type = (ResourceType)index;
                switch (type)
                {
                    case ResourceType.Gold:
                    case ResourceType.Silver:
                    case ResourceType.Food:
                    case ResourceType.Stone:
                    case ResourceType.Wood:
                    case ResourceType.CraftingMaterial:
                        // Skips CraftingMaterial outside Outpost mode, where no item was created
                        // for it.
                        if (type != ResourceType.CraftingMaterial || ClientRealmState.RealmMode == RealmModeType.Outpost)
                        {
                            var amount = ClientRealmState.GetResourceAmount(type);
                            SetResourceAmount(type, amount); 
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Relies on scene objects named after the enum value, "&lt;Type&gt;Label" and
        /// "&lt;Type&gt;Icon". The icon's GameObject name is what OnResourceClicked later switches
        /// on. Adding the same type twice throws from Dictionary.Add.
        /// </summary>
        private void CreateResourceItem(ResourceType resourceType)
        {
            var name = resourceType.ToString();
            var label = GetLabel(name + "Label");
            // These three components are removed from the label so the top bar only displays the
            // value.
            Object.Destroy(label.GetComponent<UIInput>());
            Object.Destroy(label.GetComponent<BoxCollider>());
            Object.Destroy(label.GetComponent<ClientDebugResourceSet>());
            var icon = GetSprite(name + "Icon");
            icon.gameObject.GetComponent<UIButtonClick>().OnClicked = OnResourceClicked;

            m_items.Add(resourceType, new ResourceItem(){Icon = icon, Label = label});
        }

        private void UpdateSeasonWheel()
        {
            var rotation = SeasonRotation(ClientRealmState.Season);
            // Within a season the wheel turns 90 degrees, from the season's base angle down to
            // base − 90 as SeasonProgress runs from 0 to 1. Each end angle equals the next
            // season's start: Summer 225→135 (Autumn), Autumn 135→45 (Winter), Winter 45→−45 ≡ 315
            // (Spring), Spring 315→225 (Summer). Halfway through Summer the angle is 180.
            m_seasonsWheel.rotation = Quaternion.Euler(0, 0, Mathf.Lerp(rotation, rotation - 90, ClientRealmState.SeasonProgress));
        }

        private static float SeasonRotation(SeasonType season)
        {
            switch (season)
            {
                case SeasonType.Summer:
                    return 225;

                case SeasonType.Autumn:
                    return 135;

                case SeasonType.Winter:
                    return 45;

                case SeasonType.Spring:
                    return 315;
            }
            // Any season value not listed above leaves the wheel at 0 degrees.
            return 0;
        }

        private void OnResourceClicked(GameObject button)
        {
            var amount = 0;
            var id = LocalizedStringID.None;
            // Matches the clicked icon's GameObject name. An unmatched name keeps amount 0 and
            // LocalizedStringID.None.
            switch(button.name)
            {
                case "GoldIcon":
                    amount = ClientRealmState.GetResourceAmount(ResourceType.Gold);
                    id = LocalizedStringID.Gold_Message_HowToAcquire;
                    break;
                case "SilverIcon":
                    amount = ClientRealmState.GetResourceAmount(ResourceType.Silver);
                    // The limit check picks a cap message once the amount has reached the limit,
                    // and otherwise a how-to-acquire message.
                    id = ClientRealmState.GetResourceAmount(ResourceType.Silver) >= ClientRealmState.GetResourceLimit(ResourceType.Silver) ? LocalizedStringID.Silver_Message_Cap : LocalizedStringID.Silver_Message_HowToAcquire;
                    break;
                case "FoodIcon":
                    amount = ClientRealmState.GetResourceAmount(ResourceType.Food);
                    id = ClientRealmState.GetResourceAmount(ResourceType.Food) >= ClientRealmState.GetResourceLimit(ResourceType.Food) ? LocalizedStringID.Silver_Message_Cap : LocalizedStringID.Food_Message_HowToAcquire;
                    break;
                case "StoneIcon":
                    amount = ClientRealmState.GetResourceAmount(ResourceType.Stone);
                    id = ClientRealmState.GetResourceAmount(ResourceType.Stone) >= ClientRealmState.GetResourceLimit(ResourceType.Stone) ? LocalizedStringID.Silver_Message_Cap : LocalizedStringID.Stone_Message_HowToAcquire;
                    break;
                case "WoodIcon":
                    amount = ClientRealmState.GetResourceAmount(ResourceType.Wood);
                    id = ClientRealmState.GetResourceAmount(ResourceType.Wood) >= ClientRealmState.GetResourceLimit(ResourceType.Wood) ? LocalizedStringID.Silver_Message_Cap : LocalizedStringID.Wood_Message_HowToAcquire;
                    break;
                case "CraftingMaterialIcon":
                    amount = ClientRealmState.GetResourceAmount(ResourceType.CraftingMaterial);
                    id = ClientRealmState.GetResourceAmount(ResourceType.CraftingMaterial) >= ClientRealmState.GetResourceLimit(ResourceType.CraftingMaterial)? LocalizedStringID.Silver_Message_Cap : LocalizedStringID.ResourceType_CraftingMaterial_HowToAcquire;
                    break;
            }

            // The localized text is used as a format string, with the amount substituted for {0}.
            ClientRealmState.ShowMessage(
                string.Format(LanguageManager.GetLocalizedString(id), amount));
        }

        private void OnSeasonButtonClicked(GameObject button)
        {
            // forward to regular game panel
            ClientRealmState.UIManager.GamePanelManager.TryShowSeasonChangePanel(ClientRealmState.Season);
        }

        /// <summary>
        /// Per-resource display state: the widgets plus the last shown amount and the highlight
        /// bookkeeping.
        /// </summary>
        private class ResourceItem
        {
            public ResourceItem()
            {
                PostInitialFlag = false;
                HighlightTime = 0f;
            }

            public UISprite Icon { get; set; }
            public UILabel Label { get; set; }
            public int Amount { get; set; }
            /// <summary>
            /// False until the first SetResourceAmount, which suppresses the bounce on the initial
            /// load.
            /// </summary>
            public bool PostInitialFlag { get; set; }
            /// <summary>
            /// Zero means no bounce is running. Otherwise it is the Time.realtimeSinceStartup value
            /// at which the increase was seen.
            /// </summary>
            public float HighlightTime { get; set; } // when to flash the bump
        }
    }
}
