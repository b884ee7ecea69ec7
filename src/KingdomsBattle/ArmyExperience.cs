/*
 * Records one army's battle outcome and per-slot experience, and derives an experience total from
 * it with an optional military-advisor bonus and a win-only first-blood bonus. The record can also
 * be turned into a comma-separated string and read back. Serialize writes a leading "v" word, then
 * the scalar fields in a fixed order, then each array as its length followed by its values.
 * Deserialize reads the words back in that same order, so the two methods must change together.
 */
using System;

namespace KingdomsBattle
{
  public class ArmyExperience
  {
    private const string Comma = ",";

    public DifficultyType Difficulty;
    public bool Won;
    public bool Surrendered;
    /// <summary>
    /// Both arrays start with eight zeroed slots. BaseExperiencePoints sums every entry of
    /// ExperiencePoints, while ExperienceCounts is only carried through serialization in this
    /// class.
    /// </summary>
    public int[] ExperienceCounts = new int[8];
    public int[] ExperiencePoints = new int[8];

    public int MilitaryAdvisorBonusPercent;
    public bool InitialFirstBlood;
    public int FirstBloodBonusPercent;
    public bool HasAssociatedMilitaryAdvisor;
    public int TotalExperiencePoints { get { return BaseExperiencePoints + FirstBloodBonusExperiencePoints + (HasAssociatedMilitaryAdvisor ? AdvisorBonusExperiencePoints : 0); } } 
    
    public int AdvisorBonusExperiencePoints
    { 
      get 
      {  
        if( HasAssociatedMilitaryAdvisor )
        {
          var baseExp = BaseExperiencePoints;
          var advisorBonus = baseExp * (100m + MilitaryAdvisorBonusPercent) / 100m;
          return (int)Math.Ceiling(advisorBonus) - baseExp;
        }
        return 0;
      }
    }

    public int FirstBloodBonusExperiencePoints 
    { 
      get 
      {  
        if( FirstBloodBonusPercent == 0 || Won == false ) return 0;
        // The first-blood bonus is taken on top of the advisor bonus, and each bonus is rounded up
        // separately. Example: base 101 with a 10% advisor gives ceil(111.1)=112, a bonus of 11. A
        // 20% first blood then gives ceil(112*1.2)=135, a bonus of 23, so TotalExperiencePoints is
        // 101+11+23=135.
        var preFirstBloodBonus = BaseExperiencePoints + AdvisorBonusExperiencePoints;
        var bonus = (float)(preFirstBloodBonus * (1f + ((float)FirstBloodBonusPercent / 100f)));
        return (int)Math.Ceiling(bonus) - preFirstBloodBonus;
      }
    }

    private int BaseExperiencePoints 
    {
      get
      {
        var sum = 0;
        foreach (var xp in ExperiencePoints) { sum += xp; }
        return sum;
      }
    }

    public static string Serialize(ArmyExperience o)
		{
			if (o == null) return "x";
			
			var s = "v,";
		  
		  s += o.Difficulty + Comma;
		  s += o.Won + Comma;
			s += o.Surrendered + Comma;
			
			s += o.MilitaryAdvisorBonusPercent + Comma;
			s += o.InitialFirstBlood + Comma;
			s += o.FirstBloodBonusPercent + Comma;
			s += o.HasAssociatedMilitaryAdvisor + Comma;
		  
		  if( o.ExperienceCounts == null ) {
		  	s += "-1,";
		  }
		  else {
			  s += o.ExperienceCounts.GetLength(0) + Comma;
			  foreach ( var count in o.ExperienceCounts ) {
			  	s += count + Comma;
			  }
		  }

		  if( o.ExperiencePoints == null ) {
		  	s += "-1,";
		  }
		  else {
			  s += o.ExperiencePoints.GetLength(0) + Comma;
		  	foreach ( var points in o.ExperiencePoints ) {
			  	s += points + Comma;
			  }
		  }
		  
		  // Drops the trailing comma left after the last value.
		  return s.Substring(0, s.Length-1);
		}
    
    public static ArmyExperience Deserialize(string s)
    {
      var words = s.Trim().Split(new[]{','});
			var i = 0;
			return Deserialize( words, ref i );
		}
		
		/// <summary>
		/// Advances i past every word it consumes, so a caller can read this record out of a larger
		/// word array and carry on after it.
		/// </summary>
		public static ArmyExperience Deserialize( string[] words, ref int i )
		{
      // The first word is either the "x" written for a null record or the "v" marker, which is
      // consumed without being checked.
      if( words[i++] == "x" ) return null;
			
			var o = new ArmyExperience();

			o.Difficulty	= (DifficultyType)Enum.Parse(typeof(DifficultyType), words[i++]);
			o.Won	= bool.Parse(words[i++]);
			o.Surrendered	= bool.Parse(words[i++]);

			o.MilitaryAdvisorBonusPercent	= int.Parse(words[i++]);
			o.InitialFirstBlood	= bool.Parse(words[i++]);
			o.FirstBloodBonusPercent	= int.Parse(words[i++]);
			o.HasAssociatedMilitaryAdvisor	= bool.Parse(words[i++]);

			// A negative length, which Serialize writes as -1 for a null array, skips the read and
			// leaves the field at its initial eight-element array. The guard rejects a length
			// larger than the number of words left, before anything is allocated.
			var length = int.Parse(words[i++]);
			if( length >= 0 )
			{
				if( length > words.Length - i ) throw new FormatException();
				o.ExperienceCounts = new int[length];
				for ( var p = 0; p < length; ++p ) {
					o.ExperienceCounts[p] = int.Parse(words[i++]);
				}
			}
			length = int.Parse(words[i++]);
			if( length >= 0 )
			{
				if( length > words.Length - i ) throw new FormatException();
				o.ExperiencePoints = new int[length];
				for ( var p = 0; p < length; ++p ) {
					o.ExperiencePoints[p] = int.Parse(words[i++]);
				}
			}
			
			return o;
		}
	}
}
