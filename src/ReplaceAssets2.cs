/*
 * Uses the same group-and-slot layout as ReplaceAssets with one extra level: each slot holds its
 * own GameObject array, which can grow or shrink on its own. AlingItems gives every group Items
 * slots and makes sure each slot and its array exist, starting a new array with one empty entry.
 * When the last group is removed, the group array becomes null, and AddGroup then starts again
 * from a single group.
 */
using UnityEngine;

[System.Serializable]
public class ReplaceAssetsGroupObject2
{
    public GameObject[] Objects;
}
[System.Serializable]
public class ReplaceAssetsGroup2
{
    public string Name;
    public ReplaceAssetsGroupObject2[] Objects;
}
public class ReplaceAssets2 : MonoBehaviour {
	
	public ReplaceAssetsGroup2[] ReplaceAssetsGroup;
	public int Items=0;
    public int Seed = 0;
	public void Destroy(){
				
		}
	
	public void AlingItems(){
		// A null group array is a valid state, the one left after the last group is removed.
		if (ReplaceAssetsGroup==null){ return; }
		foreach(ReplaceAssetsGroup2 Asset in ReplaceAssetsGroup){
			if (Asset.Objects==null){
				Asset.Objects = new ReplaceAssetsGroupObject2[Items];
			}

			if (Asset.Objects.Length!=Items)
			{
				System.Array.Resize<ReplaceAssetsGroupObject2>(ref Asset.Objects, Items);

			}
 
			// Existing slot arrays keep their length; only missing slots and arrays are created.
			for (int i=0;i<Asset.Objects.Length;i++){
				if (Asset.Objects[i]==null){
					Asset.Objects[i] = new ReplaceAssetsGroupObject2();
				}

                if (Asset.Objects[i].Objects == null)
                {
                    Asset.Objects[i].Objects=new GameObject[1];
                }
			}
			}
	}

	public void AddGroup(){
		if (this.ReplaceAssetsGroup==null){	
			this.ReplaceAssetsGroup = new ReplaceAssetsGroup2[1];
			this.ReplaceAssetsGroup[0]= new ReplaceAssetsGroup2();
            AlingItems();
		}else{
		System.Array.Resize<ReplaceAssetsGroup2>(ref this.ReplaceAssetsGroup, this.ReplaceAssetsGroup.Length+1);
		this.ReplaceAssetsGroup[this.ReplaceAssetsGroup.Length-1]= new ReplaceAssetsGroup2();
		AlingItems();
		}
		
	}
	
	public void SubGroup(){
		if (this.ReplaceAssetsGroup!=null){
			System.Array.Resize<ReplaceAssetsGroup2>(ref this.ReplaceAssetsGroup, this.ReplaceAssetsGroup.Length-1);		
			if (this.ReplaceAssetsGroup.Length>0){	
			AlingItems();	
			}else{
			this.ReplaceAssetsGroup=null;	
			}	
		}
	}
	
	public void AddItems(){
		Items++;
        AlingItems();
	}
	
	public void SubItems(){
		if (Items>0) {Items--;}
		AlingItems();
	}

	/// <summary>
	/// Grows the object array of slot k in group i by one null entry; both indices must be in
	/// range.
	/// </summary>
	public void AddItems(int i ,int k){
		ReplaceAssetsGroup2 Asset = this.ReplaceAssetsGroup[i];
		System.Array.Resize<GameObject>(ref Asset.Objects[k].Objects, (Asset.Objects[k].Objects.Length)+1);
	}
	
	/// <summary>
	/// Shrinks the object array of slot k in group i by one, dropping its last entry.
	/// </summary>
	public void SubItems(int i,int k){
		ReplaceAssetsGroup2 Asset = this.ReplaceAssetsGroup[i];
		System.Array.Resize<GameObject>(ref Asset.Objects[k].Objects, (Asset.Objects[k].Objects.Length)-1);
	}
}
