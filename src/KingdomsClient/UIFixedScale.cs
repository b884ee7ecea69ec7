/*
 * Sets an object's scale each frame to the inverse of screen height divided by the root's active
 * height.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class UIFixedScale : MonoBehaviour
    {
        UIRoot UIRoot;

        public void Start()
        {
            UIRoot = transform.root.GetComponent<UIRoot>();
        }

        public void Update()
        {
            // Example: screen 1440 and activeHeight 720 give 2, so localScale becomes 0.5.
            float scale = (float)Screen.height / UIRoot.activeHeight;
            transform.localScale = Vector3.one / scale;
        }
    }
}
