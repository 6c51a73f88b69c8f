/*
 * Start hooks the field's end-of-edit event so the typed name becomes the username, and the panel
 * hides a tenth of a second later; without a ProtoNet game service nothing happens.
 */
using UnityEngine;
using UnityEngine.UI;


public class UINameEntry : MonoBehaviour
{
	[SerializeField] private InputField m_field;

	private void Start()
	{
		m_field.onValidateInput += ValidateInput;
		m_field.onEndEdit.AddListener(SetName);
	}

	public void SetName(string name)
	{
		ProtoNet game = Game.GameServices as global::ProtoNet;

		if (game != null)
		{
			game.UISetUsername(name);
			LeanTween.delayedCall(0.1f, HideThis);
		}
	}

	private void HideThis()
	{
		gameObject.SetActive(false);
	}

	private char ValidateInput(string text, int charIndex, char addedChar)
	{
		// Both branches return the typed character, so every keystroke is accepted.
		if (text.Length > 3)
		{
			return addedChar;
		}
		else
		{
			return addedChar;
		}
	}
}
