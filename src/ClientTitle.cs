/*
 * Builds the Wind once in Awake from WindForces and ClientWindSetup, then calls the Wind's Update
 * every frame.
 */
using UnityEngine;

public class ClientTitle : MonoBehaviour
{
    private Wind _wind;
    public Vector4 WindForces = new Vector4(1.0f, 45.0f, 0.5f, 3.0f);
    public ClientWindSetup ClientWindSetup = new ClientWindSetup
    {
        WindStrength = 10.0f,
        WindVelocity = 0.5f,
        WindMacroScale = 0.01f,
        WindMicroScale = 0.01f
    };

    public void Awake()
    {
        _wind = new Wind(WindForces, ClientWindSetup);
    }

    public void Update()
    {
        _wind.Update();
    }
}
