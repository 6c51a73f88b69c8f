using I2.Loc;
using UnityEngine.UI;

/// <summary>
/// Text set by localisation term or as plain text. A term goes through the object's I2 Localize component,
/// so the text follows later language changes; plain text switches that component off.
/// </summary>
public static class ExtensionsText
{
	public static void SetLocalisionTerm(this Text text, string term)
	{
		Localize localize = text.GetComponent<Localize>();
		if (localize == null)
		{
			localize = text.gameObject.AddComponent<Localize>();
		}
		localize.enabled = true;
		localize.SetTerm(term);
	}

	public static void SetTextNonLocalised(this Text text, string str)
	{
		Localize localize = text.GetComponent<Localize>();
		if (localize != null)
		{
			localize.enabled = false;
		}
		text.text = str;
	}
}
