/*
 * Captures one camera render into the UI's shared render texture. TakeScreenie shows the display
 * canvas, points this camera at that texture, keeps the callback and activates the object. The
 * next OnPostRender hides the canvas, hands the texture to the callback and deactivates the
 * object, so it fires once per request. Release detaches the texture.
 */
using UnityEngine;

public class ScreenshotCamera : MonoBehaviour
{
  public GameObject m_displayCanvas;


        System.Action<RenderTexture> m_onComplete;
        Camera m_cam;

	void Awake () 
    {

	}

    void Update()
    {

    }

    public void Release()
    {
        if(m_cam != null)
        {
            m_cam.targetTexture = null;
        }
    }

    public void TakeScreenie(System.Action<RenderTexture> OnComplete)
    {
        if(m_displayCanvas.NotNull())
        {
            m_displayCanvas.SetActive(true);
        }

        m_cam = GetComponent<Camera>();
        m_cam.targetTexture = Game.UI.ScreenieRenderTex;
        m_onComplete = OnComplete;

            gameObject.SetActive(true);


        
    }

    public void OnPostRender()
    {
        if (gameObject.activeInHierarchy)
        {
            if (m_displayCanvas.NotNull())
            {
                m_displayCanvas.SetActive(false);
            }

            if (m_onComplete != null)
            {
                m_onComplete(Game.UI.ScreenieRenderTex);
            }


            gameObject.SetActive(false);
        }
    }
}
