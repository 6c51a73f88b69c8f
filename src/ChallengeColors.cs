/*
 * Serves colors from the serialized array of color schemes, always using the entry chosen by the
 * current level's scheme index.
 */
using UnityEngine;
using UnityEngine.UI;


public class ChallengeColors : MonoBehaviour
{
	[SerializeField]
	private ChallengeColorDefines[] m_colorSchemes;
		
	internal ChallengeColorDefines[] ColorSchemes {
		get { return m_colorSchemes; }
		set { m_colorSchemes = value; }
	}
	
	internal Color GetBackingColor()
	{
	    // Game.Level.CurrentScheme must be a valid index into m_colorSchemes or this lookup
	    // throws; all four getters share this index.
	    return m_colorSchemes[Game.Level.CurrentScheme].m_backingColor;
	}
	
	internal Color GetLightTextColor()
	{
	    return m_colorSchemes[Game.Level.CurrentScheme].m_lightTextColor;
	}
	
    internal Color GetChallengeHeadingBacking()
    {
        return m_colorSchemes[Game.Level.CurrentScheme].m_headingBacking;
    }

    internal Color GetEffectsColor()
    {
        return m_colorSchemes[Game.Level.CurrentScheme].m_effectsColor;
    }
}
