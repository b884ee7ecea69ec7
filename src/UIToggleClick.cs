/*
 * Passes an NGUI toggle change to a delegate assigned in code, reading the new state from
 * UIToggle.current during the change notification.
 */
using UnityEngine;

public class UIToggleClick : MonoBehaviour
{
    public delegate void ToggleClicked (bool newValue);
    public ToggleClicked OnToggleClicked { get; set; }

    public void OnToggleClick ()
    {
        if (OnToggleClicked != null)
        {
            OnToggleClicked (UIToggle.current.value);
        }
    }
}
