/*
 * Page-indicator dots. SetNumPages shows the first numDots dots and resets every state,
 * SetPageState sets one dot's sprite, scale and visibility, and SetSelectedPage colours the dots
 * to mark the current page. In SetSelectedPage, dots whose state is not AVAILABLE,
 * AVAILABLE_COMPLETED or RARE are passed over, so the page number counts only the remaining dots.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI dot nagivation at bottom.
/// </summary>
public class UIDotNavigation : MonoBehaviour
{
	/// <summary>
	/// The aliases share values: LOCKED is AVAILABLE, UNLOCKED is AVAILABLE_COMPLETED, and FUTURE
	/// and FUTURE_RARE are both UNAVAILABLE, so they can't be told apart.
	/// </summary>
	public enum DotStateType
	{
		AVAILABLE,
		AVAILABLE_COMPLETED,
		UNAVAILABLE,
        RARE,
		HIDDEN,    
		LOCKED = AVAILABLE,
		UNLOCKED = AVAILABLE_COMPLETED,
		FUTURE = UNAVAILABLE,
		FUTURE_RARE = UNAVAILABLE,
	}

	[SerializeField] Color m_colorSelected = Color.white;
	[SerializeField] Color m_colorUnselected = Color.white;
    [SerializeField] Color m_colorSelectedRare = Color.white;
    [SerializeField] Color m_colorUnselectedRare = Color.white;

	[SerializeField] Sprite m_dotComplete;
	[SerializeField] Sprite m_dotInComplete;

	[SerializeField] Image[] m_dots;
	DotStateType[] m_states;
	
	public void SetNumPages(int numDots)
	{
		// A fresh array sets every state to AVAILABLE, the enum's zero value.
		m_states = new DotStateType[m_dots.Length];

		for(int i=0; i<m_dots.Length; i++)
		{
			m_dots[i].gameObject.SetActive( i < numDots );
			m_dots[i].color = m_colorUnselected;
		}
	}

	public void SetSelectedPage(int page)
	{
		for(int i=0; i<m_dots.Length; i++)
		{
			// Each skipped dot pushes the target index up by one and keeps its colour. For
			// example, with states AVAILABLE, UNAVAILABLE, AVAILABLE and page 1: dot 0 gets the
			// unselected colour, dot 1 raises page to 2, and dot 2 is selected.
			if(m_states!=null && m_states[i] != DotStateType.AVAILABLE &&
			  m_states[i] != DotStateType.AVAILABLE_COMPLETED &&
               m_states[i] != DotStateType.RARE)
			{
				page += 1;
			}
			else if(page!=i)
			{
                if (m_states[i] == DotStateType.RARE)
                {
                    m_dots[i].color = m_colorUnselectedRare;
                }
                else
                { 
                    m_dots[i].color = m_colorUnselected;
                }
			}
			else
			{
                if (m_states[i] == DotStateType.RARE)
                {
                    m_dots[i].color = m_colorSelectedRare;
                }
                else
                { 
				    m_dots[i].color = m_colorSelected;
                }
			}
		}
	}

    public void SetPageState(int page, DotStateType state)
	{
		if(page < m_states.Length)
		{
			m_states[page] = state;

			if(state!=DotStateType.HIDDEN)
			{
				m_dots[page].gameObject.SetActive(true);

				// UNAVAILABLE dots shrink to 0.4 scale and RARE dots stay full size, both with the
				// complete sprite. Other states are full size, using the complete sprite only for
				// AVAILABLE_COMPLETED.
				if(state == DotStateType.UNAVAILABLE)
				{
					m_dots[page].rectTransform.localScale = new Vector3(0.4f, 0.4f, 1f);
					m_dots[page].sprite = m_dotComplete;
				}
                else if(state == DotStateType.RARE)
			    {
					m_dots[page].rectTransform.localScale = new Vector3(1f, 1f, 1f);
					m_dots[page].sprite = m_dotComplete;
				}
				else
				{
					m_dots[page].rectTransform.localScale = new Vector3(1f, 1f, 1f);
					m_dots[page].sprite = state==DotStateType.AVAILABLE_COMPLETED? m_dotComplete : m_dotInComplete;
				}
			}
			else
			{
				m_dots[page].gameObject.SetActive(false);
			}
		}
		else
		{
			// A page past the end of the dot array is only logged, with the first dot as context
			// when there is one.
			Debug.LogError("UIDotNavigation Run out of dots", m_dots.Length > 0 ? m_dots[0] : null);
		}
	}
}
