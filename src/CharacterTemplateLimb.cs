using UnityEngine;

/// <summary>
/// A limb sprite in a character template prefab, under its "face" object or beside the body. A live
/// character copies it onto one of its Limb objects.
/// </summary>
public class CharacterTemplateLimb : MonoBehaviour
{
	/// <summary>
	/// Part of a hat: only used while that hat is worn.
	/// </summary>
	public bool m_isHat;
	/// <summary>
	/// A hat limb that takes the place of this template limb while worn.
	/// </summary>
	public CharacterTemplateLimb m_replaceLimb;
	/// <summary>
	/// An arm that is hidden while the character holds a node, when the grabbing arms show instead.
	/// </summary>
	public bool m_isGrabbingLimb;
}
