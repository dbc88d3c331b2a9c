/*
 * Gives an object's renderers a character material chosen by the loaded level and records the
 * textures of the materials in use so they can be set again. Awake records the current materials
 * and picks an HD or standard material from the level and the object's name. That material goes on
 * every mesh and skinned mesh renderer below the object, and the record is then rebuilt. When the
 * application gains or loses focus, each recorded texture is written back to its material.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MatAndTex {
	public Material material;
	public Dictionary<string, Texture> textures = new Dictionary<string,Texture>();
	
	public void reApply() {
		if( material == null || textures == null || textures.Count == 0 ) return;
		
		foreach(KeyValuePair<string,Texture> nameAndTexturePair in textures) {
			material.SetTexture( nameAndTexturePair.Key, nameAndTexturePair.Value );
		}
	}
}


public class ApplyCharacterMaterial : MonoBehaviour {
	private const string MAT_CHAR_SPACEPORT = "character_texture_SPACEPORT";
	private const string MAT_CHAR_SCRAPYARD = "character_texture_SCRAPYARD";
	private const string MAT_CHAR_CITY = "character_texture_CITY";
	private const string MAT_CHAR_SHOPPINGMALL = "character_texture_SHOPPINGMALL";
	
	
	private const string MAT_CHAR_SPACEPORT_HD = "character_texture_SPACEPORT_HD";
	private const string MAT_CHAR_SCRAPYARD_HD = "character_texture_SCRAPYARD_HD";
	private const string MAT_CHAR_CITY_HD = "character_texture_CITY_HD";
	private const string MAT_CHAR_SHOPPINGMALL_HD = "character_texture_SHOPPINGMALL_HD";
	
	public List<MatAndTex> materialsUsed = new List<MatAndTex>();
	
	private bool hasAppliedMaterial = false;
	
	/// <summary>
	/// Only these property names are read from each material; a name the material lacks, or one
	/// holding no texture, gets no entry.
	/// </summary>
	private static string[] TEXTURE_NAMES = {"character_texture_HD", 
		"character_transparent_blue",
		"character_transparent_dark_green", 
		"character_transparent_green", 
		"character_transparent_grey",
		"character_transparent_lime", 
		"character_transparent_orange", 
		"character_transparent_yellow",
		"decals", 
		"character_colour", 
		MAT_CHAR_CITY,
		MAT_CHAR_CITY_HD, 
		MAT_CHAR_SCRAPYARD, 
		MAT_CHAR_SCRAPYARD_HD, 
		MAT_CHAR_SHOPPINGMALL,
		MAT_CHAR_SHOPPINGMALL_HD, 
		MAT_CHAR_SPACEPORT,
		MAT_CHAR_SPACEPORT_HD};
	
	/// <summary>
	/// Looked up only while empty, so renderers added under the object later are not picked up.
	/// </summary>
	private MeshRenderer[] mrs;
	private SkinnedMeshRenderer[] smrs;
	
	void Awake () {
		if( hasAppliedMaterial ) return;
		ApplyLevelSpecificMaterial();
	}
	
	private void ApplyLevelSpecificMaterial()
	{
		// Recorded before the swap, so a level without its own material keeps the originals; after
		// a swap the list is recorded again, with the level material that is drawn.
		addAllMaterials(false);
		
		// as the applyCharacterMaterial is used on pooled objects reactivation of the material i necessary.
		Material mat = null;
		// Objects whose name contains HD or Brain get the HD variant; an unlisted level returns
		// before any renderer changes and leaves hasAppliedMaterial false.
		if( gameObject.name.Contains("HD") || gameObject.name.Contains("Brain") ) {
			switch( Application.loadedLevelName ){
				case( "Level_Spaceport" ):
					mat = (Material)Resources.Load(MAT_CHAR_SPACEPORT_HD);
					break;

				case( "Level_Scrapyard" ):
					mat = (Material)Resources.Load(MAT_CHAR_SCRAPYARD_HD);
					break;

				case( "Level_City" ):
					mat = (Material)Resources.Load(MAT_CHAR_CITY_HD);
					break;	
				
				case( "Level_ShoppingMall" ):
					mat = (Material)Resources.Load(MAT_CHAR_SHOPPINGMALL_HD);
					break;
				
				default:
					return;
			}
		} else {
			switch( Application.loadedLevelName ){
				case( "Level_Spaceport" ):
					mat = (Material)Resources.Load(MAT_CHAR_SPACEPORT);
					break;

				case( "Level_Scrapyard" ):
					mat = (Material)Resources.Load(MAT_CHAR_SCRAPYARD);
					break;

				case( "Level_City" ):
					mat = (Material)Resources.Load(MAT_CHAR_CITY);
					break;	
				
				case( "Level_ShoppingMall" ):
					mat = (Material)Resources.Load(MAT_CHAR_SHOPPINGMALL);
					break;
				
				default:
					return;
			}
		}
		
		if( mrs == null || mrs.Length == 0 ) mrs = gameObject.GetComponentsInChildren<MeshRenderer>();
		
		foreach( MeshRenderer mr in mrs ) {
			// Assigning sharedMaterial avoids making a per-renderer copy; light probes are
			// switched off on each renderer.
			mr.sharedMaterial = mat;
			mr.useLightProbes = false;
		}
		
		if( smrs == null || smrs.Length == 0 ) smrs = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		
		foreach( SkinnedMeshRenderer smr in smrs ) {
			smr.sharedMaterial = mat;
			smr.useLightProbes = false;
		}
		addAllMaterials(true);
		
		hasAppliedMaterial = true;
	}
	
	/// <summary>
	/// Without doForce an existing non-empty list is kept; with it the list is rebuilt from the
	/// current shared materials.
	/// </summary>
	public void addAllMaterials(bool doForce = false)
	{
		if( !doForce && materialsUsed != null && materialsUsed.Count > 0 ) return;
		
		materialsUsed = new List<MatAndTex>();
		
		if( mrs == null || mrs.Length == 0 ) mrs = gameObject.GetComponentsInChildren<MeshRenderer>();
		
		foreach( MeshRenderer mr in mrs ) {
			addNewMaterial( mr.sharedMaterial );
			addNewMaterial( mr.sharedMaterials );
		}
		
		// applying to skinned mesh renderer
		if( smrs == null || smrs.Length == 0 ) smrs = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		
		foreach( SkinnedMeshRenderer smr in smrs ) {
			addNewMaterial( smr.sharedMaterial );
			addNewMaterial( smr.sharedMaterials );
		}
	}
	
	private void addNewMaterial(Material[] mats)
	{
		if( mats == null || mats.Length == 0 ) return;
		
		foreach( Material mat in mats ) addNewMaterial(mat);
	}
	
	private void addNewMaterial(Material mat)
	{
		if( mat == null ) return;
		
		if( materialsUsed == null ) materialsUsed = new List<MatAndTex>();
		
		// check if material is present
		for( int i=0; i<materialsUsed.Count; i++ ) 
		{
			// Materials are compared by reference, so each one is recorded once even when several
			// renderers share it.
			if( materialsUsed[i].material == mat ) return;
		}
		
		MatAndTex matAndTex = new MatAndTex();
		
		matAndTex.material = mat;
		
		foreach( string textureName in TEXTURE_NAMES ) {
			Texture tex = null;
			if( mat.HasProperty(textureName) )
				tex = mat.GetTexture(textureName);			
			
			if( tex != null )
				matAndTex.textures.Add(textureName, tex);
		}
		
		materialsUsed.Add(matAndTex);
		
	}
	
	/// <summary>
	/// Writes every recorded texture back onto its material, skipping empty entries.
	/// </summary>
	void OnApplicationFocus(){
		
		if( materialsUsed == null || materialsUsed.Count == 0 ) return;
		
		foreach( MatAndTex matAndTex in materialsUsed ) {
			if( matAndTex == null ) continue;
			matAndTex.reApply();
		}
	}
}
