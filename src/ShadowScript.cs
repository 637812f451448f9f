/*
 * Adds a drop shadow to a mesh object. Start builds a child named Shadow with the same mesh and a
 * half-transparent black unlit material, and Update keeps it offset down-right at a fixed z.
 * Shadow materials sit in a static list shared by every instance and keyed by source texture, so
 * objects with the same texture reuse one material. Disabling any instance empties that list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadowScript : MonoBehaviour 
{
	#region Public Fields
	
	public static List<MaterialTextureGroup> shadowMaterialTextureGroups = new List<MaterialTextureGroup>();
	
	/// <summary>
	/// Applied in world units, so the shadow's distance ignores the parent's scale.
	/// </summary>
	public static Vector2 offset = new Vector2(.1f, -.1f);
	public static Vector2 biggerOffset = new Vector2(0.5f, -0.5f);
	
	public bool useBiggerOffset = false;
	
	#endregion Public Fields
	
	#region Private Fields
	
	private GameObject shadowObject = null;
	#endregion Private Fields
	
	#region Public Classes
	
	public class MaterialTextureGroup
	{
		public Material material = null;
		public Texture texture = null;

		public MaterialTextureGroup(Material material, Texture texture)
		{
			this.material = material;
			this.texture = texture;
		}
	}
	
	#endregion Public Classes
	
	// Use this for initialization
	void Start () {
	
		shadowObject = new GameObject("Shadow");
		
		shadowObject.transform.parent = transform;
		
		// Identity local scale and rotation make the shadow match the parent's size and turn.
		shadowObject.transform.localScale = Vector3.one;
		shadowObject.transform.localRotation = Quaternion.identity;
		
		SetPosition();
		
		MeshFilter shadowMeshFilter = shadowObject.AddComponent<MeshFilter>();
		MeshRenderer shadowMeshRenderer = shadowObject.AddComponent<MeshRenderer>();
		
		shadowMeshFilter.sharedMesh = GetComponent<MeshFilter>().sharedMesh;
		
		MaterialTextureGroup materialTexture = null;
		
		// Matching uses only the main texture, so sources with the same texture but a different
		// offset or scale share the first one's material.
		foreach(MaterialTextureGroup mtg in shadowMaterialTextureGroups)
		{
			if(mtg.texture == transform.renderer.sharedMaterial.mainTexture)
			{
				materialTexture = mtg;
				break;
			}
		}
		
		if(materialTexture == null)
		{
			Material newMaterial = new Material(Shader.Find("Unlit/UnlitAlphaWithFade"));
			newMaterial.SetColor("_Color", new Color(0, 0, 0, 0.5f));
			newMaterial.SetColor("_Emission", Color.black);
		
			newMaterial.SetTexture("_MainTex", transform.renderer.sharedMaterial.mainTexture);
			newMaterial.mainTextureOffset = transform.renderer.sharedMaterial.mainTextureOffset;
			newMaterial.mainTextureScale = transform.renderer.sharedMaterial.mainTextureScale;
		
			shadowMeshRenderer.sharedMaterial = newMaterial;
			
			shadowMaterialTextureGroups.Add(new MaterialTextureGroup(newMaterial, transform.renderer.sharedMaterial.mainTexture));
		}
		else
		{
			shadowMeshRenderer.sharedMaterial = materialTexture.material;
		}
	}
	
	void OnDisable ()
	{
		// The list is static, so this empties the cache for every shadow; existing shadows keep
		// their materials, and later Starts create new ones.
		shadowMaterialTextureGroups.Clear();
	}
	
	// Update is called once per frame
	void Update () {
	
		SetPosition();
	}
	
	private void SetPosition()
	{
		if(shadowObject != null)
		{
			// z is set to the world value 1.1 rather than relative to the parent, which puts every
			// shadow on one depth plane.
			if(useBiggerOffset == false)
				shadowObject.transform.position = new Vector3(transform.position.x + offset.x, transform.position.y + offset.y, 1.1f);
			else
				shadowObject.transform.position = new Vector3(transform.position.x + biggerOffset.x, transform.position.y + biggerOffset.y, 1.1f);
		}
	}
}
