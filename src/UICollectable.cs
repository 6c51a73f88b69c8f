/*
 * A one-time seasonal collectible keyed by its GameObject name. It hides itself on enable if
 * already collected; on click it records the name, hides, plays effects and refreshes the title's
 * count.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICollectable : MonoBehaviour 
{
	[SerializeField] CollectibleTemplate m_template;

	void OnEnable()
	{
		if(Game.LiveEvents.HasSeasonalCollectibleUnique(name))
		{
			gameObject.SetActive(false);
		}
	}

	void Start()
	{	
	}
	
	// Update is called once per frame
	void Update()
	{	
	}

	public void ClickMe()
	{
		Game.LiveEvents.AddSeasonalCollectibleUnique(name);
		gameObject.SetActive(false);
		Game.Entities.SpawnParticle(m_template.m_collectParticle, transform.position);
		Sound.Play(m_template.m_soundCollect);
		Game.UI.Title.UpdateCollectableCount();
	}
}
