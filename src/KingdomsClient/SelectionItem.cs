/*
 * Defines what any selectable grid item exposes: its cell, world position, display name and scale.
 * It also offers optional progress, workforce and worker-requirement details that default to null,
 * so subclasses override only the ones that apply.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public abstract class SelectionItem
	{
		protected readonly ClientRealmState m_realmState;

		protected SelectionItem(ClientRealmState realmState)
		{
			m_realmState = realmState;
		}

		public abstract ClientGridCell Cell { get; }
		public abstract Vector3 Position { get; }
		public abstract string Name { get; }
		
		public virtual float Scale
		{
			get { return 1f; }
		}

		public CellAction ProgressAction { get; protected set; }

		/// <summary>
		/// X and Y forward to Cell, so they need a subclass whose Cell is non-null.
		/// </summary>
		public int X
		{
			get { return Cell.X; }
		}

		public int Y
		{
			get { return Cell.Y; }
		}

		public virtual SelectionItemProgressDetails ProgressDetails
		{
			get { return null; }
		}

		public virtual SelectionItemWorkForceDetails WorkForceDetails
		{
			get { return null; }
		}

		public virtual SelectionItemWorkerRequirementDetails WorkerRequirementDetails
		{
			get { return null; }
		}

		public void FrameStepUpdate(float deltaRealtime) { }
	}
}
