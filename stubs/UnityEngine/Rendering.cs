// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer, Material, Shader and Sprite: they hold what is set
// on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Renderer : Component
	{
		Material m_material;

		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";

		/// <summary>This renderer's own copy of the shared material, made on first use as in Unity.</summary>
		public Material material
		{
			get
			{
				if (m_material == null)
				{
					m_material = new Material();
				}
				return m_material;
			}
			set { m_material = value; }
		}
	}

	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public partial class MeshRenderer : Renderer
	{
	}

	public partial class Shader : Object
	{
	}

	public partial class Material : Object
	{
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

		internal Material() { }

		public Color color
		{
			get { Color c; return m_colors.TryGetValue("_Color", out c) ? c : Color.white; }
			set { m_colors["_Color"] = value; }
		}

		public void SetColor(string name, Color value)
		{
			m_colors[name] = value;
		}
	}

	public partial class Sprite : Object
	{
		/// <summary>A blank sprite on a blank texture.</summary>
		internal Sprite()
		{
			texture = new Texture2D();
		}

		public Texture2D texture { get; internal set; }
	}
}
