/*
 * Plain data holder for an atlas name, its size and an untyped list of files.
 */
using System.Collections;
using UnityEngine;

internal class TextureAtlasInfo {
	
	public string 			m_atlasName;
	public	Vector2 		m_size					= new Vector2();
	public  ArrayList		m_files 				= new ArrayList();
		
	
}
