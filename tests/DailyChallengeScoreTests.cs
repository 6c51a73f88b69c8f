/*
 * Checks that CharacterDefines.EncodeScore packs a score, a character index and a hat into one
 * long and that DecodeScore gives them back, for a large score and for extra bits too.
 */
using Xunit;

public class DailyChallengeScoreTests
{
	[Fact]
	public void EncodedTimeDecodesToTimeCharacterAndHat()
	{
		long raw = CharacterDefines.EncodeScore(5, 3, HatDefines.HatId.CARNIVAL);
		CharacterDefines.DecodeScore(raw, out int score, out int character, out HatDefines.HatId hat);
		Assert.Equal(20530, raw);
		Assert.Equal((5, 3, HatDefines.HatId.CARNIVAL), (score, character, hat));
		Assert.Equal(5, CharacterDefines.DecodeScore(raw));
	}

	[Fact]
	public void LongTimeEncodesWithoutOverflowAndUnknownHatBitsDecodeToNone()
	{
		long raw = CharacterDefines.EncodeScore(1 << 20, 3, HatDefines.HatId.CARNIVAL);
		Assert.Equal(1 << 20, CharacterDefines.DecodeScore(raw));
		// ORing 0xf into the encoded value must decode to HatId.NONE rather than to another hat.
		CharacterDefines.DecodeScore(raw | 0xf, out _, out _, out HatDefines.HatId hat);
		Assert.Equal(HatDefines.HatId.NONE, hat);
	}
}
