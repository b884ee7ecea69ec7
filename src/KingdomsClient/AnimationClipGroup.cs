/*
 * Keeps a serialized list of animation clip variations in line with the category array that each
 * concrete subclass supplies through CategoryTypes. Entries are keyed by category name.
 * UpdateCategories rebuilds the list in that array's order. It reuses any stored entry whose name
 * matches and creates an empty one otherwise, so assigned clips survive reordering, while entries
 * for categories no longer listed are dropped. AnimationClipGroups holds nothing but an array of
 * 36 group slots.
 */
using KingdomsBattle;
using System;
using UnityEngine;
using System.Collections.Generic;

namespace KingdomsClient
{
[Serializable]
public class AnimationClipVariations
{
	/// <example>	
	/// AttackHitMidLeft
	/// </example>
	public string Category;
	
	public AnimationClipInfo[] Infos;
}

public abstract class AnimationClipGroup : MonoBehaviour
{
	public AnimationClipVariations[] ClipCategories;
	
	public abstract bool NeedsSyncTimes { get; }
	protected abstract BattleAnimCategoryType[] CategoryTypes { get; }

	/// <summary>
	/// Returns true and replaces ClipCategories only when the rebuilt list differs in length or in
	/// the name at any index. For example, stored [A,B] against wanted [B,A] counts as a change. A
	/// null stored array always counts as a change.
	/// </summary>
	public bool UpdateCategories()
	{
		BattleAnimCategoryType[] categories = CategoryTypes;
		List<AnimationClipVariations> clipCategories = new List<AnimationClipVariations>();
		
		foreach ( BattleAnimCategoryType category in categories )
		{
			AnimationClipVariations vari = FindClipVariations( category );
			if ( vari != null )
			{	
				clipCategories.Add(vari);
			}
			else
			{
				clipCategories.Add( new AnimationClipVariations() { Category = category.ToString() } );	
			}
		}
		
		bool changes = true;
		if ( ClipCategories != null && ClipCategories.Length == clipCategories.Count )
		{
			changes = false;
			for ( int i = 0; i < ClipCategories.Length; ++i )
			{
				if ( ClipCategories[i].Category != clipCategories[i].Category )
				{
					changes = true;
				}
			}
		}
	
		
		if ( changes )
		{
			ClipCategories = clipCategories.ToArray();
			return true;	
		}
		return false;
	}
	
	private AnimationClipVariations FindClipVariations( BattleAnimCategoryType categoryType )
	{
		if ( ClipCategories == null )
			return null;
			
		foreach ( AnimationClipVariations vari in ClipCategories )
		{
			// Compares against the enum member's name, so renaming a member leaves the clips
			// stored under the old name unmatched.
			if ( vari.Category == categoryType.ToString() )
			{
				return vari; 
			}
		}
			
		return null;	
	}
}

[Serializable]
public class AnimationClipInfo
{
	public AnimationClip Clip;
	public float SyncTime;
}


[Serializable]
public class AnimationClipGroups : MonoBehaviour
{
	public AnimationClipGroup[] Groups = new AnimationClipGroup[36];
}
}
