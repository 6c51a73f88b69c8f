// Stand-in for UnityEngine.UI.Graphic, Text, Image and RawImage (Unity's UI visuals): they hold what is set on them; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract partial class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_color = Color.white;

		public virtual Color color { get { return m_color; } set { m_color = value; } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public partial class Text : Graphic
	{
		[SerializeField] private string m_text = "";
		[SerializeField] private TextAnchor m_alignment;
		[SerializeField] private int m_resizeTextMaxSize = 40;

		public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }

		public TextAnchor alignment { get { return m_alignment; } set { m_alignment = value; } }

		public int resizeTextMaxSize { get { return m_resizeTextMaxSize; } set { m_resizeTextMaxSize = value; } }
	}

	public partial class Image : Graphic
	{
		/// <summary>
		/// Only Sliced and Tiled are named here. Unity's Simple (0, the default of m_type) and
		/// Filled (3) are missing, so a new Image's type has no name.
		/// </summary>
		public enum Type
		{
			Sliced = 1,
			Tiled = 2,
		}

		[SerializeField] private Sprite m_sprite;
		[SerializeField] private Type m_type;

		public Sprite sprite { get { return m_sprite; } set { m_sprite = value; } }

		public Type type { get { return m_type; } set { m_type = value; } }
	}

	public partial class RawImage : Graphic
	{
		[SerializeField] private Texture m_texture;
		[SerializeField] private Rect m_uvRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get { return m_texture; } set { m_texture = value; } }

		public Rect uvRect { get { return m_uvRect; } set { m_uvRect = value; } }
	}
}
