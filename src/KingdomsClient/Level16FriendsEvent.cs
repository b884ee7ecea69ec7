/*
 * Defines the friends advice: four advisor pages, each highlighting the records button, run one at
 * a time as each message is dismissed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class Level16FriendsEvent : ClientContextualAdvisorEvent
    {
        public Level16FriendsEvent()
        {
        }

        /// <summary>
        /// A new list and new commands are built on every read, and the advisor reads this property
        /// twice per page.
        /// </summary>
        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                var pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_FriendsList1),
                        new ContextualAdvisorCommandHighlightItems(new string[]{"RealmMenuPanel/RecordsButton"}),
                    });

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_FriendsList2),
                        new ContextualAdvisorCommandHighlightItems(new string[]{"RealmMenuPanel/RecordsButton"}),
                    });

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_FriendsList3),
                        new ContextualAdvisorCommandHighlightItems(new string[]{"RealmMenuPanel/RecordsButton"}),
                    });

                pageCommands.Add(new ContextualAdvisorCommand[]
                {
                    new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_FriendsList4),
                    new ContextualAdvisorCommandHighlightItems(new string[]{"RealmMenuPanel/RecordsButton"}),
                });

                return pageCommands;
            }
        }

        /// <summary>
        /// Ignores its arguments, so it starts on the first call while the key is unset, including
        /// the advisor's null-action frame poll, and it writes the key at that moment.
        /// </summary>
        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            if (PlayerPrefs.HasKey("ShownAdvisorForFriends") == false)
            {
                PlayerPrefs.SetString("ShownAdvisorForFriends", "Yes");
                PlayerPrefs.Save();
                return Handled;
            }
            return NotHandled;
        }
    }
}
