/*
 * Holds the screenshot texture and its file for sharing. TakeScreenShot only sets the state to
 * WAITING_TO_TAKE. OnPostRender, which does not check that state, makes the texture when needed,
 * asks Unity to write a screenshot file, and marks the state TAKEN with a reload pending.
 * ScreenShotRefresh later loads the file into the texture. Both ShareScreenie overloads only log,
 * and they are virtual so derived types can replace them.
 */
using System.IO;
using FB = Facebook.Unity;

public class SocialBase
{
    public enum ScreenieState
    {
        NONE,
        WAITING_TO_TAKE,
        TAKEN,
    }

    ScreenieState m_screenShotState;
    public bool HasTakenScreenShot { get { return m_screenShotState == ScreenieState.TAKEN; } }

    public void ClearScreenShotCheck() { m_screenShotState = ScreenieState.NONE; }

    UnityEngine.Texture2D m_screenShot;

    const int SCREENSHOT_MAX_WIDTH = 1024;
    const string SCREENSHOT_FILE = "screenShot.png";
    string m_screenshotPath;
    string m_screenshotPathLoad;
    bool m_screenshotNeedsReload = false;

    void CreateScreenshotTex()
    {
        if(m_screenShot.IsNull())
        {
            if(UnityEngine.Application.isEditor)
            {
                // In the editor both paths are the full persistentDataPath file. On a device the
                // capture gets the bare file name while loading reads from persistentDataPath,
                // which is where the code relies on the capture landing.
                m_screenshotPathLoad = m_screenshotPath = UnityEngine.Application.persistentDataPath + '/' + SCREENSHOT_FILE;
            }
            else
            {
                m_screenshotPath = SCREENSHOT_FILE;
                m_screenshotPathLoad = UnityEngine.Application.persistentDataPath + '/' + SCREENSHOT_FILE;
            }

            int w = UnityEngine.Screen.width;
            int h = UnityEngine.Screen.height;

            // Sized to the current screen, in RGB24 with no mipmaps; the paths and the texture are
            // set only when no texture exists yet.
            m_screenShot = new UnityEngine.Texture2D(w, h, UnityEngine.TextureFormat.RGB24, false);
            m_screenShot.wrapMode = UnityEngine.TextureWrapMode.Clamp;

        }
    }
        
	public virtual void ShareScreenie(string text)
	{
		UnityEngine.Debug.Log("ShareScreenie " + text);
	}
		
	public virtual void ShareScreenie(string text, UnityEngine.Texture2D tex)
	{
		UnityEngine.Debug.Log("ShareScreenie " + text + " tex " + tex);
	}
    
    public void ScreenShotRefresh()
    {
        // Until the file exists this does nothing and keeps the reload flag set, so it can be
        // called repeatedly until the written capture appears.
        if(m_screenshotNeedsReload && File.Exists(m_screenshotPathLoad))
        {
            var bytes = File.ReadAllBytes(m_screenshotPathLoad);
            m_screenShot.LoadImage(bytes);
            
            m_screenshotNeedsReload = false;
        }
    }

    public UnityEngine.Texture GetScreenShot()
    {
        if (m_screenShot.IsNull())
        {
            CreateScreenshotTex();
        }
        
        return m_screenShot;
    }

    public void TakeScreenShot()
    {
        m_screenShotState = ScreenieState.WAITING_TO_TAKE;
    }
        
	public void OnPostRender()
	{
		int w = UnityEngine.Screen.width;
		int h = UnityEngine.Screen.height;

		// Makes the texture when there is none; one of an older screen size takes the new
		// capture's size when ScreenShotRefresh loads the file into it.
		if (m_screenShot == null || m_screenShot.width != w || m_screenShot.height != h)    
		{
			CreateScreenshotTex();
		}

		UnityEngine.Debug.Log("Screenshot capture to " + m_screenshotPath);
		// The previous capture's file is deleted first, so ScreenShotRefresh cannot load it as this one.
		File.Delete(m_screenshotPathLoad);
		UnityEngine.Application.CaptureScreenshot(m_screenshotPath);
        m_screenshotNeedsReload = true;

		m_screenShotState = ScreenieState.TAKEN;
	}
}
