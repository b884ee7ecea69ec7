/// <summary>
/// The shapes a crest is rendered on. The values index ClientSharedUISetup.CrestLayouts and
/// CrestPropSizes, and the crest setup panel's preview buttons Banner, KiteShield and RoundShield
/// are values 0 to 2. None is -1.
/// </summary>
public enum CrestPreviewType
{
    None = -1,
    Banner,
    KiteShield,
    RoundShield,
    Normal
}
