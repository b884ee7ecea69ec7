/*
 * Extends the click component with drag delegates, choosing the normal or disabled handler by the
 * UIButton's state in the same way Execute does for clicks.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class UIButtonClickDrag : UIButtonClick
    {
        public delegate void Dragged (GameObject button);

        public Dragged OnDragged { get; set; }
        public Dragged OnDraggedWhenDisabled { get; set; }

        public void OnDrag ()
        {
            // A disabled component ignores drags entirely.
            if (this.enabled)
            {
                UIButton button = GetComponent<UIButton> ();
                if (button == null || button.isEnabled)
                {
                    if (OnDragged != null)
                    {
                        OnDragged (gameObject);
                        // Unlike Execute, the global notification fires only when the
                        // enabled-state handler actually ran.
                        Client.Instance.GlobalOnButtonClicked (button);
                    }
                }
                else if (OnDraggedWhenDisabled != null)
                {
                    OnDraggedWhenDisabled (gameObject);
                }
            }
        }
    }
}
