using UnityEngine;

/// <summary>
/// A node that characters hang from and sling off. A node is extended (grabbable) when spawned;
/// using it retracts it until it is extended again, and a character hanging on a retracted node
/// falls off. Its collider tagged "Grab" is what characters touch to grab it.
/// </summary>
public class GrabNode : EntityTemplated<GrabNodeTemplate>
{
	public enum SetSortingType
	{
		ALL,
		PRIMARY,
		EVEN,
		ODD,
	}

	const float EXTEND_SPEED = 4f;
	const float FADE_TIME = 0.3f;

	[SerializeField]
	GameObject m_light;
	[SerializeField]
	SpriteRenderer m_sprite;

	static int s_nextInstanceId;

	int m_instanceId;
	Character m_grabber;
	bool m_extended;
	bool m_allowGrab;
	bool m_isLit;
	float m_flashInterval;
	float m_flashTicker;
	SetSortingType m_sortingType;
	Vector2 m_origin;
	float m_moveTime;
	Color m_spriteColor;

	/// <summary>
	/// New on every spawn, so a reused node does not pass for the one it was before.
	/// </summary>
	public int InstanceId
	{
		get { return m_instanceId; }
	}

	/// <summary>
	/// The character hanging on the node, if it is still spawned and on it.
	/// </summary>
	public Character Grabber
	{
		get
		{
			if (m_grabber.NotNullOrDespawned() && m_grabber.Node == this)
			{
				return m_grabber;
			}
			return null;
		}
	}

	public bool IsGrabbed
	{
		get { return Grabber != null; }
	}

	/// <summary>
	/// Whether a character can hang on the node.
	/// </summary>
	public bool Grabbable
	{
		get { return m_extended; }
	}

	/// <summary>
	/// Whether the character on the node can be pulled back to sling.
	/// </summary>
	public bool IsGrabbable()
	{
		return m_allowGrab;
	}

	public bool IsDetachable()
	{
		return Template.m_detachable;
	}

	public bool IsLit
	{
		set
		{
			m_isLit = value;
			m_light.SetActive(value);
		}
	}

	/// <summary>
	/// Above 0 the light toggles at that interval, in seconds.
	/// </summary>
	public float FlashInterval
	{
		set
		{
			m_flashInterval = value;
			m_flashTicker = 0f;
		}
	}

	public override void OnAllocate()
	{
		m_spriteColor = m_sprite.color;
	}

	internal override bool InitFromTemplate(EntityTemplateBase template)
	{
		m_instanceId = ++s_nextInstanceId;
		m_grabber = null;
		m_extended = true;
		m_transform.SetLocalScale(1f);
		m_sprite.color = m_spriteColor;
		m_origin = Position;
		m_moveTime = 0f;
		return base.InitFromTemplate(template);
	}

	public override bool InitTemplate()
	{
		m_allowGrab = Template.m_allowGrab;
		m_sortingType = Template.m_sortingType;
		FlashInterval = 0f;
		IsLit = false;
		return true;
	}

	void Update()
	{
		if (m_flashInterval > 0f)
		{
			m_flashTicker += Time.deltaTime;
			if (m_flashTicker >= m_flashInterval)
			{
				m_flashTicker -= m_flashInterval;
				IsLit = !m_isLit;
			}
		}

		float scale = Mathf.MoveTowards(m_transform.localScale.x, m_extended ? 1f : 0f, EXTEND_SPEED * Time.deltaTime);
		m_transform.SetLocalScale(scale);

		if (Template.m_moveDistance > 0f)
		{
			m_moveTime += Time.deltaTime;
			float x = m_origin.x + Mathf.Sin(m_moveTime * Mathf.PI * 2f / Template.m_movePeriod) * Template.m_moveDistance;
			m_transform.SetAbsolutePos2D(new Vector2(x, m_transform.position.y));
		}

		UpdateLevelEntity(MoveOption.NONE, Game.State.PachinkoMode, 0f);
	}

	public void OnGrab(Character grabber)
	{
		m_grabber = grabber;
		if (grabber.IsPlayer)
		{
			Game.Level.OnGrabNode();
		}
	}

	/// <summary>
	/// Lets go of the character, leaving the node as it is.
	/// </summary>
	public void Detach()
	{
		m_grabber = null;
	}

	/// <summary>
	/// Lets go of the character and retracts the node.
	/// </summary>
	public void UseNode()
	{
		Detach();
		RetractNode(false);
	}

	/// <summary>
	/// Makes the node grabbable again; immediately grows it to full size at once, otherwise it
	/// grows over a quarter of a second.
	/// </summary>
	public void ExtendNode(bool immediately)
	{
		m_extended = true;
		if (immediately)
		{
			m_transform.SetLocalScale(1f);
		}
	}

	public void RetractNode(bool immediately)
	{
		m_extended = false;
		if (immediately)
		{
			m_transform.SetLocalScale(0f);
		}
	}

	/// <summary>
	/// Switches to the template's easy version, if it names one.
	/// </summary>
	public void ChangeToEasy()
	{
		if (Template.m_easyTemplate.NotNullOrEmpty())
		{
			SwitchTemplate(Game.Entities.GetTemplate<GrabNodeTemplate>(EntityDefines.GRAB_NODE, Template.m_easyTemplate));
		}
	}

	public void AllowGrab()
	{
		m_allowGrab = true;
	}

	public void TurnOnLight()
	{
		FlashInterval = 0f;
		IsLit = true;
	}

	/// <summary>
	/// Fades the node's sprite out; the node itself stays.
	/// </summary>
	public void FadeOut()
	{
		LeanTween.alpha(m_sprite.gameObject, 0f, FADE_TIME);
	}

	public void SetSorting(SetSortingType sortingType)
	{
		m_sortingType = sortingType;
	}

	public SetSortingType GetSortingType()
	{
		return m_sortingType;
	}

	/// <summary>
	/// In render mode the node is drawn only by the prize render camera.
	/// </summary>
	public void SetRenderMode(bool enable)
	{
		m_transform.SetLayerOnAllChildren(LayerMask.NameToLayer(enable ? LayerDefines.PRIZE_RENDER : LayerDefines.NODE));
	}
}
