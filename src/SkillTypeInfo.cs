public static class SkillTypeInfo
{
	/// <summary>
	/// Realm atlas sprite of a skill, e.g. "RE_skill_spearwall", or "RE_skill_spearwall_small" for
	/// the small icon; None has no sprite and gives an empty name.
	/// </summary>
	public static string RealmSpriteName(SkillType skill, bool small)
	{
		if (skill == SkillType.None)
		{
			return string.Empty;
		}
		return "RE_skill_" + skill.ToString().ToLowerInvariant() + (small ? "_small" : string.Empty);
	}

	/// <summary>
	/// Battle atlas sprite of a skill, e.g. "BA_skill_rally"; None gives an empty name.
	/// </summary>
	public static string BattleSpriteName(SkillType skill)
	{
		if (skill == SkillType.None)
		{
			return string.Empty;
		}
		return "BA_skill_" + skill.ToString().ToLowerInvariant();
	}
}
