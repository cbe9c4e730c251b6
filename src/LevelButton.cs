/*
 * Holds a level number and shows one text on two labels kept in step.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour 
{
	public TextMesh m_label1;
	public TextMesh m_label2;
	
	public int m_levelNumber;
	public void SetText(string text)
	{
		m_label1.text = text;
		m_label2.text = text;
	}
	
	public string GetText()
	{
		 return m_label1.text;
	}
}
