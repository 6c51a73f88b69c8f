using UnityEngine;
using Xunit;

public class DialogsTests : PlayerTest
{
	[Fact]
	public void BackOnTheTitleAsksToQuitNoGoesOnAndYesQuits()
	{
		Start();
		string screen = Run("wait 2", "key back", "wait 1", "screen");
		Assert.Contains("Title: Quit", screen);
		Assert.Contains("Body: Do you want to quit?", screen);
		Assert.DoesNotContain("Quit", Run("key back", "wait 1", "screen"));
		Assert.False(Player.Ended);
		Run("key back", "wait 1", "call Dialog OnClick BUTTON_0", "wait 1");
		Assert.True(Player.Ended);
		Assert.True(StubEngine.QuitRequested);
		AssertNoExceptions();
	}

	[Fact]
	public void DialogsShowOneAtATimeInOrderAndBackClosesOnlyTheTopScreen()
	{
		Start();
		// Two characters open the daily challenge; the title, shown again, offsets the camera to the right.
		Game.Inventory.UnlockCharacter("alex");
		Run("wait 2", "call Title OnOptions", "wait 1", "call Options OnBack", "wait 1");
		Game.UI.Dialog.ShowDialogOk("first", "one", null, UIDialog.LocaliseFlags.BUTTONS);
		Game.UI.Dialog.ShowDialogOk("second", "two", null, UIDialog.LocaliseFlags.BUTTONS);
		string screen = Run("wait 1", "screen");
		Assert.Contains("Title: first", screen);
		Assert.DoesNotContain("second", screen);
		// The dialog's only button answers back; no quit prompt is stacked on it.
		screen = Run("key back", "wait 1.5", "screen");
		Assert.Contains("Title: second", screen);
		Assert.DoesNotContain("first", screen);
		Assert.DoesNotContain("Quit", Run("key back", "wait 1", "screen"));
		Assert.False(Game.UI.Dialog.IsShowingDialog());
		// The title's camera offset, set aside while the dialogs showed, is back.
		Assert.Equal(GameCamera.OffsetType.RIGHT, Game.Camera.CurrentOffsetType);

		// In the options a dialog shows at once; back closes the dialog, then the options, with no quit prompt.
		Run("call Title OnOptions", "wait 1");
		Game.UI.Dialog.ShowDialogOk("third", "three", null, UIDialog.LocaliseFlags.BUTTONS);
		Assert.Contains("Title: third", Run("wait 1", "screen"));
		Run("key back", "wait 1");
		Assert.True(Game.UI.Options.IsShowing() && !Game.UI.Dialog.IsShowingDialog());
		screen = Run("key back", "wait 1", "screen");
		Assert.True(Game.UI.Title.IsShowing() && !Game.UI.Options.IsShowing());
		Assert.DoesNotContain("Quit", screen);
		Assert.False(Player.Ended);
		AssertNoExceptions();
	}

	[Fact]
	public void BackAnswersAnOkDialogQueuedBehindATwoButtonDialog()
	{
		Start();
		// A cancelled Facebook login asks to connect; a restore with no saved game queues its OK behind it.
		Run("wait 3", "call Title OnOptions", "wait 1", "call Options OnFacebookButton", "wait 1", "call Options OnRestoreAccountsButton", "wait 1");
		Assert.Contains("Body: No saved game found.", Run("key back", "wait 1.5", "screen"));
		Run("key back", "wait 1.5");
		Assert.True(Game.UI.Options.IsShowing() && !Game.UI.Dialog.IsShowingDialog());
		AssertNoExceptions();
	}

	[Fact]
	public void BackInCharacterSelectClosesThePhotoDialogThenTheSelect()
	{
		Start();
		Run("wait 3", "call Title OnClickedCharacterSelect", "wait 3", "call CharacterSelect TakeScreenie", "wait 2");
		Assert.Contains("backLabel: Back", Run("screen"));
		Run("key back", "wait 1");
		Assert.False(Game.UI.PhotoDialog.IsOpen());
		Assert.Equal(GameStateCharSelect.ID, Game.State.CurrentStateID);
		Run("key back", "wait 2");
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		AssertNoExceptions();
	}
}
