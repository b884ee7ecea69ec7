using UnityEngine;
using System;

namespace KingdomsClient
{
public class TransitionScene : MonoBehaviour
{
	public static string NextSceneName;
	
	private float m_time = 0.0f;
	
	/// <summary>
	/// Memory is freed in two stages before loading, so each frame's hitch stays shorter than one
	/// combined clean-up.
	/// </summary>
	public void Update()
	{
		float delta = Time.deltaTime;
		// Clamping delta to 10-100 ms keeps the schedule fixed to about 0.2 s, 0.4 s and 0.6 s
		// even if a GC frame stalls for seconds, so no stage is skipped.
		delta = Mathf.Max( delta, 0.01f ); // 10 ms min
		delta = Mathf.Min( delta, 0.1f ); // 100 ms max
		
		float oldTime = m_time;
		m_time += delta;
		
		// Validate the transition to scene duration is not longer than the target
		// scene's initialisation which will look like a slow load.  It's preferable
		// to have a longer transition time so the target initialisation constraints
		// are less restrictive.
		if( oldTime<0.2f && m_time>=0.2f )
		{
			GC.Collect();
			Resources.UnloadUnusedAssets();
		}
		else if( oldTime<0.4f && m_time>=0.4f )
		{
			GC.Collect();
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}
		else if( m_time>=0.6f )
		{
			// This branch runs on every frame once 0.6 s is reached until the scene changes.
			Application.LoadLevel( NextSceneName );
		}
	}
}
}
