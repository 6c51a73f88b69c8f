using UnityEngine;

/// <summary>
/// The face of a live character: its own jointed body that face limbs hang from, and an expression
/// sprite that follows stimuli through the character's disposition (or a theme's override).
/// </summary>
public class CharacterFace : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer m_expression;

	private Rigidbody2D m_faceBody;
	private CharacterDisposition m_disposition;
	private CharacterDisposition m_dispositionOverride;
	private CharacterDisposition.Reaction m_reaction;
	private float m_reactionTimer;
	private float m_pendingTwitch;

	public Rigidbody2D FaceBody { get { return m_faceBody; } }

	private CharacterDisposition Disposition
	{
		get { return m_dispositionOverride != null ? m_dispositionOverride : m_disposition; }
	}

	public void Init()
	{
		m_faceBody = GetComponent<Rigidbody2D>();
	}

	/// <summary>
	/// Sits the face where the template's "face" object is, and starts from the resting expression.
	/// </summary>
	public void InitTemplate(CharacterTemplate template, Character character)
	{
		Transform templateFace = template.transform.FindChildRecursive("face");
		if (templateFace != null)
		{
			transform.localPosition = templateFace.localPosition;
		}
		m_disposition = character.DefaultDisposition;
		m_reaction = null;
		m_pendingTwitch = 0f;
		ShowExpression();
	}

	/// <summary>
	/// Null goes back to the character's own disposition.
	/// </summary>
	public void SetDispositionOverride(CharacterDisposition disposition)
	{
		m_dispositionOverride = disposition;
		m_reaction = null;
	}

	/// <summary>
	/// A fixTime of 0 or more holds the expression that long instead of the reaction's own time.
	/// </summary>
	public void TriggerStimulus(CharacterDisposition.StimulusType stimulus, float fixTime)
	{
		if (Disposition == null)
		{
			return;
		}
		CharacterDisposition.Reaction reaction = Disposition.GetReaction(stimulus);
		if (reaction == null)
		{
			return;
		}
		m_reaction = reaction;
		m_reactionTimer = fixTime >= 0f ? fixTime : reaction.m_time;
		m_pendingTwitch = reaction.m_twitch;
	}

	public void UpdateFace(CharacterTwitchControl twitchControl)
	{
		if (m_reaction != null)
		{
			m_reactionTimer -= Time.deltaTime;
			if (m_reactionTimer <= 0f)
			{
				m_reaction = null;
			}
		}
		if (m_pendingTwitch > 0f)
		{
			twitchControl.RequestTwitch(m_pendingTwitch);
			m_pendingTwitch = 0f;
		}
		ShowExpression();
	}

	private void ShowExpression()
	{
		if (m_expression == null || Disposition == null)
		{
			return;
		}
		m_expression.sprite = m_reaction != null ? m_reaction.m_expression : Disposition.IdleExpression;
	}
}
