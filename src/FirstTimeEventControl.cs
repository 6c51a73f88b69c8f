/// <summary>
/// Tracks which one-off tutorial events have been seen, stored as field names in a JSON object
/// loaded from saved text. Changes set a dirty flag, so SaveTutorialEvents writes only when
/// something changed.
/// </summary>
public class FirstTimeEventControl
{
	private JSONObject m_tutorialIds;
	private bool m_tutorialIdsDirty;
	
	public FirstTimeEventControl() {}
	
	/// <summary>
	/// Init must come before any other call, because every other method uses the JSON object it
	/// creates.
	/// </summary>
	public void Init(string saved)
	{
		m_tutorialIds = new JSONObject(saved);
	}
	
	public void RegisterTutorialEvent(string tutEventId)
	{
		if(!IsTutorialEventRegistered(tutEventId))
		{
			m_tutorialIds.AddField(tutEventId, 1);
			// Registering an id that is already present does nothing and leaves the flag
			// unchanged.
			m_tutorialIdsDirty = true;
		}
	}
	
	public void UnregisterTutorialEvent(string tutEventId)
	{
		if(IsTutorialEventRegistered(tutEventId))
		{
			m_tutorialIds.RemoveField(tutEventId);
			m_tutorialIdsDirty = true;
		}
	}

	public bool IsTutorialEventRegistered(string tutEventId)
	{
		return m_tutorialIds.HasField(tutEventId);
	}

	public void SaveTutorialEvents(GameSave save)
	{
		if(m_tutorialIdsDirty)
		{
			save.SetStringValue(GameSave.KeyString.FIRST_TIME_EVENTS, m_tutorialIds.ToString());
			// The flag is cleared only after the string has been written to the save.
			m_tutorialIdsDirty = false;
		}
	}

	public void ClearTutorialEvents()
	{
		m_tutorialIds.Clear();
		// Marks dirty even if nothing was registered, so the next save writes an empty set.
		m_tutorialIdsDirty = true;
	}

	// Forces all tutorial stuff that happens on the first play of the game to be skipped
	internal void SkipInitialTutorials()
	{
		RegisterTutorialEvent("firstStartup");
		RegisterTutorialEvent("mainTutorial");
		RegisterTutorialEvent("firstPrizeWheel");
		RegisterTutorialEvent("seenPachinko");
		RegisterTutorialEvent("seenCharacterSelect");
	}
}
