/*
 * Holds external web addresses, the app invite link and iOS id, a comma as the default delimiter,
 * and a starting coin count of 150.
 */
using UnityEngine;

public class MiscDefines
{
	public const string PRIVACY_URL = "http://studio.example/legal/privacy.html";
	public const string SUPPORT_URL = "http://studio.example/support";
	public const string GAME_LINK = "http://onelink.to/slingkong";
	public const string APP_INVITE_DEEPLINK = "http://";
	public const string APP_ID_IOS = "YOUR_IOS_APP_ID";
	
	public const char DEFAULT_DELIMITER = ',';

	public const int STARTING_COINS = 150;
}
