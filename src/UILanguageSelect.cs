/*
 * Language selection screen. It passes the chosen language name to StringTable and returns to the
 * options screen when Back is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILanguageSelect : UIScreen
{
	public void SetLanguage(string language)
	{
		StringTable.SetLanguage(language);
	}

	public void OnClickedBack()
	{
		Game.UI.SwitchScreen(this, Game.UI.Options);
	}
}
