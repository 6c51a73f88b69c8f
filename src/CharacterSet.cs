using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A page of characters in the character select, with the art and colours its pages and photos use.
/// The Inventory fills it with its character templates (at most 5) each time it rebuilds its lists.
/// </summary>
[Serializable]
public class CharacterSet
{
	[SerializeField]
	private string m_id;
	[SerializeField]
	private string m_displayName;
	[SerializeField]
	private CharacterTemplate.OccurenceType m_occurence;

	[SerializeField]
	private Sprite m_bgTex;
	[SerializeField]
	private Sprite m_bgDetail;
	[SerializeField]
	private Color m_detailColor = Color.white;
	[SerializeField]
	private Color m_vignetteColor = Color.white;
	[SerializeField]
	private Color m_textColor = Color.white;
	[SerializeField]
	private Color m_textOutlineColor = Color.black;
	[SerializeField]
	private Color m_scoreColorTop = Color.white;
	[SerializeField]
	private Color m_scoreColorBottom = Color.white;
	[SerializeField]
	private Color m_scoreColorOutline = Color.black;

	[NonSerialized]
	private List<CharacterTemplate> m_characters = new List<CharacterTemplate>();

	public string Id { get { return m_id; } }
	public string DisplayName { get { return m_displayName; } }
	public CharacterTemplate.OccurenceType Occurence { get { return m_occurence; } }
	public bool IsRare { get { return m_occurence == CharacterTemplate.OccurenceType.RARE; } }
	public bool IsNormal { get { return m_occurence == CharacterTemplate.OccurenceType.NORMAL; } }

	public Sprite BgTex { get { return m_bgTex; } }
	public Sprite BgDetail { get { return m_bgDetail; } }
	public Color DetailColor { get { return m_detailColor; } }
	public Color VignetteColor { get { return m_vignetteColor; } }
	public Color TextColor { get { return m_textColor; } }
	public Color TextOutlineColor { get { return m_textOutlineColor; } }
	public Color ScoreColorTop { get { return m_scoreColorTop; } }
	public Color ScoreColorBottom { get { return m_scoreColorBottom; } }
	public Color ScoreColorOutline { get { return m_scoreColorOutline; } }

	public void ClearCharacters()
	{
		m_characters.Clear();
	}

	public void AddCharacter(CharacterTemplate character)
	{
		m_characters.Add(character);
	}

	public int GetNumCharacters()
	{
		return m_characters.Count;
	}

	/// <summary>
	/// The Id of the character in that slot; null past the last one.
	/// </summary>
	public string GetCharacter(int index)
	{
		return m_characters.InRange(index) ? m_characters[index].Id : null;
	}

	public bool IsCharacterInSet(string id)
	{
		for (int i = 0; i < m_characters.Count; i++)
		{
			if (m_characters[i].Id == id)
			{
				return true;
			}
		}
		return false;
	}

	public int NumUnlockedCharacters()
	{
		int num = 0;
		for (int i = 0; i < m_characters.Count; i++)
		{
			if (m_characters[i].IsUnlocked())
			{
				num++;
			}
		}
		return num;
	}

	public bool HasUnlockedCharacters()
	{
		return NumUnlockedCharacters() > 0;
	}

	public bool HasACharacterUnlocked()
	{
		return HasUnlockedCharacters();
	}

	public bool HasLockedCharacters()
	{
		return NumUnlockedCharacters() < m_characters.Count;
	}

	/// <summary>
	/// Adds the set's locked characters to the list and returns how many were added.
	/// </summary>
	public int GetLockedCharactersInSet(List<CharacterTemplate> lockedCharacters)
	{
		int added = 0;
		for (int i = 0; i < m_characters.Count; i++)
		{
			if (!m_characters[i].IsUnlocked())
			{
				lockedm_characters.Add(m_characters[i]);
				added++;
			}
		}
		return added;
	}
}
