/*
 * Represents one bubble: it freezes in place when it hits another bubble and holds its type, grid
 * row and column, and state flags. It also puts one material on two child images and writes one
 * string to every debug text mesh.
 */
using UnityEngine;

public class Bubble : MonoBehaviour {

    public int m_type;          //current type of a single bubble
    public int m_count;
    public bool m_dead;
    public bool m_bVisited;     
    public bool m_currentBubble = true;
    public GameObject m_image1;
    public GameObject m_image2;
    public float m_yNextTarget;
    public bool m_bNewNameNotAssigned;
    public int m_row;
    public int m_col;
    public TextMesh[] m_debugTMs;   
    
	void Start () {
        // Clears every debug label at start.
        SetDebugText(System.String.Empty);
	}

    public void AssignMaterial(Material mat)
    {
        m_image1.renderer.material = mat;
        m_image2.renderer.material = mat;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (m_dead)
            return;
        
        
        // Only a bubble that is still moving reacts to another "Bubble"-tagged collider. Zeroing
        // its velocity and making it kinematic freezes it and clears m_currentBubble.
        if (collision.collider.tag == "Bubble" && !rigidbody.isKinematic)
        {
            rigidbody.velocity = Vector3.zero;
            rigidbody.isKinematic = true;
            m_currentBubble = false;

            // find the contact point that lies inside this bubble's bounds
            ContactPoint cp = collision.contacts[0];
            // If no contact lies inside the bounds, cp ends as the last contact.
            for (int i=0;i<collision.contacts.Length;i++)
            {
                cp = collision.contacts[i];
                if (renderer.bounds.Contains(cp.point))
                    break;
            }
            Debug.Log("Collision Points : " + collision.contacts.Length);
       }
    }

    public void SetDebugText(string text)
    {
        for(int i=0;i<m_debugTMs.Length;i++)
        {
            m_debugTMs[i].text = text;
        }
    }
}
