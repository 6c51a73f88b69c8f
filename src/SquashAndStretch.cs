/*
 * Springy squash on this transform. Squash sets a direction and a starting amount, and each
 * FixedUpdate applies a scale that keeps the area (x = 1/(s+1), y = s+1), then steps a damped
 * spring. The first child is turned back to the parent's rotation so only the stretch axis
 * rotates. Awake needs both a parent and a child.
 */
using UnityEngine;




public class SquashAndStretch : MonoBehaviour
{
    Transform m_parent;
    Transform m_child;

    float m_squashVel = 0;
    float m_squash = 0;

    float m_dampening;
    float m_wobbleSpeed;
    Quaternion m_rotation;

    public Transform Child { get { return m_child; } }

    void Awake()
    {
        m_parent = transform.parent;
        m_child = transform.GetChild(0);
    }

    void FixedUpdate()
    {
        // The scale uses the value from before this step's update: with s = 0.5, wobble 0.5 and
        // damping 0.9, it shows (0.67, 1.5), then velocity becomes -0.25 and s becomes 0.25,
        // damped to 0.225.
        transform.localScale = new Vector3(1 / (m_squash + 1), m_squash + 1, 1);
        m_squashVel += -m_squash * m_wobbleSpeed;
        m_squash += m_squashVel;
        m_squash *= m_dampening;
    }

    public void Squash(float angle, float amount, float wobbleSpeed = 0.5f, float dampening = 0.9f)
    {
        m_wobbleSpeed = wobbleSpeed;
        m_dampening = dampening;
        m_rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        transform.rotation = m_rotation;
        m_child.rotation = m_parent.rotation;
        m_squash = amount;
        m_squashVel = 0;
    }

    public void ReduceSquash()
    {
        //squash in half and zero out velocity
        m_squash = m_squash * 0.5f;
        m_squashVel = 0;

        transform.localScale = new Vector3(1 / (m_squash + 1), m_squash + 1, 1);
    }

    public void Reset()
    {

        m_rotation = Quaternion.AngleAxis(0f, Vector3.forward);
        transform.rotation = m_rotation;
        m_child.rotation = m_parent.rotation;
        m_squash = 0;
        m_squashVel = 0;

    }
}
