using UnityEngine;

/// <summary>
/// Vertical colour gradient effect of a UI graphic, from TopColor at the top to BottomColor at the
/// bottom.
/// </summary>
public class Gradient : MonoBehaviour
{
	[SerializeField] private Color m_topColor = Color.white;
	[SerializeField] private Color m_bottomColor = Color.white;

	public Color TopColor { get { return m_topColor; } set { m_topColor = value; } }
	public Color BottomColor { get { return m_bottomColor; } set { m_bottomColor = value; } }

	/// <summary>
	/// The colour at a height through the gradient: 0 is the top, 1 the bottom.
	/// </summary>
	public Color Evaluate(float time)
	{
		return Color.Lerp(m_topColor, m_bottomColor, time);
	}
}
