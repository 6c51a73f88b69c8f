// Stand-in for UnityEngine.Camera: an orthographic view (position, orthographicSize, aspect) for screen <-> world
// conversions, Camera.main, and the settings the code sets on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		static readonly List<Camera> s_all = new List<Camera>();

		public bool orthographic = true;
		public float orthographicSize = 5f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;

		float m_aspect = -1f;

		public Camera()
		{
			s_all.Add(this);
		}

		/// <summary>The first enabled camera on an active object tagged "MainCamera", else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera cam in Live())
				{
					if (!cam.enabled || !cam.gameObject.activeInHierarchy)
						continue;
					if (cam.CompareTag("MainCamera"))
						return cam;
					if (first == null)
						first = cam;
				}
				return first;
			}
		}

		internal static List<Camera> Live()
		{
			s_all.RemoveAll(c => c == null);
			return new List<Camera>(s_all);
		}

		/// <summary>Width over height of the target texture or the screen, unless set.</summary>
		public float aspect
		{
			get
			{
				if (m_aspect > 0f)
					return m_aspect;
				return (float)pixelWidth / pixelHeight;
			}
			set { m_aspect = value; }
		}

		int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		/// <summary>Screen pixels to world: z of the point is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfH = orthographicSize;
			float halfW = orthographicSize * aspect;
			Vector3 local = new Vector3(
				(position.x / pixelWidth * 2f - 1f) * halfW,
				(position.y / pixelHeight * 2f - 1f) * halfH,
				position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = orthographicSize;
			float halfW = orthographicSize * aspect;
			return new Vector3(
				(local.x / halfW + 1f) * 0.5f * pixelWidth,
				(local.y / halfH + 1f) * 0.5f * pixelHeight,
				local.z);
		}
	}
}
