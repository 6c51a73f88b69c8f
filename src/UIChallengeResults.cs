/*
 * Shows the challenge result score and plays the star-award and new-best animations. OnEnable
 * resets the star, score holder and beams for each showing, and Update copies the in-game
 * challenge score into the text every frame. DoStarCollect starts a chain of delayed calls and
 * tween callbacks, StarGrow, StarTravel, StarPreCollect and StarCollect, which flies the star to
 * the challenge screen's indicator, fades in that screen's darkness, hands over to CollectStar and
 * hides this screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeResults : UIScreen
{
  /// <summary>
  /// Score holder positions before and after the new-best animation, which raises it by 20 units.
  /// </summary>
  private static Vector2 m_scoreStartY = new Vector2(0f, 151f);
  private static Vector2 m_scoreEndY = new Vector2(0f, 171f);
  private static Vector2 m_starScaledUp = new Vector2(1.4f, 1.4f);
  private static Vector2 m_starScaledDown = new Vector2(0.5f, 0.5f);
  private static Vector2 m_newBestScaleInFactor = new Vector2(4f, 4f);

	[SerializeField]
	private Text m_score;

  [SerializeField]
  private Image m_stopwatch;

  [SerializeField]
  private RectTransform m_scoreHolder;

	[SerializeField]
	private Image m_prizeIcon;

  [SerializeField]
  private ParticleSystem m_beams;

  [SerializeField]
  private RectTransform m_newBestText;
  [SerializeField]
  private CanvasGroup m_newBestCanvasGroup;

  [SerializeField]
  private RectTransform m_star;
  [SerializeField]
  private Transform m_starTarget;

  [SerializeField]
  private Canvas m_starCanvas;

  /// <summary>
  /// The travel time is recomputed in StarTravel from the star's height.
  /// </summary>
  private float m_starGrowTime = 0.3f;
  private float m_starTravelTime = 2f;
  private float m_starCollectTime = 0.3f;


  private float m_newBestFadeInTime = 0.75f;
	void Update()
	{
		m_score.SetTextNonLocalised(Game.UI.InGameChallenge.Score.GetString());
	}

  void OnEnable()
  {
    m_beams.gameObject.SetActive(false);
    // The beams are deactivated while their start color is set from the level's challenge colors,
    // then activated again.
    m_beams.startColor = Game.Level.ChallengeColors.GetEffectsColor();
    m_beams.gameObject.SetActive(true);

    // The star shows only while the challenge isn't completed, and starts at full scale high above
    // the score, at y 366.
    m_star.gameObject.SetActive(!Game.DailyChallengeManager.IsCompleted());
    m_star.SetLocalScale2D(Vector2.one);
    m_star.SetLocalPos2D(new Vector2(0f, 366f));

    m_newBestText.gameObject.SetActive(false);

    m_scoreHolder.anchoredPosition = m_scoreStartY;
    // Score and stopwatch start half transparent in the theme's challenge backing color, with the
    // holder at 0.9 scale.
    Color color = Game.Inventory.CurrentTheme.GetColor(ThemeTemplate.ColorType.CHALLENGE_BACKING);
    color.a = 0.5f;
    m_score.color = color;
    m_stopwatch.color = color;
    m_scoreHolder.localScale = new Vector2(0.9f, 0.9f);
  }

  internal void DoStarCollect()
  {
    // The star canvas moves to the Default sorting layer for the flight; NewBestCollected puts it
    // back on Background.
    m_starCanvas.sortingLayerName = "Default";
    Game.Entities.SpawnParticle(ParticleDefines.DAILY_STAR_BUILDUP, m_star.position);
    LeanTween.delayedCall(1f, StarGrow);
		Game.UI.ChallengeTitle.Leaderboard.ToPlayerProfile ();
		Sound.Play (SoundDefines.STAR_COLLECT_TOP);
  }

  private void StarGrow()
  {
    Game.Camera.NudgeZoom.StartNudge(m_star.position);
    Game.Entities.SpawnParticle(ParticleDefines.DAILY_STAR_GET, m_star.position);
    LeanTween.scale(m_star, m_starScaledUp, m_starGrowTime).setEase(LeanTweenType.easeOutElastic).setOnComplete(StarTravel);
  }
  
  private void StarTravel()
  {
    Vector3 offset = new Vector3(0f, 0.92f, 0f);
    // The travel time grows with the square root of the star's world height; for example, y 25
    // gives sqrt(25) / 5 = 1 second.
    m_starTravelTime = Mathf.Sqrt(m_star.position.y) / 5f;
    // The camera target starts at the star's position minus the indicator position lifted by 0.92,
    // then moves to that 0.92 offset with the same time and ease as the star.
    m_starTarget.position = m_star.gameObject.transform.position - (Game.UI.ChallengeTitle.GetStarIndicatorPosition() - offset);

    LeanTween.move(m_star.gameObject, Game.UI.ChallengeTitle.GetStarIndicatorPosition(), m_starTravelTime).setEase(LeanTweenType.easeInOutQuint).setOnComplete(StarPreCollect);
    LeanTween.move(m_starTarget.gameObject, offset, m_starTravelTime).setEase(LeanTweenType.easeInOutQuint);

    Game.Camera.SetTarget(m_starTarget,false,0.4f);
    Sound.Play(SoundDefines.STAR_TRAVEL);
  }

  private void StarPreCollect()
  {
    LeanTween.scale(m_star, m_starScaledDown, m_starCollectTime).setEase(LeanTweenType.easeInBack).setOnComplete(StarCollect);
    Sound.Play(SoundDefines.STAR_COLLECT_BOTTOM);
    // The challenge screen's darkness fades in as the star shrinks into the indicator.
    Game.UI.ChallengeTitle.ShowDarkness();
  }

  private void StarCollect()
  {
    Game.UI.ChallengeTitle.CollectStar();
    
    // Hide runs after CollectStar has shown the indicator.
    Hide();
  }

  internal void DoNewBest()
  {
    // The label starts at four times its size and fully transparent, then shrinks to normal size
    // while fading in; the score holder rises and grows to full size over the same 0.75 seconds.
    m_newBestText.SetLocalScale2D(m_newBestScaleInFactor);
    m_newBestCanvasGroup.alpha = 0f;
    m_newBestText.gameObject.SetActive(true);
    LeanTween.scale(m_newBestText, Vector2.one, m_newBestFadeInTime).setEase(LeanTweenType.easeInExpo).setOnComplete(NewBestCollected);
    LeanTween.alphaCanvas(m_newBestCanvasGroup, 1f, m_newBestFadeInTime).setEase(LeanTweenType.easeInQuart);
    LeanTween.move(m_scoreHolder, m_scoreEndY, m_newBestFadeInTime).setEase(LeanTweenType.easeInExpo);
    LeanTween.scale(m_scoreHolder, Vector3.one, m_newBestFadeInTime).setEase(LeanTweenType.easeInExpo);

    // The sound lands 0.4 seconds into the 0.75-second animation.
    LeanTween.delayedCall(0.4f, PlayNewBestSound);
  }

  private void PlayNewBestSound()
  {
    Sound.Play(SoundDefines.STAR_COLLECT_BOTTOM);
  }

  private void NewBestCollected()
  {
    m_starCanvas.sortingLayerName = "Background";
    Game.Camera.NudgeZoom.StartNudge(Game.Player.transform.position);
    Game.Entities.SpawnParticle(ParticleDefines.DAILY_NEW_BEST, m_newBestText.position);
  }

	internal void PulseTimer()
	{
		// Scales the score up to 1.15 with a bounce, and tweens the score and stopwatch to the
		// theme's backing color without the 0.5 alpha set in OnEnable.
		LeanTween.scale(m_scoreHolder, new Vector3(1.15f, 1.15f , 1f), 0.25f).setEase(LeanTweenType.easeOutBounce);
		LeanTween.textColor(m_score.rectTransform, Game.Inventory.CurrentTheme.GetColor(ThemeTemplate.ColorType.CHALLENGE_BACKING), 0.1f);
		LeanTween.color(m_stopwatch.rectTransform, Game.Inventory.CurrentTheme.GetColor(ThemeTemplate.ColorType.CHALLENGE_BACKING), 0.1f);
	}

}
