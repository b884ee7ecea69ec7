/*
 * Holds inspector data for particle effects: named prefab groups each tagged with a ShowCondition,
 * two single effect prefabs, and ambient timing settings.
 */
using UnityEngine;

[System.Serializable]
public class ParticleEffectInfo
{
    public ShowCondition ShowCondition;
	public string Name;
	public GameObject[] Prefabs;	
}

public class ClientParticleSetup : MonoBehaviour {
	public ParticleEffectInfo[] ParticleEffectsInfo;	
   
    public GameObject TombParticleEffect;
    public GameObject PlagueParticleEffect;

    /// <summary>
    /// The defaults work out to 120 and 240, and the roll is on a percent scale with a default of
    /// 50.
    /// </summary>
    public float ParticleAmbientTimeMin = 2*60;
    public float ParticleAmbientTimeMax = 4*60;
    public float ParticleAmbientRollPercent = 50;
}
