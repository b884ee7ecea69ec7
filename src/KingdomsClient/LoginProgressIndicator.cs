/*
 * Spins the attached widget about its z axis at SpeedInDegPerSecond and eases its alpha toward
 * TargetAlpha at 0.5 per second, so a fade from 0 to 1 takes two seconds.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class LoginProgressIndicator : MonoBehaviour
    {
        private UIWidget m_widget;

        private const float FadeSpeed = 0.5f;

        public float SpeedInDegPerSecond = -360.0f;

        public float TargetAlpha = 1.0f;

        public void Start()
        {
            m_widget = GetComponent<UIWidget>();
        }

        public void Update()
        {
            // Spin
            Vector3 euler = transform.localRotation.eulerAngles;
            euler.z += Time.deltaTime * SpeedInDegPerSecond;
            transform.localRotation = Quaternion.Euler(euler);

            // Fade
            Color color = m_widget.color;
            if (color.a < TargetAlpha)
            {
                // Min here and Max below clamp the step so alpha stops exactly at TargetAlpha
                // instead of overshooting.
                color.a = Mathf.Min(TargetAlpha, color.a + (FadeSpeed * Time.deltaTime));
            }
            else if (color.a > TargetAlpha)
            {
                color.a = Mathf.Max(TargetAlpha, color.a - (FadeSpeed * Time.deltaTime));
            }
            m_widget.color = color;
        }
    }
}
