/*
 * Abstract base for a troop shown on the battlefield, which keeps its owning ArmyView and a centre
 * position that subclasses set and from which formation slot positions are laid out.
 */
using System;
using KingdomsBattle;
using UnityEngine;
using Random = UnityEngine.Random;

namespace KingdomsClient
{
	public abstract class TroopView
	{
		public abstract int ID { get; }

		protected TroopView(ArmyView army)
		{
			Army = army;
		}

		public ArmyView Army { get; private set; }

		public Vector3 CentrePosition { get; protected set; }

		public abstract UnitType Type { get; }

		public virtual bool IsAlive
		{
			get { return true; }
		}

		public bool Highlight { get; set; }

		/// <summary>
		/// The x offset is -slotDX * UnitDistanceX multiplied by the army's ForwardX in Fixed32 and
		/// converted to float, so the sign of ForwardX mirrors it; for example slotDX 1, distance
		/// 2, ForwardX 1 gives x -2, and ForwardX -1 gives +2.
		/// </summary>
		public Vector3 GetSlotPosition(int slotDX, int slotDY, BattleSimulationGlobalSetup settings)
		{
			return CentrePosition + new Vector3((float)((Fixed32)(-slotDX * settings.UnitDistanceX) * Army.Model.ForwardX),
			                                    0f, (float)(slotDY * settings.UnitDistanceY));
		}
	}
}
