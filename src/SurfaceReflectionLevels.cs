/*
 * Builds and owns one SurfaceReflectionLevel per index, all sharing a texture size and reflect
 * layers. Lookups fall back to the first level, Destroy disables and drops all levels, and
 * DirtyAll marks each one for re-rendering.
 */
using System.Collections.Generic;
using UnityEngine;

using KingdomsClient;

public class SurfaceReflectionLevels
{
    private RealmRendering m_realmRendering;
    private List<SurfaceReflectionLevel> m_surfacesReflection;

	public SurfaceReflectionLevels(RealmRendering realmRendering, int levels, int textureSize, LayerMask reflectLayers)
	{
        m_realmRendering = realmRendering;
		m_surfacesReflection = new List<SurfaceReflectionLevel>(levels);

		for(int i = 0; i < levels; i++)
		{
			SurfaceReflectionLevel surfaceReflectionLevel = new SurfaceReflectionLevel(m_realmRendering, i, textureSize);
			surfaceReflectionLevel.m_ReflectLayers = reflectLayers;
            // Created dirty so each level renders on its first use.
            surfaceReflectionLevel.Dirty = true;

			m_surfacesReflection.Add(surfaceReflectionLevel);
		}
	}
	
	public void Destroy()
	{
		foreach(SurfaceReflectionLevel surfaceReflection in m_surfacesReflection)
		{
			surfaceReflection.OnDisable();
		}

		m_surfacesReflection.Clear();
	}
	
	public SurfaceReflectionLevel GetSurfaceByIndex(int i)
	{
		// Index 0, negatives and indices past the end all give level 0. With 3 levels, i=5 returns
		// level 0. This throws when the list is empty, as after Destroy.
		return i > 0 && i < m_surfacesReflection.Count ? m_surfacesReflection[i] : m_surfacesReflection[0];
	}

	public void DirtyAll()
	{
		foreach (SurfaceReflectionLevel level in m_surfacesReflection)
			if (level != null)
				level.Dirty = true;
	}
}
