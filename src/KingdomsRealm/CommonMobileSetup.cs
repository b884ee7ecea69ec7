/*
 * Wraps a designer-supplied MobileSetup and exposes only its ClearSeconds, which is read through
 * to the wrapped object on every access.
 */
namespace KingdomsRealm
{
    public class CommonMobileSetup
    {
        private readonly MobileSetup m_designersSetup;

        public CommonMobileSetup(MobileSetup designersSettings)
        {
            m_designersSetup = designersSettings;
        }

        public int ClearSeconds
        {
            get { return m_designersSetup.ClearSeconds; }
        }
    }
}
