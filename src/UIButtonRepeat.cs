/*
 * Repeats a held button's OnClicked handler, starting after InitialDelay and shortening the gap by
 * DelayReduceAmount every DelayReduceInterval, down to MinDelay. Repeats bypass the gates in
 * UIButtonClick.OnClick and raise RepeatCount, which UIButtonClick uses to swallow the click on
 * release.
 */
using KingdomsClient;
using UnityEngine;

[RequireComponent (typeof (UIButtonClick))]
public class UIButtonRepeat : MonoBehaviour
{
    public float InitialDelay = 0.4f;
    public float MinDelay = 0.005f;
    public float DelayReduceAmount = 0.05f;
    public float DelayReduceInterval = 0.3f;

    private float m_nextClick;
    
    private float m_lastDelay;
    private float m_nextDelay;
    private float m_nextDelayReduction;

    public int RepeatCount { get; set; }

    void OnEnable ()
    {
        Reset ();
    }

    void Update ()
    {
        bool buttonIsDown = this.GetComponent<UIButton> ().IsPressed;
        if (buttonIsDown)
        {
            if (Time.realtimeSinceStartup >= m_nextClick)
            {
                UIButton button = this.GetComponent<UIButton> ();
                UIButtonClick clicker = this.GetComponent<UIButtonClick> ();
                // Late frames fire extra clicks to catch up. Example: m_lastDelay 0.1 and 0.35
                // seconds past due gives 3 clicks; the loop stops early if the button becomes
                // disabled.
                int count = Mathf.Max (1, (int)(((Time.realtimeSinceStartup - m_nextClick) / m_lastDelay)));
                for (int i = 0; i < count && button.isEnabled; ++i)
                {
                    clicker.OnClicked (gameObject);
                    RepeatCount++;
                }
                m_nextClick = Time.realtimeSinceStartup + m_nextDelay;
            }
            // Counts down in frame time, while click times use real time. Example with the
            // defaults: the gap goes from 0.4 to 0.35 after 0.3 seconds, and so on until it is
            // clamped at 0.005.
            m_nextDelayReduction -= Time.deltaTime;
            if (m_nextDelayReduction <= 0)
            {
                m_lastDelay = m_nextDelay;
                m_nextDelay = Mathf.Max (MinDelay, m_nextDelay - DelayReduceAmount);
                m_nextDelayReduction = DelayReduceInterval;
            }
        }
        else
        {
            Reset ();
        }
    }

    /// <summary>
    /// RepeatCount is not cleared here; UIButtonClick resets it when it consumes the release click.
    /// </summary>
    void Reset ()
    {
        m_nextClick = Time.realtimeSinceStartup + InitialDelay;
        m_nextDelay = InitialDelay;
        m_nextDelayReduction = DelayReduceInterval;
    }
}
