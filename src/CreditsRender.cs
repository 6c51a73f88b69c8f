/*
 * Stages the credits scene. Awake calls Show, which activates the object and spawns two grab nodes
 * from the "tplCredits" template at the node anchors. Show then calls Drop, which spawns the
 * characters "jordan" and "casey" at their anchors moving down at 10 units per second. Release
 * despawns all four entities and deactivates the object, and Show can stage the scene again.
 */
using UnityEngine;

public class CreditsRender : MonoBehaviour 
{
	public Transform m_nodePos = null;
	public Transform m_charPos = null;

	public Transform m_nodePos2 = null;
	public Transform m_charPos2 = null;

	Character m_char = null;
	GrabNode m_node = null;

	Character m_char2 = null;
	GrabNode m_node2 = null;
	public void Awake()
	{
		Show();
	}

	public void Show()
	{
		gameObject.SetActive(true);

		m_node = Game.Entities.Spawn("grabNode", "tplCredits", m_nodePos.position) as GrabNode;
		m_node2 = Game.Entities.Spawn("grabNode", "tplCredits", m_nodePos2.position) as GrabNode;

		Drop();
	}

	public void Drop()
	{
		m_char = Game.Entities.Spawn("character", "jordan", m_charPos.position) as Character;
		if (m_char.NotNullOrDespawned())
		{
			// The downward velocity drops each character toward the grab node below it.
			m_char.SetVelocity(new Vector2(0, -10));
		}

		m_char2 = Game.Entities.Spawn("character", "casey", m_charPos2.position) as Character;
		if (m_char2.NotNullOrDespawned())
		{
			m_char2.SetVelocity(new Vector2(0, -10));
		}
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// Despawns each entity that is still live, clears the references, then hides the object.
	/// </summary>
	public void Release()
	{
		if (m_char.NotNullOrDespawned())
		{
			m_char.Despawn();
			m_char = null;
		}
		if (m_node.NotNullOrDespawned())
		{
			m_node.Despawn();
			m_node = null;
		}
		if (m_char2.NotNullOrDespawned())
		{
			m_char2.Despawn();
			m_char2 = null;
		}
		if (m_node2.NotNullOrDespawned())
		{
			m_node2.Despawn();
			m_node2 = null;
		}

		gameObject.SetActive(false);
	}
}
