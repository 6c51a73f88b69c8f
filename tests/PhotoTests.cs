using System.Linq;
using UnityEngine.Analytics;
using Xunit;

/// <summary>The results' death shot is shared as a PNG with its text through the native share helper.</summary>
public class PhotoTests : RunTest
{
	[Fact]
	public void TheResultsDeathShotIsSharedAsAPngWithItsText()
	{
		Start();
		Climb(10);
		FallToResults();
		Run("call Results SharePhoto");
		var share = Assert.Single(SPAndroidShare.StubShares);
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, share.Image.Take(4).ToArray());
		Assert.Contains(Game.State.Score.Distance.ToString(), share.Text);
		Assert.Equal("RESULTS", Analytics.Sent.Last(e => e.Name == "share").Parameters["location"]);
		AssertNoExceptions();
	}
}
