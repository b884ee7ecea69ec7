/*
 * Base for receivers of battle metrics triggers; the default RecordMetricsTrigger ignores every
 * trigger.
 */
using System.Collections.Generic;

namespace KingdomsBattle
{
    public abstract class BattleTriggerSender
    {
        protected BattleTriggerSender()
        {
        }

        public virtual void RecordMetricsTrigger(SideType side, BattleMetricsTriggerType trigger, Dictionary<string, object> parameters)
        {

        }

    }
}
