/*
 * Swaps the scene's look by name. ChangeBackground finds a BackgroundSet in the serialized array
 * and puts its background material on this object's renderer. It gives the foreground and border
 * materials to the scene's MeshCreator and repaints each CreatedMeshScript child that already
 * exists. GetSelectedSetIndex maps the stored name back to an array position. The class runs in
 * edit mode as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GameBackgroundScript : MonoBehaviour {

	[SerializeField]
	public BackgroundSet[] backgroundSets;
	
	private BackgroundSet selectedSet;
	
	public string selectedSetName = string.Empty;
	
	public void ChangeBackground(string name){
		
		// The name is stored before the lookup, so an unknown name is still kept even though no
		// material changes; GetSelectedSetIndex then returns 0.
		selectedSetName = name;		
		selectedSet = GetBackgroundSetFromName(selectedSetName);
		
		if(selectedSet != null){
			
			// Only meshes that already exist are repainted here; meshes made later pick up the
			// materials set on the MeshCreator.
			this.renderer.material = selectedSet.backgroundMaterial;
			
			MeshCreator meshCreator = FindObjectOfType(typeof(MeshCreator)) as MeshCreator;
			meshCreator.borderMaterial = selectedSet.borderMaterial;
			meshCreator.meshMaterial = selectedSet.foregroundMaterial;
			
			CreatedMeshScript[] createdMeshes = meshCreator.GetComponentsInChildren<CreatedMeshScript>();
			
			foreach (CreatedMeshScript createdMesh in createdMeshes) {
				createdMesh.transform.renderer.material = selectedSet.foregroundMaterial;
			}			
		}	
	}
	
	private BackgroundSet GetBackgroundSetFromName(string name){
			
		foreach (BackgroundSet backgroundSet in backgroundSets) {
			
			// The first set with a matching name wins, so later duplicates are never reached.
			if(backgroundSet.name == name){

				return backgroundSet;	
			}
		}
		
		return null;
	}
	
	public int GetSelectedSetIndex(){
		
		// 0 is returned for an empty array, a null array and an unmatched name alike, so index 0
		// cannot tell these cases apart.
		if(backgroundSets == null || backgroundSets.Length ==0){
			
			return 0;
		}
			
		for (int i = 0; i < backgroundSets.Length; i++) {
		
			if(backgroundSets[i].name == selectedSetName){
				
				return i;
			}
		}
		
		return 0;
	}
} 

[System.SerializableAttribute]
public class BackgroundSet {

	[SerializeField]
	public string name;
		
	[SerializeField]
	public Material backgroundMaterial;
	
	[SerializeField]
	public Material foregroundMaterial;
		
	[SerializeField]
	public Material borderMaterial;
	
}
