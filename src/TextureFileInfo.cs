/*
 * Plain data holder pairing a texture file name with its frame rectangle.
 */
using UnityEngine;

internal class TextureFileInfo {
	
	public  string	m_fileName;
	public	Rect	m_frame						= new Rect();
}
