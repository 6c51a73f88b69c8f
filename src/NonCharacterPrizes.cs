/// <summary>
/// What a prize gives besides a character. COINS comes first: a template that sets nothing gives no bonus.
/// </summary>
public enum NonCharacterPrizes
{
	COINS,
	THEME,
	AUTO_REVIVE,
	HEAD_START
}
