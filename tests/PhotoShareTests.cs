using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The prize machine's photo and the character set's photo show in the photo dialog and share as a PNG with their text.</summary>
public class PhotoShareTests : PlayerTest
{
	/// <summary>Shares the open photo dialog's photo: the dialog shows it, the share holds a PNG and the text.</summary>
	SPAndroidShare.StubShare ShareShownPhoto()
	{
		Run("wait 2");
		Assert.True(Game.UI.PhotoDialog.IsOpen());
		Assert.NotNull(Game.UI.PhotoDialog.GetComponentInChildren<UnityEngine.UI.RawImage>(true).texture);
		Run("call PhotoDialog SharePhoto");
		var share = SPAndroidShare.StubShares.Last();
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, share.Image.Take(4).ToArray());
		return share;
	}

	[Fact]
	public void PrizeAndCharacterSetPhotosShowAndShare()
	{
		Start();
		Run("wait 3", "call Title OnPachinko", "wait 1", "call Pachinko OnClickPlay", "wait 3",
			"drag 0 -87.2", "wait 0.1", "drag 0.5 -89", "wait 0.5", "release", "wait 4", "call Pachinko OnClickedShareButton");
		Assert.Equal("lee", Game.Offers.RecentPrizeUnlock);
		Assert.Equal("I just got Lee! http://onelink.to/slingkong", ShareShownPhoto().Text);
		Texture prizePhoto = Game.UI.PhotoDialog.GetComponentInChildren<UnityEngine.UI.RawImage>(true).texture;

		Run("call Pachinko OnEquipCharacter", "wait 3", "call Title OnClickedCharacterSelect", "wait 3", "call CharacterSelect TakeScreenie");
		Assert.Equal("I have 2 of 5 characters in Main! http://link.example/game", ShareShownPhoto().Text);
		Assert.Equal(2, SPAndroidShare.StubShares.Count);
		// The closed dialog's photo, then a retaken one's, is destroyed, not left behind.
		Texture setPhoto = Game.UI.PhotoDialog.GetComponentInChildren<UnityEngine.UI.RawImage>(true).texture;
		Run("call CharacterSelect TakeScreenie", "wait 2");
		Assert.True(prizePhoto == null && setPhoto == null);
		AssertNoExceptions();
	}
}
