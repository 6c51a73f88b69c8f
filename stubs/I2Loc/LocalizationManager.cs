// Stand-in for I2.Loc.LocalizationManager (I2 Localization): languages and terms read from terms.json beside the stand-in; the current language is saved in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		private const string PREFS_KEY = "I2 Language";
		private const string DATA_FILE = "I2Loc/terms.json";

		private static List<string> s_languageNames;
		private static List<string> s_languageCodes;
		private static Dictionary<string, string[]> s_terms;
		/// Raised by LocalizeAll: each live Localize component applies its term.
		internal static event Action s_localizeAll;


		/// <summary>The current language's code ("en", "fr"...); a code not in the data is ignored.</summary>
		public static string CurrentLanguageCode
		{
			get { int language = Current(); return s_languageCodes[language]; }
			set { Load(); SetLanguage(s_languageCodes.IndexOf(value)); }
		}

		/// <summary>The term's text in the current language; false (and null) for a term not in the data.</summary>
		public static bool TryGetTermTranslation(string term, out string translation)
		{
			translation = null;
			int language = Current();
			if (term != null && s_terms.TryGetValue(term, out string[] texts) && language < texts.Length && !string.IsNullOrEmpty(texts[language]))
			{
				translation = texts[language];
				return true;
			}
			return false;
		}

		/// <summary>Applies the current language to every live Localize component.</summary>
		public static void LocalizeAll()
		{
			if (s_localizeAll != null)
			{
				s_localizeAll();
			}
		}

		private static void SetLanguage(int index)
		{
			if (index < 0)
			{
				return;
			}
			PlayerPrefs.SetString(PREFS_KEY, s_languageNames[index]);
			Debug.Log("I2 Localization: language " + s_languageNames[index]);
			LocalizeAll();
		}

		/// The current language: the saved one if any, else the first of the data.
		private static int Current()
		{
			Load();
			return Math.Max(0, s_languageNames.IndexOf(PlayerPrefs.GetString(PREFS_KEY, "")));
		}

		private static void Load()
		{
			if (s_terms == null)
			{
				JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, DATA_FILE)));
				s_languageNames = new List<string>();
				s_languageCodes = new List<string>();
				foreach (JToken language in data["languages"])
				{
					s_languageNames.Add((string)language["name"]);
					s_languageCodes.Add((string)language["code"]);
				}
				s_terms = new Dictionary<string, string[]>();
				foreach (JProperty term in ((JObject)data["terms"]).Properties())
				{
					s_terms[term.Name] = term.Value.ToObject<string[]>();
				}
			}
		}
	}
}
