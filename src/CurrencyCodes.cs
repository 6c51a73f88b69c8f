/// <summary>
/// Defines short currency code strings and maps some of them to localised display names through the
/// string table.
/// </summary>
public static class CurrencyCodes
{
    public const string COINS = "cn";
    public const string REVIVES = "rv";
    public const string DAILY_STAR_HEARTS = "dc";
    public const string BOOSTS = "bo";
    public const string REAL_MONEY = "RM";

    public static string GetDisplayString(string code)
    {
        switch (code)
        {
            case COINS: return StringTable.Localise(TermDefines.COINS);
            case REVIVES: return StringTable.Localise(TermDefines.REVIVE);
            case BOOSTS: return StringTable.Localise(TermDefines.BOOSTS);
        }
        // Any other code, including DAILY_STAR_HEARTS, REAL_MONEY and null, has no display string.
        return null;
    }
}
