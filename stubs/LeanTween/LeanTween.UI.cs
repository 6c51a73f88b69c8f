// Stand-in for LeanTween's UI tweens (the tweening plug-in): alpha and colour of UI graphics and canvas groups, run on the frame loop as the other tweens.
using UnityEngine;
using UnityEngine.UI;

public static partial class LeanTween
{
	/// The alpha of the UI graphic, and of its children's when recursive.
	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		GameObject gameObject = rectTrans.gameObject;
		return Add(gameObject, gameObject, time,
			() =>
			{
				var graphic = gameObject.GetComponent<Graphic>();
				return Values(graphic != null ? graphic.color.a : 1f);
			},
			(d, v) =>
			{
				var graphics = d.m_recursive ? gameObject.GetComponentsInChildren<Graphic>() : gameObject.GetComponents<Graphic>();
				foreach (var graphic in graphics)
				{
					Color c = graphic.color;
					c.a = v[0];
					graphic.color = c;
				}
			},
			Values(to));
	}

	public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
	{
		return Add(canvasGroup.gameObject, canvasGroup, time, () => Values(canvasGroup.alpha), (d, v) => canvasGroup.alpha = v[0], Values(to));
	}

	/// The colour of the object's UI graphic.
	public static LTDescr color(RectTransform rectTrans, Color to, float time)
	{
		return GraphicColor<Graphic>(rectTrans.gameObject, to, time);
	}

	/// The colour of the object's UI text.
	public static LTDescr textColor(RectTransform rectTrans, Color to, float time)
	{
		return GraphicColor<Text>(rectTrans.gameObject, to, time);
	}

	private static LTDescr GraphicColor<T>(GameObject gameObject, Color to, float time) where T : Graphic
	{
		return Add(gameObject, gameObject, time,
			() =>
			{
				var graphic = gameObject.GetComponent<T>();
				return Values(graphic != null ? graphic.color : Color.white);
			},
			(d, v) =>
			{
				var graphic = gameObject.GetComponent<T>();
				if (graphic != null)
				{
					graphic.color = new Color(v[0], v[1], v[2], v[3]);
				}
			},
			Values(to));
	}
}
