// Stand-in for UnityEngine.Canvas, CanvasGroup and TextAnchor (Unity's UI module): settings held, nothing drawn.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed partial class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }

		public string sortingLayerName { get; set; } = "Default";
	}

	public sealed partial class CanvasGroup : Behaviour
	{
		[SerializeField] private float m_alpha = 1f;
		[SerializeField] private bool m_interactable = true;

		public float alpha { get { return m_alpha; } set { m_alpha = Mathf.Clamp01(value); } }

		public bool interactable { get { return m_interactable; } set { m_interactable = value; } }
	}

	/// <summary>
	/// Only two of Unity's nine anchors exist here, with Unity's values.
	/// </summary>
	public enum TextAnchor
	{
		MiddleCenter = 4,
		MiddleRight = 5,
	}
}
