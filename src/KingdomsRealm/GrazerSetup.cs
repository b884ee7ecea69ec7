/*
 * Wraps a designer-supplied MobileSetup and forwards the grazer rules to it: clear, freeze and
 * graze intervals, graze amount, group sizes, acceleration cost, lockout, and per-action
 * collection times and tier values. Nothing is cached, so each read reflects the wrapped object,
 * including any overrides of its virtual members. GrazerState.Initialise reads InitialGroupSize
 * and MaxGroupSize from it.
 */
namespace KingdomsRealm
{
    public class GrazerSetup
    {
        private readonly MobileSetup m_designersSetup;

        public GrazerSetup(MobileSetup designersSettings)
        {
            m_designersSetup = designersSettings;
        }

        public int ClearSeconds
        {
            get { return m_designersSetup.ClearSeconds; }
        }     

        public int GrazeAmount
        {
            get { return m_designersSetup.GrazeAmount; }
        }

        public int MaxGroupSize
        {
            get { return m_designersSetup.MaxGroupSize; }
        }

        public int InitialGroupSize
        {
            get { return m_designersSetup.InitialGroupSize; }
        }

        public int FreezeSeconds
        {
            get { return m_designersSetup.FreezeSeconds; }
        }

        public int GrazeIntervalSeconds
        {
            get { return m_designersSetup.GrazeIntervalSeconds; }
        }

        public int BaseAccelerationCost
        {
            get { return m_designersSetup.BaseAccelerationCost; }
        }

        public int MinorCollectionLockoutSeconds
        {
            get { return m_designersSetup.MinorCollectionLockoutSeconds; }
        }

        public int GrazerCollectionSeconds(GrazerActionType collectionType)
        {
            return m_designersSetup.GrazerCollectionSeconds(collectionType);
        }

        /// <summary>
        /// Passes the action type and the collector tier straight through to the wrapped setup.
        /// </summary>
        public int TierCollectionValue(GrazerActionType actionType, int collectorTier)
        {
            return m_designersSetup.TierCollectionValue(actionType, collectorTier);
        }
    }
}
