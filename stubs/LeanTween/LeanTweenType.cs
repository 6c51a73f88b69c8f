// Stand-in for LeanTweenType (the LeanTween plug-in's ease and loop names): the eases the game names.
public enum LeanTweenType
{
	linear,
	easeInQuad,
	easeOutQuad,
	easeInOutCubic,
	easeInQuart,
	easeOutQuart,
	easeInOutQuart,
	easeInQuint,
	easeOutQuint,
	easeInOutQuint,
	easeInExpo,
	easeOutExpo,
	easeInOutSine,
	easeInBack,
	easeOutElastic,
	easeOutBounce,
}
