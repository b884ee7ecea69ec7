using UnityEngine;

/// <summary>
/// Animates the wind that sways vegetation, flags and cloth: each update it hands the shaders the
/// wind settings and a strength that pulses over time. Forces are (strength, direction in degrees,
/// pulse magnitude, pulse frequency).
/// </summary>
public class Wind
{
    static readonly Vector4 DefaultForces = new Vector4(1.0f, 45.0f, 0.5f, 3.0f);

    readonly Vector4 m_forces;
    readonly ClientWindSetup m_setup;

    /// <summary>
    /// Default forces, with the shaders' wind settings left as they are.
    /// </summary>
    public Wind()
        : this(DefaultForces, null)
    {
    }

    public Wind(Vector4 forces, ClientWindSetup setup)
    {
        m_forces = forces;
        m_setup = setup;
    }

    public void Update()
    {
        if (m_setup != null)
        {
            Shader.SetGlobalFloat("_WindStrength", m_setup.WindStrength);
            Shader.SetGlobalFloat("_WindVelocity", m_setup.WindVelocity);
            Shader.SetGlobalFloat("_WindMacroScale", m_setup.WindMacroScale / 1000.0f);
            Shader.SetGlobalFloat("_WindMicroScale", m_setup.WindMicroScale);
        }

        float pulse = 1.0f + m_forces.z * Mathf.Sin(Time.time * m_forces.w);
        float angle = m_forces.y * Mathf.Deg2Rad;
        Shader.SetGlobalFloat("_WindDirectionX", Mathf.Cos(angle));
        Shader.SetGlobalFloat("_WindDirectionZ", Mathf.Sin(angle));
        Shader.SetGlobalFloat("_WindPower", m_forces.x * pulse);
    }
}
