/// <summary>
/// Maps each BattlefieldType to a scene name by indexing a string array with the enum's integer
/// value.
/// </summary>
public static class BattlefieldTypeInfo {

    static readonly string[] SceneNames = {
        "woodland",     //Woods
        "grassland",    //Grassland
        "village",      //Village
        "beach",        //Beach
        "<none>",       //None
    };

    public static string SceneName(this BattlefieldType type)
    {
        return SceneNames[(int)type];
    }
    
}
