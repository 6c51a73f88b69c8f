/*
 * Loads sprites by path from Resources folders. Each method joins a folder prefix and an id. The
 * enum overloads use the member name as the file name, so renaming an enum member changes the
 * asset path it loads.
 */
using UnityEngine;

public static class UIResourceTextures
{
	public enum KongSprites
	{
		stickerMonkeyWink,
		stickerOrangutanShock,
		stickerPandaCry,
		stickerPolarBearCool,
		stickerGorillaSkeptical,
		stickerGoatAngry,
		stickerCatLove,
		stickerCaterpillarLaugh,
		stickerBaboonKiss,
		stickerMooseConfused,
		stickerHamsterCelebrate,
		stickerSkunkEmbarrassed,
		stickerMonkeyCelebration,
		stickerMonkeyCurious,
		stickerMonkeyExcited,
		stickerMonkeyShock,
		stickerMonkeyRelieved,
		stickerMonkeyProud,
		stickerMonkeyPresenting,
		stickerMonkeyOops,
		stickerMonkeyHurt,
		stickerMonkeyFriendly,
		stickerMonkeyWave
	}

	public static Sprite GetKongSprite(string id)
	{
		return Resources.Load<Sprite>("Stickers/" + id);
	}

	/// <summary>
	/// Builds the same path as the string overload, because the enum converts to its member name.
	/// </summary>
	public static Sprite GetKongSprite(KongSprites id)
	{
		return Resources.Load<Sprite>("Stickers/" + id);
	}

	// Arbitrary assets
	public enum Texture
	{
		backgroundBottom,
		backgroundTop,
		redVelvet,
		darkVelvet,
		bundlePhotos,
		coins0,
		coins1,
		coins2,
		coins3,
		dailyTutorials0,
		dailyTutorials1,
		dailyTutorials2,
		dailyTutorials3,
		dailyTutorials4,
		googlePlayLoginHelp,
		padlock,
		photos,
		torlavanLogo,
		startingChallengeNode,
		eventBanner
	}

    /// <summary>
    /// Resources.Load returns null when no sprite exists at the path, and UIResourceImage assigns
    /// that null as is.
    /// </summary>
    public static Sprite GetResourceSprite(Texture id)
    {
        return Resources.Load<Sprite>("Misc/" + id);
    }

	internal static Sprite GetPatternSprite(string id)
	{
		return Resources.Load<Sprite>("Patterns/" + id);
	}

	internal static Sprite GetEventSprite(string id)
	{
		return Resources.Load<Sprite>("LiveEvents/Icons/" + id);
	}

}
