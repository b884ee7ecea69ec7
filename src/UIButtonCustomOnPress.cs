/// <summary>
/// Sends each press and release to the callback from Setup, then runs the normal button handling.
/// Setup must come first.
/// </summary>
public class UIButtonCustomOnPress : UIButton
{
    private System.Action<bool> m_onPress;

    public void Setup(System.Action<bool> onPress)
    {
        m_onPress = onPress;
    }

    protected override void OnPress(bool isPressed)
    {
        m_onPress(isPressed);
        base.OnPress(isPressed);
    }
}
