/*
 * Pulses a UI element's alpha to draw attention, optionally as a one-time hint. CheckHint hides
 * the object once its hint is registered in save data. Otherwise it starts a fast four-loop flash
 * that chains into a slow endless ping-pong, and disabling the object cancels the tweens.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class UIButtonFlash : MonoBehaviour {
	
	

	[SerializeField] private RectTransform m_rectTrans;

	[SerializeField] private bool isHintFlash;
	[SerializeField] private string hintName;

  [SoundGroup]
  [SerializeField]
  private string m_soundNewPrizes = "uiNewPrizes";

  [SerializeField] private float alpha = 1f;

	public void CheckHint() {
		if(isHintFlash && gameObject.activeInHierarchy) {
			if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(hintName)) {
				gameObject.SetActive(false);
			} 
			else {
				StartGlow();
			}
		}
	}
	
	public void RegisterHint() 
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent(hintName);
		gameObject.SetActive(false);
	}

  public void StartGlow()
  {
		// Cancelling first stops a previous flash or loop from fighting this tween on the same
		// object.
		LeanTween.cancel(m_rectTrans.gameObject);
		LeanTween.alpha(m_rectTrans, 0f, 0.033f).setFrom(alpha).setLoopPingPong(4).setOnComplete(LoopGlow).setRecursive(false);

    Sound.Play(m_soundNewPrizes);
  }

  public void LoopGlow()
  {
		LeanTween.cancel(m_rectTrans.gameObject);
		LeanTween.alpha(m_rectTrans, 0f, 0.75f).setLoopPingPong().setFrom(alpha).setRecursive(false).setEaseInOutSine();
  }

  public void OnDisable()
	{
		LeanTween.cancel(m_rectTrans.gameObject);
	}
}
