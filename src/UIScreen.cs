using UnityEngine;

/// <summary>
/// A screen of the UI: showing and hiding it activates and deactivates its object.
/// </summary>
public class UIScreen : MonoBehaviour
{
	public virtual void Show()
	{
		gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	public bool IsShowing()
	{
		return gameObject.activeSelf;
	}
}
