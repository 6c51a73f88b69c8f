using UnityEngine;

/// <summary>
/// Rocks the object around Z, centred on zero.
/// </summary>
public class AnimateRotationJitter : MonoBehaviour 
{
	public float m_speed;	
	public float m_amount;
	
	float m_value;

    Transform m_trans;

	// Use this for initialization
	private void Awake()
	{
		m_trans = transform;
	}

	// Update is called once per frame
	void Update () 
	{
		m_value += (m_speed * Time.deltaTime);
		// PingPong gives 0..m_amount, and the shift makes it symmetric. For example m_amount 10
		// swings between -5 and 5.
		float r = Mathf.PingPong(m_value,m_amount);
		r -= m_amount * 0.5f;
		m_trans.SetAbsoluteRotZ(r);
	}
}
