/*
 * Spawns a character hanging from a grab node at two set positions for display. Timers set by
 * CheerKong and ExplodeKong trigger a cheer expression and then a kill in Update. Release despawns
 * both and hides the object.
 */
using UnityEngine;

public class FriendKongRender : MonoBehaviour
{
	public Transform m_nodePos;
	public Transform m_charPos;

	private Character m_char;
	private GrabNode m_node;
	private string m_kongId;
	private HatDefines.HatId m_hat;
	private float m_cheerTimer = -1.0f;
	private float m_explodeTimer = -1.0f;

	public void Awake()
	{}

	public void Show(string kongId, HatDefines.HatId hat = HatDefines.HatId.NONE)
	{
		m_kongId = kongId;
		m_hat = hat;
		
		// An earlier node or character is released first. Release deactivates the object, so it is
		// reactivated right after.
		if(m_node != null || m_char != null)
		{
			Release();
		}
		gameObject.SetActive(true);

		// A null id leaves the object shown but empty.
		if(m_kongId != null)
		{
			m_node = Game.Entities.Spawn("grabNode", "tplCredits", m_nodePos.position) as GrabNode;
			m_cheerTimer = -1.0f;
			m_explodeTimer = -1.0f;
			Drop(m_node);
		}
	}

	public void Drop(GrabNode node)
	{
		if( node != null)
		{
			m_char = Game.Entities.Spawn("character", m_kongId, m_charPos.position) as Character;
			if(m_char.NotNullOrDespawned())
			{
				m_char.ForceAttach(m_node);
				m_char.EquipHat(m_hat);
				m_char.SetForceOnScreen();
				m_char.SetVelocity(new Vector2(0.0f, -10.0f));
				m_char.SpecialMode = Character.SpecialModeType.NON_INTERACTIVE;
			}
		}
	}

	public void ExplodeKong()
	{
		// The cheer fires after 0.6 s and the kill after 1.6 s, so the cheer plays one second
		// before the explosion.
		m_cheerTimer = 0.6f;
		m_explodeTimer = 1.6f;
	}

	public void CheerKong()
	{
		m_cheerTimer = 0.6f;
	}

	private void Update()
	{
		// A negative timer means idle. Each timer counts down once and fires on the frame it drops
		// below zero.
		if(m_explodeTimer >= 0.0f)
		{
			m_explodeTimer -= Time.deltaTime;
			if(m_explodeTimer < 0.0f && m_char != null)
			{
				m_char.ForceKill(true);
				m_char = null;
			}
		}

		if(m_cheerTimer >= 0.0f)
		{
			m_cheerTimer -= Time.deltaTime;
			if(m_cheerTimer < 0.0f && m_char != null)
			{
				m_char.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_CHEER, -1.0f);
			}
		}
	}

	public void Release()
	{
		if(m_char.NotNullOrDespawned())
		{
			m_char.Despawn();
			m_char = null;
		}
		if(m_node.NotNullOrDespawned())
		{
			m_node.Despawn();
			m_node = null;
		}
		gameObject.SetActive(false);
	}
}
