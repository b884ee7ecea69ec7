// Stand-in for NGUI's legacy UIFilledSprite (NGUI 2.x name of a filled sprite): not its code.
public class UIFilledSprite : UISprite
{
}
