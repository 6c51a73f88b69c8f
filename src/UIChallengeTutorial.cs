/*
 * Pages through a five-page daily challenge tutorial with next and previous buttons and page dots.
 * OnEnable redraws the page from the stored index, which only the page buttons change, so
 * reopening shows the last page viewed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeTutorial : MonoBehaviour
{
	[SerializeField]
	UIButton m_nextButton;
  [SerializeField]
  UIButton m_previousButton;
  [SerializeField]
  Image m_normalImage; 
  [SerializeField]
  Text m_normalText;
  [SerializeField]
  GameObject m_finalImage;
  [SerializeField]
  UIDotNavigation m_dots;
  [SerializeField]
	string[] m_tutorialStrings;

	int m_currentPage = 0;
	int numPages = 5;

  public void OnEnable()
  {
    m_dots.SetNumPages(numPages);
    m_nextButton.Init();
    m_previousButton.Init();
    SetupPage();
  }

	public void OnNextPage()
	{
    ++m_currentPage;
    // The index is clamped to the range 0 to 4, so extra presses just redraw the same page.
    m_currentPage = Mathf.Min(numPages-1, m_currentPage);
    SetupPage();
	}

	public void OnPreviousPage()
	{
    --m_currentPage;
    m_currentPage = Mathf.Max(0, m_currentPage);
    SetupPage();
  }

	void SetupPage()
	{
    m_dots.SetSelectedPage(m_currentPage);

    // The last page swaps the image and text for the final image, disables next and pulses the
    // leaderboard's general info; the previous button keeps its last state.
    if (m_currentPage >= numPages-1)
    {
      m_nextButton.DisableButton();
			Game.UI.ChallengeTitle.Leaderboard.PulseGeneralInfo ();
      m_normalImage.gameObject.SetActive(false);
      m_normalText.gameObject.SetActive(false);
      m_finalImage.gameObject.SetActive(true);
    }
    else
    {
      m_nextButton.EnableButton();
      m_normalImage.gameObject.SetActive(true);
      m_normalText.gameObject.SetActive(true);
      m_finalImage.gameObject.SetActive(false);

      // Pages 0 to 3 each load their own sprite, and m_tutorialStrings needs an entry for each of
      // these indices.
      switch (m_currentPage)
      {
        case 0:
          m_normalImage.sprite = UIResourceTextures.GetResourceSprite(UIResourceTextures.Texture.dailyTutorials0);
          break;
        case 1:
          m_normalImage.sprite = UIResourceTextures.GetResourceSprite(UIResourceTextures.Texture.dailyTutorials1);
          break;
        case 2:
          m_normalImage.sprite = UIResourceTextures.GetResourceSprite(UIResourceTextures.Texture.dailyTutorials2);
          break;
        case 3:
          m_normalImage.sprite = UIResourceTextures.GetResourceSprite(UIResourceTextures.Texture.dailyTutorials3);
          break;
        default:
          break;
      }

      if (m_tutorialStrings[m_currentPage] != null)
      {
        m_normalText.text = StringTable.Localise(m_tutorialStrings[m_currentPage]);
      }

      // Previous is disabled only on the first page.
      if (m_currentPage <= 0)
      {
        m_previousButton.DisableButton();
      }
      else
      {
        m_previousButton.EnableButton();
      }
    }
  }
}
