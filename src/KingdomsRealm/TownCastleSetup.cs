/*
 * Stores the designers' StructureSetup, which is set only in the constructor.
 */
namespace KingdomsRealm {
public class TownCastleSetup {
    public TownCastleSetup(StructureSetup designersSettings) {
        m_designersSetup = designersSettings;
    }

    private StructureSetup m_designersSetup;
}

}
