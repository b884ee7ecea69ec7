/*
 * Passes an NGUI slider change to a delegate assigned in code, reading the new value from
 * UIProgressBar.current during the change notification.
 */
using UnityEngine;

public class UISliderHandle : MonoBehaviour
{
    public delegate void SliderChanged (float newValue);
    public SliderChanged OnSliderChanged { get; set; }

    public void OnSliderChange ()
    {
        if (OnSliderChanged != null)
        {
            OnSliderChanged (UIProgressBar.current.value);
        }
    }
}
