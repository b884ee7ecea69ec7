/*
 * Tracks the recharge countdown of one configured power and works out how long a new recharge
 * should last. StartRecharge sets the total and remaining time, and Update counts the remainder
 * down to zero each tick. The speedup and instant-recharge methods rescale both values so that
 * RechargeProgress keeps its value. GetRefreshDuration reads the base duration from the setup and
 * applies percentage reductions.
 */
namespace KingdomsBattle
{
	public class Power
	{
		public struct ModelState
		{
			public Fixed32 RechargeTime;
			public Fixed32 RechargeTimeLeft;
		}

		public ModelState CurrentState;
		private readonly MilitaryConfig.PowerConfig m_powerConfig;
		private readonly BattleSystemSetup m_battleSystemSetup;

		// If you are wondering why we have this, when would we set the recharge time to 0 at runtime,
		// the answer is that we would if the game designers said so (which they have done a few times).
		private static readonly Fixed32 ms_instantRechargeTime = Fixed32.One;

		public Power(MilitaryConfig.PowerConfig powerConfig, BattleSystemSetup battleSystemSetup)
		{
			m_powerConfig = powerConfig;
			m_battleSystemSetup = battleSystemSetup;
		}
		
		public System.Collections.Generic.List<MasterEffectType> MasterEffects { get { return m_powerConfig.MasterEffects; } }
		public int PowerCooldownBonus { get { return m_powerConfig.PowerCooldownBonus; } }

		public PowerType Type {	get { return m_powerConfig.Type; } }
		public int Rank { get { return m_powerConfig.Rank; } }
		/// <summary>
		/// This is the fraction done, from 0 to 1. With RechargeTime 10 and 4 left it is 1 - 4/10 =
		/// 0.6, and with nothing left it is 1 without dividing.
		/// </summary>
		public Fixed32 RechargeProgress { get { return CurrentState.RechargeTimeLeft == Fixed32.Zero ? Fixed32.One : Fixed32.One - (CurrentState.RechargeTimeLeft / CurrentState.RechargeTime); } }

		public void Update(Fixed32 deltaTime)
		{
			// Clamped at zero so progress never passes 1.
			CurrentState.RechargeTimeLeft = Fixed32.Max(Fixed32.Zero, CurrentState.RechargeTimeLeft - deltaTime);
		}

		public void StartRecharge(Fixed32 rechargeTime)
		{
			CurrentState.RechargeTime = rechargeTime;
			CurrentState.RechargeTimeLeft = rechargeTime;
		}

		public void SetRechargeSpeedup(Fixed32 speedup)
		{
			// Both values shrink by the same factor, so progress is unchanged: a speedup of 0.25
			// turns 4 of 10 into 3 of 7.5.
			CurrentState.RechargeTime *= (Fixed32.One - speedup);
			CurrentState.RechargeTimeLeft *= (Fixed32.One - speedup);
		}

		public void ChangeToInstantRecharge()
		{
			// Only a running recharge is rescaled, and it keeps its fraction: 4 of 10 left becomes
			// 0.4 of 1, so progress stays 0.6 and the rest completes in 0.4 seconds.
			if (CurrentState.RechargeTimeLeft > Fixed32.Zero)
			{
				// Change to an instantaneous return from 100% to 0 in ms_instantRechargeTime seconds.
				CurrentState.RechargeTimeLeft = (CurrentState.RechargeTimeLeft / CurrentState.RechargeTime) * ms_instantRechargeTime;
				CurrentState.RechargeTime = ms_instantRechargeTime;
			}
		}

		public Fixed32 GetRefreshDuration(BattleSystemSetup settings, ConsumableType consumableType)
		{
			Fixed32 refreshDuration = (Fixed32)settings.GetPowerRefreshDuration(Type, Rank);

			MasterEffectType effectType = MasterEffectType.None;
			// At most one master reduction applies, and the superior one wins; the power's own
			// bonus then compounds on top. A base of 60 with effect value 20 and bonus 10 gives 60
			// × 0.8 × 0.9 = 43.2.
			if (MasterEffects.Contains(MasterEffectType.SuperiorPowerCooldownReduction))
			{
				effectType = MasterEffectType.SuperiorPowerCooldownReduction;
			}
			else if (MasterEffects.Contains(MasterEffectType.PowerCooldownReduction))
			{
				effectType = MasterEffectType.PowerCooldownReduction;
			}
			if (effectType != MasterEffectType.None)
			{
				BattleSystemSetup.MasterDetails masterDetails = m_battleSystemSetup.GetMasterDetailsByEffect(effectType);
				refreshDuration *= (Fixed32.One - (Fixed32)masterDetails.EffectValue / Fixed32.OneHundred);
			}
			refreshDuration *= (Fixed32.One - (Fixed32)PowerCooldownBonus / Fixed32.OneHundred);
			return refreshDuration;
		}
	}
}
