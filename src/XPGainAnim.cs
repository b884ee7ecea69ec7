/*
 * Shows "+value" on the label for one second, fading in and then out while growing, then destroys
 * itself.
 */
using UnityEngine;

public class XPGainAnim : MonoBehaviour
{
    float m_startTime;

    public void Play(int value)
    {
        GetComponent<UILabel>().alpha = 0f;
        GetComponent<UILabel>().text = "+" + value;
        m_startTime = Time.time;
        gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_startTime <= 0f)
        {
            return;
        }
        float t = Mathf.Clamp01(Time.time - m_startTime);

        // For example, at t = 0.5 the alpha is 1 and the scale is 1.5.
        GetComponent<UILabel>().alpha = (t <= 0.33f ? t / 0.33f : (t >= 0.75f ? (1f - t) / 0.25f : 1f));
        GetComponent<UILabel>().transform.localScale = Vector3.one + (Vector3.one * t);
        if (t >= 1f)
        {
            Destroy(gameObject);
        }
    }
}
