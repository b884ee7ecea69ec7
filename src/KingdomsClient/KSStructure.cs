namespace KingdomsClient
{
    /// @enum PanelState
    /// @brief Enum representing the different states of a panel.
    /// The 'PanelState' enum contains different states that a panel can be in, such as Main, Upgrade, CreateWall, etc.
    public enum PanelState
    {
        /// <summary>
        /// The blank lines only group the states; values still count up without gaps.
        /// </summary>
        Main,
        Upgrade,
        CreateWall,
        DestroyWall,
        ModifyWalls,
        Harvest,
        Fell,
        Mine,

        PathExtension,
        BridgeExtension,

        Exchange,
        Track,
        ShearSheep,
        ButcherSheep,
        SkinCattle,
        TradeCattle,
    };

    /// @enum SelectionOptionsButtonType
    /// @brief Enumerates the buttons shown in the selection options of a structure.
    public enum SelectionOptionsButtonType
    {
        /// <summary>
        /// Count ends the list and gives the number of button kinds, so new buttons must go before
        /// it.
        /// </summary>
        Generic = 0,
        AddWorker,
        ReplaceWorker,
        AddSkilledWorker,
        ReplaceSkilledWorker,
        Exchange,
        BuildWall,
        DestroyWall,
        Demolish,
        Complete,
        Upgrade,
        Harvest,
        RushedHarvest,
        Fell,
        RushedFelling,
        Mine,
        Dig,
        Prospect,
        BuySheep,
        Shear,
        Butcher,
        BuyCattle,
        Trade,
        Skin,
        Connect,
        Clear,
        ExploreTomb,
        DestroyTomb,
        Fish,
        Trawl,
        PayTributeFood,
        PayTributeWood,
        PayTributeStone,
        PayTributeSilver,
        PayTributeGold,
        Battle,
        Cancel,
        CustomiseUnit,
        Power,
        Advisors,
        TrainWorkers,
        Masters,
        CollectNaturalFood,
        CollectAllNaturalFood,
        CollectNaturalSilver,
        CollectAllNaturalSilver,
        CollectNaturalStone,
        CollectAllNaturalStone,
        CollectNaturalWood,
        CollectAllNaturalWood,
        Track,
        Hunt,
        FillDam,
        CraftingMenu,
        PledgingMenu,
        UpgradeMenu,
        Cargo,
        Leaderboard,
        Count
    };
};
