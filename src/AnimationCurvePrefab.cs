/*
 * Evaluate returns the serialized curve's value at the given input.
 */
using UnityEngine;

public class AnimationCurvePrefab : MonoBehaviour {

	[SerializeField]
	private AnimationCurve m_curve;
	
	public float Evaluate(float input)
	{
		return m_curve.Evaluate(input);		
	}
}
