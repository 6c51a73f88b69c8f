// Stand-in for I2.Loc.Localize (I2 Localization's component): shows its term, in the current language, in the UI Text on its object.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		[SerializeField] private string mTerm = "";

		/// <summary>The term shown; setting it shows it at once.</summary>
		public string Term
		{
			get { return mTerm; }
			set
			{
				mTerm = value;
				OnLocalize();
			}
		}

		/// <summary>Sets the Text to the term's translation; a term with none leaves the Text as it is. A destroyed component does nothing.</summary>
		public void OnLocalize()
		{
			if (this == null)
			{
				return;
			}
			var text = GetComponent<Text>();
			if (text != null && LocalizationManager.TryGetTermTranslation(mTerm, out string translation))
			{
				text.text = translation;
			}
		}

		private void OnEnable()
		{
			LocalizationManager.s_localizeAll += OnLocalize;
			OnLocalize();
		}

		private void OnDisable()
		{
			LocalizationManager.s_localizeAll -= OnLocalize;
		}
	}
}
