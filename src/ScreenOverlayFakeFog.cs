/// <summary>
/// Realm camera post effect that lays a fog tint over the screen, stronger as the camera zooms
/// out. RealmCamera sets amount from its normalised zoom.
/// </summary>
public class ScreenOverlayFakeFog : PostEffectsBase
{
	/// <summary>
	/// Strength of the overlay, 0 at the nearest zoom and 1 at the farthest.
	/// </summary>
	public float amount;
}
