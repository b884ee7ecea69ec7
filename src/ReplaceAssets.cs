/*
 * Keeps a list of named GameObject groups in which every group has exactly Items slots. The add
 * and remove methods change the group or slot count and then call AlingItems, which resizes each
 * group's array. Array.Resize keeps existing entries and pads new slots with null.
 */
using UnityEngine;

public class ReplaceAssets : MonoBehaviour {
	
	public ReplaceAssetsGroup[] ReplaceAssetsGroup;
    public int Items=0;

	public void Destroy(){
				
		}
	
	public void AlingItems(){
		foreach(ReplaceAssetsGroup Asset in ReplaceAssetsGroup){
			if (Asset.Objects==null){
				Asset.Objects = new GameObject[Items];
			}

            if (Asset.Objects.Length!=Items)
            {
                System.Array.Resize<GameObject>(ref Asset.Objects, Items);
            }
		}
	}

	public void AddGroup(){
		System.Array.Resize<ReplaceAssetsGroup>(ref ReplaceAssetsGroup, ReplaceAssetsGroup.Length+1);
		ReplaceAssetsGroup[ReplaceAssetsGroup.Length-1] = new ReplaceAssetsGroup();
		AlingItems();
		
	}
	
	public void SubGroup(){
		System.Array.Resize<ReplaceAssetsGroup>(ref ReplaceAssetsGroup, ReplaceAssetsGroup.Length-1);
		AlingItems();
	}
	
	public void AddItems(){
		Items++;
        AlingItems();
	}
	
	public void SubItems(){
		// Items never drops below zero.
		if (Items>0) {Items--;}
		AlingItems();
	}
}
