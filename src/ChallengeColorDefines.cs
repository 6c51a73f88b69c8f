using System;
using UnityEngine;

/// <summary>
/// One daily-challenge colour scheme, picked by Level.CurrentScheme.
/// </summary>
[Serializable]
public class ChallengeColorDefines
{
	public Color m_backingColor = Color.white;
	public Color m_lightTextColor = Color.white;
	public Color m_headingBacking = Color.white;
	public Color m_effectsColor = Color.white;
	/// <summary>
	/// The three stops of the background gradient.
	/// </summary>
	public Color[] m_gradientColors = new Color[3];
}
