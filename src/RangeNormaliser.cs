using System;
using UnityEngine;

/// <summary>
/// Maps an input range linearly onto an output range, clamping at both ends.
/// </summary>
[Serializable]
public class RangeNormaliser
{
	[SerializeField]
	private float m_inputLower = 0f;
	[SerializeField]
	private float m_inputUpper = 1f;
	[SerializeField]
	private float m_outputLower = 0f;
	[SerializeField]
	private float m_outputUpper = 1f;

	public float InputLower { get { return m_inputLower; } }
	public float InputUpper { get { return m_inputUpper; } }
	public float OutputUpper { get { return m_outputUpper; } }

	/// <summary>
	/// 0 at InputLower and below, 1 at InputUpper and above.
	/// </summary>
	public float Normalise(float input)
	{
		return Mathf.InverseLerp(m_inputLower, m_inputUpper, input);
	}

	public float GetOutputFromNormalised(float normalised)
	{
		return Mathf.Lerp(m_outputLower, m_outputUpper, normalised);
	}

	public float GetOutput(float input)
	{
		return GetOutputFromNormalised(Normalise(input));
	}
}
