/*
 * Holds shared colors as 0–1 RGBA floats and fixed Vector2 sizes and offsets for detail and share
 * layouts; all are static readonly, so the fields cannot be reassigned.
 */
using UnityEngine;

public class UIDefines {

    // colors and styles
    public static readonly Color DARKENED = new Color(0.96f, 0.95f, 0.93f, 1f);
    public static readonly Color FACEBOOK_COLOR = new Color(0.23f, 0.34f, 0.61f, 1f);

	public static readonly Vector2 m_detailSizeRegular = new Vector2(630, 364);
	/// <summary>
	/// The photo variants are square: 676 for regular and 530 for rare, the same as the rare width.
	/// </summary>
	public static readonly Vector2 m_detailSizeRegularPhoto = new Vector2(676, 676);
	public static readonly Vector2 m_detailSizeRare = new Vector2(530, 264);
	public static readonly Vector2 m_detailSizeRarePhoto = new Vector2(530, 530);

	public static readonly Vector2 m_sharePhotoPachinko = new Vector2(0, 513.7f);

    public static readonly Color CHALLENGE_DISABLED = new Color(0.64f, 0.625f, 0.6f, 1f);
}
