/*
 * Tracks a unit action's cooldown in fixed-point time: a recharge sets the total and remaining
 * time, Update counts the remaining time down to zero, and RechargeProgress reports it as a
 * fraction from zero to one.
 */
namespace KingdomsBattle {
	public class UnitAction {

		public struct ModelState {
			public Fixed32 RechargeTimeTotal;
			public Fixed32 RechargeTimeLeft;

		}

		public ModelState CurrentState;

		public UnitAction() {
		}

        private static readonly Fixed32 ms_instantRechargeTime = Fixed32.One;

		public Fixed32 RechargeProgress {
			get {
				// While time is left, progress is one minus the remaining share, so 3 left of 4
				// gives 0.25.
				return CurrentState.RechargeTimeLeft <= Fixed32.Zero ? Fixed32.One : Fixed32.One - CurrentState.RechargeTimeLeft / CurrentState.RechargeTimeTotal;
			}
		}

		public void Update(Fixed32 deltaTime) {

			CurrentState.RechargeTimeLeft = Fixed32.Max(Fixed32.Zero, CurrentState.RechargeTimeLeft - deltaTime);
		}

		public void StartNormalRecharge(Fixed32 rechargeTime) {
			CurrentState.RechargeTimeTotal = rechargeTime;
			CurrentState.RechargeTimeLeft = rechargeTime;
		}

        public void StartInstantRecharge() {
            CurrentState.RechargeTimeTotal = ms_instantRechargeTime;
            CurrentState.RechargeTimeLeft = ms_instantRechargeTime;
        }

		public void ChangeToInstantRecharge() {
            if (CurrentState.RechargeTimeLeft > Fixed32.Zero) {
                // Keeps the remaining fraction but rescales it to the one-unit instant total, so 2
                // left of 8 becomes 0.25.
                CurrentState.RechargeTimeLeft = CurrentState.RechargeTimeLeft / CurrentState.RechargeTimeTotal * ms_instantRechargeTime;
                CurrentState.RechargeTimeTotal = ms_instantRechargeTime;
            }
        }
}
}
