/*
 * Holds a character anchor, score and logo transforms and a camera zoom set in the inspector, and
 * exposes them read-only for other code to position a results layout.
 */
using UnityEngine;

public class UIResultsLayout : MonoBehaviour
{
	[SerializeField]
	private Transform m_charPos;

	[SerializeField]
	private Transform m_scoreTransform;

	[SerializeField]
	private Transform m_logoTransform;

	[SerializeField]
	private float m_cameraZoom = 1f;

	public float CameraZoom
	{
		get
		{
			return m_cameraZoom;
		}
	}

	public Transform CharPos
	{
		get
		{
			return m_charPos;
		}
	}

	public Transform ScoreTransform
	{
		get
		{
			return m_scoreTransform;
		}
	}

	public Transform LogoTransform
	{
		get
		{
			return m_logoTransform;
		}
	}
}
