/*
 * Keeps a per-realm record of which gated content types are unlocked. It answers unlock queries
 * for content, masters, gold-cost items and grid cells by mapping each one to a GatedContentType
 * and then checking one flag array. The text-reader constructor fills the flags and the
 * last-unlocked list from a word stream. The realm state supplies the realm mode, which in Outpost
 * mode overrides the stored flags, and the honour level rewards that decide unlock requirements.
 * Unlock, Serialize and UnlockRequirementsText do nothing or return null here and are virtual, and
 * both constructors are protected, so working instances come from derived classes.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace KingdomsRealm
{
	public class GatedContent
	{
		/// <summary>
		/// Read on every IsUnlocked call for the realm mode, and by the requirement lookups for the
		/// honour level rewards, so it must not be null.
		/// </summary>
		protected readonly RealmState m_realmState;
		/// <summary>
		/// Content types reported as recently unlocked. LastUnlocked hands out this same list, so
		/// callers see it and can change it directly.
		/// </summary>
		protected readonly List<GatedContentType> m_lastUnlocked = new List<GatedContentType>();
		/// <summary>
		/// Indexed by the GatedContentType value cast to int, so every type that can be stored here
		/// must have an underlying value below Count.
		/// </summary>
		protected readonly bool[] m_unlockedContent = new bool[(int)GatedContentType.Count];
	
		/// <summary>
		/// Starts with no content unlocked and an empty last-unlocked list.
		/// </summary>
		protected GatedContent(RealmState realmState)
		{
			m_realmState = realmState;
		}

		protected GatedContent(TextReader reader, RealmState realmState)
		{
			m_realmState = realmState;
			m_unlockedContent = new bool[(int)GatedContentType.Count];

			// Expected layout: a count, then that many GatedContentType names, then the
			// last-unlocked section. A repeated name only sets the same flag again.
			int unlockedContentCount = int.Parse(ParsingHelpers.ReadWord(reader));
			for (int i = 0; i < unlockedContentCount; i++)
			{
				GatedContentType contentType = (GatedContentType)Enum.Parse(typeof (GatedContentType), ParsingHelpers.ReadWord(reader));
				// A name whose value is not below Count would index past the array and throw.
				m_unlockedContent[(int)contentType] = true;
			}

			m_lastUnlocked = new List<GatedContentType>();
			int lastUnlockedCount;
			// The last-unlocked section comes in one of two forms: a count followed by that many
			// names, or a single name where Count means none. A word that parses as an integer
			// selects the first form. Enum.Parse also accepts numbers, so the integer test has to
			// come first.
			string nextWord = ParsingHelpers.ReadWord(reader);
			if (int.TryParse(nextWord, out lastUnlockedCount))
			{
				for (int i = 0; i < lastUnlockedCount; i++)
				{
					m_lastUnlocked.Add((GatedContentType)Enum.Parse(typeof(GatedContentType), ParsingHelpers.ReadWord(reader)));
				}
			}
			else
			{
				GatedContentType lastContent = (GatedContentType) Enum.Parse(typeof (GatedContentType), nextWord);
				if(lastContent != GatedContentType.Count)
				{
					m_lastUnlocked.Add(lastContent);
				}
			}

			// The list is cleared only after its words have been read, so in every mode the reader
			// ends up past this object's data.
			if (realmState.RealmMode == RealmModeType.Outpost)
			{
				m_lastUnlocked.Clear();
			}
		}

		public bool IsUnlocked(GatedContentType contentType)
		{
			// Types that CanBeUnlocked rejects stay locked in every mode, Outpost included.
			if (!GatedContentTypeInfo.CanBeUnlocked(contentType))
			{
				return false;
			}
			// In Outpost mode the stored flags are ignored: every unlockable type is open except
			// these eight masters.
			if (m_realmState.RealmMode == RealmModeType.Outpost)
			{
				if (contentType == GatedContentType.MasterOverseer || contentType == GatedContentType.MasterPriest ||
					contentType == GatedContentType.MasterRecruitingSergeant ||
					contentType == GatedContentType.MasterFerryman || contentType == GatedContentType.MasterPictWarchief ||
					contentType == GatedContentType.MasterKnightInstructor || contentType == GatedContentType.MasterBishop ||
					contentType == GatedContentType.MasterHunter)
				{
					return false;
				}
				return true;
			}
			return m_unlockedContent[(int)contentType];
		}

		public LocalizedStringID UnlockRequirementsInfo(GatedContentType contentType, out int value)
		{
			// Masters asks for the level just after the first honour reward that grants any
			// master. Example: if the first master reward sits at index 2, value is 3.
			if (contentType == GatedContentType.Masters)
			{
				value = FirstMasterUnlockLevel + 1;
				return LocalizedStringID.Unlock_Requirement_Honour;
			}
			// Any other type takes the first honour level whose rewards list it, reported
			// one-based: a match at index 0 gives value 1. Null levels and null reward lists are
			// skipped.
			BattleSystemSetup.HonorLevelReward[] rewards = m_realmState.BattleSystemSettings.HonorLevelRewards;
			for (int i = 0; i < rewards.Length; i++)
			{
				if (rewards[i] == null || rewards[i].ContentRewards == null)
				{
					continue;
				}

				foreach (GatedContentType reward in rewards[i].ContentRewards)
				{
					if (reward == contentType)
					{
						value = i + 1;
						return LocalizedStringID.Unlock_Requirement_Honour;
					}
				}
			}
			// No level grants this type, so the caller gets None with value 0.
			value = 0;
			return LocalizedStringID.None;
		}

		public virtual string UnlockRequirementsText(GatedContentType contentType)
		{
			return null;
		}

		public int UnlockedMastersCount
		{
			get
			{
				int count = 0;
				// Casts 0 through 14 to MasterType. Each of those fifteen values must be handled
				// by MasterToContentType, or this getter throws ArgumentOutOfRangeException.
				for (int i = 0; i < 15; i++)
				{
					if(IsUnlocked((MasterType)i))
					{
						count++;
					}
				}
				return count;
			}
		}

		public List<GatedContentType> LastUnlocked
		{
			get { return m_lastUnlocked; }
		}

		public bool IsUnlocked(MasterType masterType)
		{
			return IsUnlocked(MasterToContentType(masterType));
		}

		public bool IsUnlocked(GoldCostType costType)
		{
			GatedContentType gatedType = GoldCostToContentType(costType);
			// Cost items with no mapping, shown by the Count sentinel, count as locked.
			return gatedType != GatedContentType.Count && IsUnlocked(gatedType);
		}

		public bool IsUnlocked(GridCellType cellType)
		{
			GatedContentType gatedType = CellToContentType(cellType);
			// Cells with no mapping are always available, which is the opposite of unmapped cost
			// items.
			if(gatedType == GatedContentType.Count)
			{
				return true;
			}
			return IsUnlocked(gatedType);
		}

		public void Unlock(MasterType masterType)
		{
			// Goes through the virtual Unlock, which does nothing in this class.
			Unlock(MasterToContentType(masterType));
		}

		public virtual void Unlock(GatedContentType contentType)
		{
		}

		public static GatedContentType GoldCostToContentType(GoldCostType costType)
		{
			// Two cost types, Portrait_Hat_Female_01 and Portrait_Helmet_Male_01, both map to
			// SkullCap, so one flag decides both. Anything not listed returns the Count sentinel.
			switch(costType)
			{
				case GoldCostType.Portrait_Hat_Female_01:
					return GatedContentType.SkullCap;
				case GoldCostType.Portrait_Helmet_Male_01:
					return GatedContentType.SkullCap;
				case GoldCostType.Portrait_Face_Male_08:
					return GatedContentType.PortraitFaceMale08;
				case GoldCostType.Portrait_Face_Male_09:
					return GatedContentType.PortraitFaceMale09;
				case GoldCostType.Portrait_Face_Female_12:
					return GatedContentType.PortraitFaceFemale12;
				case GoldCostType.Portrait_Face_Female_13:
					return GatedContentType.PortraitFaceFemale13;
				case GoldCostType.Portrait_Helmet_Male_04:
					return GatedContentType.PortraitHelmetMale04;
				case GoldCostType.Portrait_Helmet_Male_05:
					return GatedContentType.PortraitHelmetMale05;
				case GoldCostType.Portrait_Helmet_Male_07:
					return GatedContentType.PortraitHelmetMale07;
				case GoldCostType.Portrait_Clothes_Male_03:
					return GatedContentType.PortraitClothesMale03;
				case GoldCostType.Portrait_Clothes_Male_06:
					return GatedContentType.PortraitClothesMale06;
				case GoldCostType.Portrait_Clothes_Male_12:
					return GatedContentType.PortraitClothesMale12;
				case GoldCostType.Portrait_Hat_Female_05:
					return GatedContentType.PortraitHatFemale05;
				case GoldCostType.Portrait_Hat_Female_07:
					return GatedContentType.PortraitHatFemale07;
				case GoldCostType.Portrait_Clothes_Female_11:
					return GatedContentType.PortraitClothesFemale11;
				case GoldCostType.Portrait_Clothes_Female_12:
					return GatedContentType.PortraitClothesFemale12;
				case GoldCostType.Portrait_Clothes_Female_18:
					return GatedContentType.PortraitClothesFemale18;
				case GoldCostType.CR_Crest_01:
					return GatedContentType.AcornCrest01;
				case GoldCostType.CR_Crest_03:
					return GatedContentType.ArrowsCrest03;
				case GoldCostType.CR_Crest_04:
					return GatedContentType.AxesCrest04;
				case GoldCostType.CR_Crest_06:
					return GatedContentType.BearStandingCrest06;
				case GoldCostType.CR_Crest_08:
					return GatedContentType.BeaverCrest08;
				case GoldCostType.CR_Crest_11:
					return GatedContentType.CastleCrest11;
				case GoldCostType.CR_Crest_17:
					return GatedContentType.CrossedSwordsCrest17;
				case GoldCostType.CR_Crest_18:
					return GatedContentType.CrowCrest18;
				case GoldCostType.CR_Crest_20:
					return GatedContentType.DragonStandingCrest20;
				case GoldCostType.CR_Crest_24:
					return GatedContentType.KeyCrest24;
				case GoldCostType.CR_Crest_25:
					return GatedContentType.KeysCrest25;
				case GoldCostType.CR_Crest_28:
					return GatedContentType.MacesCrest28;
				case GoldCostType.CR_Crest_29:
					return GatedContentType.RoseCrest29;
				case GoldCostType.CR_Crest_31:
					return GatedContentType.StagCrest31;
				case GoldCostType.CR_Crest_34:
					return GatedContentType.SwanCrest34;
				case GoldCostType.CR_Crest_36:
					return GatedContentType.WolfStandingCrest36;
				case GoldCostType.CR_Crest_38:
					return GatedContentType.WolfhoundCrest38;
				case GoldCostType.CR_Crest_39:
					return GatedContentType.HedgehogCrest39;
				case GoldCostType.CR_Crest_40:
					return GatedContentType.HelmetCrest40;
				case GoldCostType.CR_Crest_41:
					return GatedContentType.FoxCrest41;
				case GoldCostType.CR_Crest_42:
					return GatedContentType.SpiderCrest42;
				case GoldCostType.CR_Crest_43:
					return GatedContentType.OwlCrest43;
				case GoldCostType.CR_Crest_44:
					return GatedContentType.GauntletCrest44;
				case GoldCostType.CR_Crest_45:
					return GatedContentType.ChaliceCrest45;
				case GoldCostType.CR_Crest_46:
					return GatedContentType.TowerCrest46;
				case GoldCostType.CR_Crest_47:
					return GatedContentType.ScorpionCrest47;
				case GoldCostType.CR_Crest_48:
					return GatedContentType.SkullCrest48;
				case GoldCostType.CR_Crest_49:
					return GatedContentType.BoatCrest49;
				case GoldCostType.CR_Crest_50:
					return GatedContentType.OctopusCrest50;
				case GoldCostType.CR_Crest_51:
					return GatedContentType.BatCrest51;
				case GoldCostType.CR_Crest_52:
					return GatedContentType.UnicornCrest52;
				case GoldCostType.CR_Crest_53:
					return GatedContentType.GriffinCrest53;
				case GoldCostType.CR_Crest_54:
					return GatedContentType.LightningCrest54;
				case GoldCostType.CR_Crest_55:
					return GatedContentType.BeeCrest55;
				case GoldCostType.CR_Crest_56:
					return GatedContentType.CurseCrest56;
				case GoldCostType.CR_Crest_57:
					return GatedContentType.OverwolfCrest57;
				case GoldCostType.CR_Crest_58:
					return GatedContentType.BrileDexCrest58;
				case GoldCostType.CR_Colour_07:
					return GatedContentType.CrestColor07;
				case GoldCostType.CR_Colour_08:
					return GatedContentType.CrestColor08;
				case GoldCostType.CR_Colour_04:
					return GatedContentType.CrestColor04;
				default:
					return GatedContentType.Count;
			}
		}

		/// <summary>
		/// Uses no instance state. Count marks cells that are not gated, and ContentTypeToCell
		/// reverses the same thirteen pairs.
		/// </summary>
		public GatedContentType CellToContentType(GridCellType cell)
		{
			switch(cell)
			{
				case GridCellType.Base:
					return GatedContentType.Castle;
				case GridCellType.Tavern:
					return GatedContentType.Tavern;
				case GridCellType.Market:
					return GatedContentType.Market;
				case GridCellType.Slums:
					return GatedContentType.Slums;
				case GridCellType.Mansions:
					return GatedContentType.Mansions;
				case GridCellType.SheepFarm:
					return GatedContentType.SheepFarm;
				case GridCellType.CattleFarm:
					return GatedContentType.CattleFarm;
				case GridCellType.ArcheryRange:
					return GatedContentType.ArcheryRange;
				case GridCellType.Stables:
					return GatedContentType.Stable;
				case GridCellType.KnightsQuarters:
					return GatedContentType.KnightsManor;
				case GridCellType.VikingBarracks:
					return GatedContentType.VikingBarracks;
				case GridCellType.Workshop:
					return GatedContentType.Workshop;
				case GridCellType.Harbour:
					return GatedContentType.Harbour;
				default:
					return GatedContentType.Count;
			}
		}

		/// <summary>
		/// Content that is not one of the thirteen buildings returns GridCellType.None.
		/// </summary>
		public static GridCellType ContentTypeToCell(GatedContentType content)
		{
			switch(content)
			{
				case GatedContentType.Castle:
					return GridCellType.Base;
				case GatedContentType.Tavern:
					return GridCellType.Tavern;
				case GatedContentType.Market:
					return GridCellType.Market;
				case GatedContentType.Slums:
					return GridCellType.Slums;
				case GatedContentType.Mansions:
					return GridCellType.Mansions;
				case GatedContentType.SheepFarm:
					return GridCellType.SheepFarm;
				case GatedContentType.CattleFarm:
					return GridCellType.CattleFarm;
				case GatedContentType.ArcheryRange:
					return GridCellType.ArcheryRange;
				case GatedContentType.Stable:
					return GridCellType.Stables;
				case GatedContentType.KnightsManor:
					return GridCellType.KnightsQuarters;
				case GatedContentType.VikingBarracks:
					return GridCellType.VikingBarracks;
				case GatedContentType.Workshop:
					return GridCellType.Workshop;
				case GatedContentType.Harbour:
					return GridCellType.Harbour;
				default:
					return GridCellType.None;
			}
		}

		/// <summary>
		/// Master types not listed here throw. ContentToMasterType instead returns MasterType.None
		/// for content that is not a master, so only this direction needs a valid input.
		/// </summary>
		public static GatedContentType MasterToContentType(MasterType masterType)
		{
			switch(masterType)
			{
				case MasterType.Overseer:
					return GatedContentType.MasterOverseer;
				case MasterType.Priest:
					return GatedContentType.MasterPriest;
				case MasterType.OldSeaCaptain:
					return GatedContentType.MasterSeaCaptain;
				case MasterType.RecruitingSergeant:
					return GatedContentType.MasterRecruitingSergeant;
				case MasterType.Surveyor:
					return GatedContentType.MasterSurveyor;
				case MasterType.FrenchCarpenter:
					return GatedContentType.MasterFrenchCarpenter;
				case MasterType.Ferryman:
					return GatedContentType.MasterFerryman;
				case MasterType.MasterBrewer:
					return GatedContentType.MasterBrewer;
				case MasterType.PictWarchief:
					return GatedContentType.MasterPictWarchief;
				case MasterType.Gambler:
					return GatedContentType.MasterGambler;
				case MasterType.KnightInstructor:
					return GatedContentType.MasterKnightInstructor;
				case MasterType.IrrigationMaster:
					return GatedContentType.MasterIrrigator;
				case MasterType.Bishop:
					return GatedContentType.MasterBishop;
				case MasterType.Hunter:
					return GatedContentType.MasterHunter;
				case MasterType.Shepherd:
					return GatedContentType.MasterShepherd;
				default:
					throw new ArgumentOutOfRangeException("MasterToContentType: " + masterType);
			}
		}

		public static MasterType ContentToMasterType(GatedContentType contentType)
		{
			switch(contentType)
			{
				case GatedContentType.MasterOverseer:
					return MasterType.Overseer;
				case GatedContentType.MasterPriest:
					return MasterType.Priest;
				case GatedContentType.MasterSeaCaptain:
					return MasterType.OldSeaCaptain;
				case GatedContentType.MasterRecruitingSergeant:
					return MasterType.RecruitingSergeant;
				case GatedContentType.MasterSurveyor:
					return MasterType.Surveyor;
				case GatedContentType.MasterFrenchCarpenter:
					return MasterType.FrenchCarpenter;
				case GatedContentType.MasterFerryman:
					return MasterType.Ferryman;
				case GatedContentType.MasterBrewer:
					return MasterType.MasterBrewer;
				case GatedContentType.MasterPictWarchief:
					return MasterType.PictWarchief;
				case GatedContentType.MasterGambler:
					return MasterType.Gambler;
				case GatedContentType.MasterKnightInstructor:
					return MasterType.KnightInstructor;
				case GatedContentType.MasterIrrigator:
					return MasterType.IrrigationMaster;
				case GatedContentType.MasterBishop:
					return MasterType.Bishop;
				case GatedContentType.MasterHunter:
					return MasterType.Hunter;
				case GatedContentType.MasterShepherd:
					return MasterType.Shepherd;
				default:
					return MasterType.None;
			}
		}

		/// <summary>
		/// The base version ignores serverSave and returns null.
		/// </summary>
		public virtual string Serialize(bool serverSave)
		{
			return null;
		}

		/// <summary>
		/// Zero-based index of the first honour level whose rewards include any type whose name
		/// starts with "Master"; the Masters type itself matches that prefix. It returns 0 both
		/// when index 0 matches and when nothing matches, so UnlockRequirementsInfo reports level 1
		/// in either case.
		/// </summary>
		protected int FirstMasterUnlockLevel
		{
			get
			{
				BattleSystemSetup.HonorLevelReward[] rewards = m_realmState.BattleSystemSettings.HonorLevelRewards;
				for (int i = 0; i < rewards.Length; i++)
				{
					if (rewards[i] == null || rewards[i].ContentRewards == null)
					{
						continue;
					}

					foreach (GatedContentType reward in rewards[i].ContentRewards)
					{
						if (reward.ToString().StartsWith("Master"))
						{
							return i;
						}
					}
				}
				return 0;
			}
		}
	}
}
