// Stand-in for NGUI's UISlider (NGUI 3.x UI library: a draggable progress bar): not its code.
public class UISlider : UIProgressBar
{
}
