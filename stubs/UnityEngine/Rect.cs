// Stand-in for UnityEngine.Rect (Unity engine math type): an axis-aligned rectangle.
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct Rect
	{
		float m_x, m_y, m_width, m_height;

		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_width = width; m_height = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_width; } set { m_width = value; } }
		public float height { get { return m_height; } set { m_height = value; } }
		public Vector2 size { get { return new Vector2(m_width, m_height); } }

		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_width, m_height); }
	}
}
