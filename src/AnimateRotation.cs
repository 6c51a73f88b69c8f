/*
 * Spins the object about Z at m_speed per second, passing the running angle total to
 * SetAbsoluteRotZ each frame.
 */
using UnityEngine;

public class AnimateRotation : MonoBehaviour 
{
	public float m_speed;
	float m_rot;
	Transform m_trans;
	
	
	private void Awake()
	{
		m_trans = transform;
	}

	void Update () 
	{
		m_rot += (m_speed * Time.deltaTime);
		m_trans.SetAbsoluteRotZ(m_rot);
	}
}
