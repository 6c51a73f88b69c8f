/*
 * Deactivates its GameObject at Awake unless running on the platform set in the inspector.
 */
using UnityEngine;

public class UIPlatformSwitch : MonoBehaviour
{
    [SerializeField]
    RuntimePlatform m_platform;

    void Awake()
	{
        gameObject.SetActive(m_platform == Application.platform);
	}
}
