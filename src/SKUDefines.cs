/*
 * Lists seven lowercase build codes: one for iOS, four Android store variants, PC and Windows 8.
 */
using UnityEngine;

public class SKUDefines {

	public const string IOS = "ios";
	public const string ANDROID_GOOGLE = "google";
	public const string ANDROID_UNDERGROUND = "underground";
	public const string ANDROID_APPSCLUB = "appsclub";
	public const string ANDROID_AMAZON = "amazon";
	public const string PC = "pc";
	public const string WIN8 = "win8";
}
