/*
 * Shakes the object around the local position captured in Awake. Each enable, or a call to
 * StartShake, starts a linear-fade cosine shake, and Update advances it.
 */
using UnityEngine;

public class AnimateShake : MonoBehaviour
{
    [SerializeField]
    float m_magnitude;

    [SerializeField]
    float m_period;

    [SerializeField]
    float m_time;

    [SerializeField]
    bool m_triggerOnEnabled;


    CameraShake m_shake = new CameraShake();

    Vector3 m_originalPosition;


    // Use this for initialization
    void Awake()
    {
        m_originalPosition = transform.localPosition;
    }

    void OnEnable()
    {
        m_shake.StartShake(m_magnitude, m_period, m_time, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.COS);
    }

    public void StartShake()
    {
        OnEnable();
    }

    // Update is called once per frame
    void Update()
    {
        m_shake.UpdateShake();
        // The offset is added to the stored position each frame rather than to the current one, so
        // offsets never build up.
        transform.localPosition = m_originalPosition + (Vector3)m_shake.Offset;
    }
}
