/*
 * Plays an unlock animation over a snapshot of the construction panel. The constructor scans the
 * snapshot's buttons, shows locks on gated and unlocking buttons, and records the unlocking
 * buttons with their lock objects. FrameStepUpdate must be called every frame. It moves through
 * three one-second stages: an initial delay, a lock break in which each lock grows and fades while
 * its button becomes enabled, and a glow pulse. Finish skips to the end by clearing the glow. The
 * snapshot is hidden on the next FrameStepUpdate after completion.
 */
using System;
using KingdomsRealm;
using System.Collections.Generic;
using KingdomsClient;
using UnityEngine;

namespace KingdomsRealm
{
	public class ConstructionPanelUnlockAnimator
	{
		private enum AnimStage
		{
			InitialDelay,
			LockBreak,
			Glow,
			Count
		}

		public bool IsComplete { get; private set; }

		private float m_startTime;
		private AnimStage m_animStage;
		private readonly GameObject m_panelSnapshot;
		private readonly ClientRealmState m_realmState;
		/// <summary>
		/// Unlocking button mapped to its "Lock" child. It is filled only in
		/// SetInitialButtonStates, and gated buttons are not included.
		/// </summary>
		private readonly Dictionary<GameObject, GameObject> m_unlockButtons = new Dictionary<GameObject, GameObject>();
		/// <summary>
		/// Duration in seconds of each stage, indexed by AnimStage. It needs one entry for every
		/// stage before Count.
		/// </summary>
		private readonly float[] m_stageTimes = new[] { 1f, 1f, 1f };

		public ConstructionPanelUnlockAnimator( ClientRealmState realmState, GameObject panelSnapshot, List<GridCellType> unlockTypes )
		{
			m_realmState = realmState;
			m_panelSnapshot = panelSnapshot;

			SetInitialButtonStates( unlockTypes );

			m_startTime = Time.time;
		}

		/// <summary>
		/// Resets the glow on every non-lock sprite and marks the animation complete. Lock scale
		/// and colour are left as they are.
		/// </summary>
		public void Finish()
		{
			foreach ( KeyValuePair<GameObject, GameObject> pair in m_unlockButtons )
			{
				GameObject button = pair.Key;
				GameObject lockObject = pair.Value;

				UISprite[] buttonSprites = button.GetComponentsInChildren<UISprite>();
				foreach ( UISprite sprite in buttonSprites )
				{
					if ( sprite.gameObject != lockObject )
					{
						sprite.overbright = 0;
					}
				}
			}

			IsComplete = true;
		}

		public void FrameStepUpdate()
		{
			NGUITools.SetActive( m_panelSnapshot, !IsComplete );
			if ( IsComplete )
			{
				return;
			}

			AnimStage animStage = m_animStage;
			// t is the progress through the current stage, from 0 to 1. For example, 0.5 s into a
			// 1 s stage gives t = 0.5.
			float t = Mathf.Clamp01( (Time.time - m_startTime) / m_stageTimes[(int)animStage] );

			switch ( animStage )
			{
				case AnimStage.InitialDelay:
					break;

				case AnimStage.LockBreak:
					foreach ( KeyValuePair<GameObject, GameObject> pair in m_unlockButtons )
					{
						GameObject button = pair.Key;
						GameObject lockObject = pair.Value;

						// The lock's scale goes from 1 to 5 as t goes from 0 to 1. Multiplying
						// white by (1 - t) scales alpha too, so at t = 1 the lock is fully
						// transparent.
						lockObject.transform.localScale = Vector3.one + (Vector3.one * 4 * t);
						Color color = Color.white * (1 - t);
						lockObject.GetComponent<UISprite>().color = color;

						button.GetComponent<UIButton>().isEnabled = true;
					} 
					break;

				case AnimStage.Glow:
					foreach ( KeyValuePair<GameObject, GameObject> pair in m_unlockButtons )
					{
						GameObject button = pair.Key;
						GameObject lockObject = pair.Value;

						UISprite[] buttonSprites = button.GetComponentsInChildren<UISprite>();
						foreach ( UISprite sprite in buttonSprites )
						{
							if ( sprite.gameObject != lockObject )
							{
								// sin(πt) rises from 0 to a peak of 1 at t = 0.5 and falls back to
								// 0 at t = 1, giving a single pulse of brightness.
								sprite.overbright = Mathf.Sin( Mathf.PI * t );
							}
						}
					}
					break;
			}

			// When a stage ends, the clock restarts and the next stage begins. After Glow the
			// stage equals Count and IsComplete is set, so the early return stops m_stageTimes
			// from ever being read at Count.
			if ( t >= 1 )
			{
				m_startTime = Time.time;
				animStage = (AnimStage)((int)m_animStage + 1);
				m_animStage = animStage;
				IsComplete = animStage >= AnimStage.Count;
			}
		}

		private void SetInitialButtonStates( List<GridCellType> unlockTypes )
		{
			UIButton[] panelButtons = m_panelSnapshot.GetComponentsInChildren<UIButton>();
			foreach( UIButton button in panelButtons )
			{
				// Inactive buttons and buttons whose names end in "Tab" are skipped.
				if ( !button.gameObject.activeSelf || button.name.EndsWith( "Tab" ) )
				{
					continue;
				}

				GridCellType gridCellType;
				try
				{
					// A button's name must match a GridCellType member name. Enum.Parse throws for
					// any other name, and that button is skipped.
					gridCellType = (GridCellType)Enum.Parse( typeof( GridCellType ), button.name );
				}
				catch ( Exception )
				{
					continue;
				}

				bool unlocking = unlockTypes.Contains( gridCellType );
				bool gated = !m_realmState.GatedContent.IsUnlocked( gridCellType );

				GameObject lockObject = button.transform.FindIncludingInactive( "Lock" ).gameObject;
				// The lock is shown, and the button disabled, if the type is unlocking now or
				// still gated. Only unlocking buttons are animated later.
				NGUITools.SetActive( lockObject, unlocking || gated );

				button.GetComponent<UIButton>().isEnabled = !unlocking && !gated;

				if ( unlocking )
				{
					m_unlockButtons.Add( button.gameObject, lockObject );
				}
			}
		}
	}
}
