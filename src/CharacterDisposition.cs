using System;
using UnityEngine;

/// <summary>
/// How a character's face reacts: an expression for each stimulus, held for a time, with an optional
/// twitch, and the expression it rests on.
/// </summary>
public class CharacterDisposition : ScriptableObject
{
	public enum StimulusType
	{
		EXTERNAL_CHEER,
		EXTERNAL_FALLING,
		EXTERNAL_BUMPED,
		EXTERNAL_PHOTO,
		EXTERNAL_SLUNG,
		EXTERNAL_NOT_WON_IN_PACHINKO,
		EXTERNAL_PACHINKO_EVENT,
		TOTAL
	}

	[Serializable]
	public class Reaction
	{
		public StimulusType m_stimulus;
		public Sprite m_expression;
		/// <summary>
		/// Seconds the expression is held, unless the stimulus gives its own time.
		/// </summary>
		public float m_time = 1f;
		/// <summary>
		/// Strength of the twitch the reaction starts with; 0 for none.
		/// </summary>
		public float m_twitch;
	}

	[SerializeField]
	private Sprite m_idleExpression;
	[SerializeField]
	private Reaction[] m_reactions;

	[NonSerialized]
	private Reaction[] m_byStimulus;

	public Sprite IdleExpression { get { return m_idleExpression; } }

	public void Init()
	{
		m_byStimulus = new Reaction[(int)StimulusType.TOTAL];
		if (m_reactions == null)
		{
			return;
		}
		for (int i = 0; i < m_reactions.Length; i++)
		{
			m_byStimulus[(int)m_reactions[i].m_stimulus] = m_reactions[i];
		}
	}

	/// <summary>
	/// Null when this disposition does not react to the stimulus.
	/// </summary>
	internal Reaction GetReaction(StimulusType stimulus)
	{
		if (m_byStimulus == null)
		{
			Init();
		}
		return m_byStimulus[(int)stimulus];
	}
}
