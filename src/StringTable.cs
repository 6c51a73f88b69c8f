/// <summary>
/// Utility for getting strings from spreadsheet easily.
/// 
/// Wraps calls to I2 Localisation
/// </summary>
public static class StringTable
{
	/// <summary>
	/// A missing translation yields the term itself.
	/// </summary>
	public static string GetString(string term)
	{
		string value = null;

		if (I2.Loc.LocalizationManager.TryGetTermTranslation(term, out value)) 
		{
			return value;
		}

		// return term to help with debugging missing strings
		return term;
	}

    internal static void SetLanguage(string languageCode)
    {
        I2.Loc.LocalizationManager.CurrentLanguageCode = languageCode;
    }

    public static string Localise(this string me)
    {
        return GetString(me);
    }

    public static string LocaliseWithInsertions(this string me, params object[] args)
    {
        // An untranslated term becomes the pattern itself, so the arguments are formatted into the
        // raw key.
        string pattern = GetString(me);//No regex needed - I2 handles that

        return ExtensionsStringBuilder.SafeFormat(pattern, args);
    }

    internal static string GetLanguageCode()
    {
        return I2.Loc.LocalizationManager.CurrentLanguageCode;
    }
}
