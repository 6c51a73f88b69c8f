/// <summary>
/// Shared settings for one kind of grab node ("tplStart", "tplFinish", "tplPrize", ...).
/// </summary>
public class GrabNodeTemplate : EntityTemplateBase
{
	/// <summary>
	/// Character-select nodes hold a character for show: its collision is off and the pull is
	/// limited as when touched.
	/// </summary>
	public bool m_isCharSelectNode;

	public bool m_preventCharacterFromVocalising;

	/// <summary>
	/// Whether a character on the node can be pulled back to sling; when false, only AllowGrab
	/// turns it on.
	/// </summary>
	public bool m_allowGrab = true;

	/// <summary>
	/// When false, a sling from the node leaves the character attached.
	/// </summary>
	public bool m_detachable = true;

	public GrabNode.SetSortingType m_sortingType = GrabNode.SetSortingType.ALL;

	/// <summary>
	/// The template ChangeToEasy switches to; none when empty.
	/// </summary>
	public string m_easyTemplate = "";

	/// <summary>
	/// The node swings this far either side of where it was spawned, once every m_movePeriod
	/// seconds; 0 keeps it still.
	/// </summary>
	public float m_moveDistance = 0f;
	public float m_movePeriod = 2f;
}
