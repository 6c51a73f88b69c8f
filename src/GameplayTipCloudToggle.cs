using UnityEngine;

public class GameplayTipCloudToggle : MonoBehaviour
{
	public GameObject m_googleObject;
	public GameObject m_appleObject;

	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Every time this is enabled, the Google tip is shown and the Apple tip hidden.
	/// </summary>
	void OnEnable()
	{
		m_googleObject.SetActive(true);
		m_appleObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update()
	{
	
	}
}
