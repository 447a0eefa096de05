using Xunit;

// The review: after a stage's clear event, a player past the tutorial is asked for a review, and OK opens the
// store's page.
public class ReviewTests : HostTest
{
	public ReviewTests() : base("stagecleared")
	{
	}

	[Fact]
	public void StageClearAsksForAReviewAndOkOpensTheStore()
	{
		string output = PlayFromTheWorldMap("tap harbor_on", "wait 5", "tap OK", "wait 2", "screen", "tap OK", "wait 2", "screen", "quit");

		string asked = output.Substring(output.IndexOf("> screen"));
		Assert.Contains("ReviewDialog(Clone)\n        Window\n          Title \"REVIEW_TITLE\"", asked);
		Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", output);
		string area = LastScreen(output);
		Assert.DoesNotContain("ReviewDialog", area);
		Assert.Contains("Back [tap]", area);
	}
}
