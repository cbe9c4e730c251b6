using UnityEngine;

/// <summary>
/// Two-look button: state 1 shows m_texture1, state 2 shows m_texture2; a press shows m_texture2
/// until the release brings back the remembered state.
/// </summary>
public class ButtonState : MonoBehaviour {
	
	public	Texture2D					m_texture1;
	public	Texture2D					m_texture2;
	
	public	bool						m_bPressed				= false;
	
	private int							m_state					= 1;
	
	public void SetState(int state) {
		
		m_state = state;
		renderer.material.mainTexture = (m_state == 2 ? m_texture2 : m_texture1);
	}
	
	public void TouchDown() {
		
		m_bPressed = true;
		renderer.material.mainTexture = m_texture2;
	}
	
	public void TouchUp() {
		
		m_bPressed = false;
		SetState(m_state);
	}
}
