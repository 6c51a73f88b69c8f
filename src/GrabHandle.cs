/*
 * Forwards mouse drags on this handle to its character as world-space grab points, and mouse
 * release as a grab release, unless the UI blocks player input. SetRadius resizes the circle
 * collider that receives the mouse events.
 */
using UnityEngine;

public class GrabHandle : MonoBehaviour
{
	[SerializeField]
	private Character m_player;

    private CircleCollider2D m_collider;

    private void Awake()
    {
        m_collider = GetComponent<CircleCollider2D>();
    }

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

    public void OnMouseDrag()
    {
        if( !Game.UI.IsBlockingPlayerInput )
        {
			m_player.OnGrabber( Camera.main.ScreenToWorldPoint( Input.mousePosition ) );
        }
    }

    public void OnMouseUp()
    {
        if( !Game.UI.IsBlockingPlayerInput )
        {
            m_player.OnGrabberRelease();
        }
    }

    internal void SetRadius( float p )
    {
        m_collider.radius = p;
    }
}
