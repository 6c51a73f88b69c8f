/*
 * Shows a captured screenshot as a tilted photo on a dialog that drops in from above, and shares
 * it with a message. Show copies the screenshot into a texture it owns. Hide slides the dialog
 * away, after which OnHideComplete destroys that texture and deactivates the object. IsOpen
 * combines activeSelf and m_hiding, so it stays true while the dialog is still leaving.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPhotoDialog : MonoBehaviour
{
	[SerializeField]
	private RawImage m_displayImage;

	[SerializeField]
	private RectTransform m_developFade;

	[SerializeField]
	private RectTransform m_dialogContainer;

	[SerializeField]
	private RectTransform m_shareButtonContainer;

	[SerializeField]
	private RectTransform m_photoOffset;

	[SerializeField]
	private RectTransform m_info;

	private Vector2 m_originalPosition;
	private Texture2D m_image;

	private UI.ShareLocation m_location;
	private string m_shareText;

	[SerializeField]
	private string m_cameraSound;

	private bool m_hiding = true;

	void Awake()
	{
		m_originalPosition = m_dialogContainer.anchoredPosition;
	}
	
	/// <summary>
	/// Can be called while already open to swap the photo: the old texture is destroyed, and the
	/// drop-in plays only if the object was inactive. Pixels are read from
	/// Game.UI.ScreenieRenderTex into an RGB24 texture of the same size.
	/// </summary>
	public void Show(RenderTexture image, string shareText, UI.ShareLocation location)
	{
		m_shareText = shareText;
		m_location = location;
		m_hiding = false;

		if (m_image != null)
		{
			Destroy(m_image);
			m_image = null;
		}

		// The prize machine layout is taller (490 against 288), scaled to 0.9 and jittered only on
		// x. Every photo gets a random tilt between -2 and 12 degrees.
		if(location == UI.ShareLocation.PACHINKO)
		{
			m_info.sizeDelta = new Vector2(m_info.sizeDelta.x, 490);

			m_photoOffset.transform.SetLocalScale(0.9f);
			m_photoOffset.anchoredPosition = new Vector2( Random.Range( -78f, -58f ), -148 );
		}
		else
		{
			m_info.sizeDelta = new Vector2(m_info.sizeDelta.x, 288);

			m_photoOffset.transform.SetLocalScale(1);
			m_photoOffset.anchoredPosition = new Vector2( Random.Range( -70f, -50f ), Random.Range( -178f, -158f ) );
		}
		
		m_photoOffset.SetAbsoluteRotZ( Random.Range( -2f, 12f ) );

		Sound.Play(m_cameraSound);

		LeanTween.cancel(m_developFade.gameObject);
		// The develop overlay fades from opaque to clear over 1 s; setRecursive(false) keeps its
		// children from fading.
		LeanTween.alpha( m_developFade, 0, 1.0f ).setFrom( 1.0f ).setEase( LeanTweenType.easeOutQuad ).setRecursive( false );

		RenderTexture tex = Game.UI.ScreenieRenderTex;
		if ( m_image == null )
		{
			m_image = new Texture2D( tex.width, tex.height, TextureFormat.RGB24, false );
		}

		NativeUtils.RenderTexToTex(tex, ref m_image);

		if(m_image)
		{
			m_image.Apply();
			m_displayImage.texture = m_image;
		}

		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
			TranstitionIn();
		}

		if (m_shareButtonContainer != null)
		{
			m_shareButtonContainer.gameObject.SetActive(Game.Instance.AndroidAllowSharing());
		}
	}

	void TranstitionIn()
	{
		Game.UI.PlayWhooshSound();
		LeanTween.delayedCall(.07f, Game.UI.PlayBounceSound);

		LeanTween.cancel(m_dialogContainer.gameObject);
		

		// Starts one container height above rest so it falls into view.
		m_dialogContainer.anchoredPosition = new Vector2(m_originalPosition.x, m_originalPosition.y + m_dialogContainer.rect.height);
		if(m_location == UI.ShareLocation.PACHINKO)
		{
			LeanTween.move(m_dialogContainer, UIDefines.m_sharePhotoPachinko, .5f).setEase(LeanTweenType.easeOutBounce);
		}
		else
		{
			LeanTween.move(m_dialogContainer, m_originalPosition, .5f).setEase(LeanTweenType.easeOutBounce);
		}
	}

	void OnHideComplete()
	{
		Destroy(m_image);
		m_image = null;
		m_displayImage.texture = null;

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Does nothing when already inactive; the object stays active until the 0.6 s slide ends.
	/// </summary>
	public void Hide()
	{
		if (gameObject.activeSelf)
		{
			LeanTween.cancel(m_dialogContainer.gameObject);
			LeanTween.move(m_dialogContainer, new Vector2(m_originalPosition.x, m_originalPosition.y + m_dialogContainer.rect.height), .6f).setEase(LeanTweenType.easeInQuart).setOnComplete(OnHideComplete);
			LeanTween.delayedCall(.15f, Game.UI.PlayWhooshOutSound);

			Game.UI.Pachinko.ShowRetakeIcon( false );
			Game.UI.CharacterSelect.ShowRetakeIcon( false );

			m_hiding = true;
		}
	}

	public bool IsOpen()
	{
		return gameObject.activeSelf || !m_hiding;
	}

	public void SharePhoto()
	{
		InternalSharePhoto();
	}

	private void InternalSharePhoto()
	{
		NativeUtils.ShareScreenie(m_shareText, m_image);
		
		AnalyticsEvents.ReportShareButtonPress(m_location);
	}

	/// <summary>
	/// The callback is unregistered first, and the share runs only if write-storage permission was
	/// granted.
	/// </summary>
	private void OnPermissionsRequestCompleted(Prime31.EtceteraAndroidManager.PermissionsResult res)
	{
		NativeUtils.ClearPermissionsRequestCallback(OnPermissionsRequestCompleted);
		if (NativeUtils.CheckAndroidPermission(NativeUtils.AndroidPermission.WRITE_EXTERNAL_STORAGE))
		{
			InternalSharePhoto();
			Debug.Log("OnPermissionsRequestCompleted Got Permission");
		}
		else
		{
			Debug.Log("OnPermissionsRequestCompleted Failed to get Permission");
		}
	}
}
