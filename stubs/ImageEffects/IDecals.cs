// Stand-in for the decal system's IDecals (stamps copies of a decal prefab on the ground): not its
// code. Nothing is drawn, so added decals are not kept.
using UnityEngine;

public class IDecals
{
	private readonly GameObject m_prefab;

	public IDecals(GameObject prefab)
	{
		m_prefab = prefab;
	}

	public void Add(Vector3 position, Quaternion rotation, Vector3 scale)
	{
	}
}
