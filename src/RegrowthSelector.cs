using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A weighted random pick over a fixed list of choices. A picked choice's weight drops and regrows a
/// step on each Update, so recent picks come up less often. Masked choices are never picked.
/// </summary>
public class RegrowthSelector<T>
{
	private class Selection
	{
		public T m_object;
		public RegrowthSelectionParams m_params;
		public float m_chance;
		public bool m_masked;
	}

	private List<Selection> m_selections;

	public RegrowthSelector() : this(8)
	{
	}

	public RegrowthSelector(int capacity)
	{
		m_selections = new List<Selection>(capacity);
	}

	public void AddSelection(T obj, RegrowthSelectionParams chance)
	{
		Selection selection = new Selection();
		selection.m_object = obj;
		selection.m_params = chance;
		selection.m_chance = chance.MaxChance;
		m_selections.Add(selection);
	}

	public int GetNumSelections()
	{
		return m_selections.Count;
	}

	public T GetObject(int index)
	{
		return m_selections[index].m_object;
	}

	public void SetMaskedByIndex(int index, bool masked)
	{
		m_selections[index].m_masked = masked;
	}

	public void ClearMasks()
	{
		for (int i = 0; i < m_selections.Count; i++)
		{
			m_selections[i].m_masked = false;
		}
	}

	/// <summary>
	/// Regrows every weight one step towards its MaxChance.
	/// </summary>
	public void Update()
	{
		for (int i = 0; i < m_selections.Count; i++)
		{
			Selection selection = m_selections[i];
			RegrowthSelectionParams p = selection.m_params;
			if (p.RegrowthUpdates <= 0)
			{
				selection.m_chance = p.MaxChance;
			}
			else
			{
				float step = (p.MaxChance - p.MinChance) / p.RegrowthUpdates;
				selection.m_chance = Mathf.Min(selection.m_chance + step, p.MaxChance);
			}
		}
	}

	/// <summary>
	/// Unmasked choices with a weight above 0.
	/// </summary>
	public int GetNumValidSelections()
	{
		int num = 0;
		for (int i = 0; i < m_selections.Count; i++)
		{
			if (IsValid(m_selections[i]))
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Returns default(T) when no choice is valid.
	/// </summary>
	public T SelectObject()
	{
		int index = SelectIndex();
		return index < 0 ? default(T) : m_selections[index].m_object;
	}

	/// <summary>
	/// As SelectObject, and masks the pick so it cannot come up again until the masks are cleared.
	/// </summary>
	public T SelectObjectAndMask()
	{
		int index = SelectIndex();
		if (index < 0)
		{
			return default(T);
		}
		m_selections[index].m_masked = true;
		return m_selections[index].m_object;
	}

	private int SelectIndex()
	{
		float total = 0f;
		for (int i = 0; i < m_selections.Count; i++)
		{
			if (IsValid(m_selections[i]))
			{
				total += m_selections[i].m_chance;
			}
		}
		if (total <= 0f)
		{
			return -1;
		}

		float pick = Random.Range(0f, total);
		int last = -1;
		for (int i = 0; i < m_selections.Count; i++)
		{
			Selection selection = m_selections[i];
			if (!IsValid(selection))
			{
				continue;
			}
			last = i;
			pick -= selection.m_chance;
			if (pick < 0f)
			{
				break;
			}
		}
		Selection picked = m_selections[last];
		picked.m_chance = Mathf.Min(picked.m_params.MinChance, picked.m_params.MaxChance);
		return last;
	}

	private static bool IsValid(Selection selection)
	{
		return !selection.m_masked && selection.m_chance > 0f;
	}
}
