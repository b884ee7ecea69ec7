/*
 * Stores the designers' StructureSetup, which is set only in the constructor.
 */
namespace KingdomsRealm {
public class TownBuildingSetup {
    public TownBuildingSetup(StructureSetup designersSettings) {
        m_designersSetup = designersSettings;
    }

    private StructureSetup m_designersSetup;
}

}
