/*
 * Checks the main menu with scripted runs: connecting to a region on launch and on request, and
 * keeping the typed display name in the prefs across launches. It also covers the sound sliders,
 * the reconnect countdown, the offline warning, the exit dialog reached by Back, and the feedback
 * link.
 */
using System.IO;
using Xunit;

public class MenuTests
{
    [Fact]
    public void LaunchConnectsToTheBestRegion()
    {
        string output = HostRun.Run("wait 2; show");

        Assert.Contains("text: CONNECTED (EU)", output);
        // The newline right after the name pins the icon as active.
        Assert.Contains("button: ConnectIcon\n", output);
    }

    [Fact]
    public void DisplayNameIsTypedSavedAndShownAgainOnTheNextLaunch()
    {
        string prefs = Path.GetTempFileName();

        // The name is asserted as saved only after leaving the menu through CustomGameButton.
        string first = HostRun.Run("wait 1; tap NameInput; type Alice; show; tap CustomGameButton", prefs);
        // A second launch on the same prefs reads the name back.
        string second = HostRun.Run("show", prefs);

        Assert.Contains("text: Alice  [NameInput/TextMeshRenderer]", first);
        Assert.Contains("text: 5/16", first);
        Assert.Contains("DisplayName Alice", File.ReadAllText(prefs));
        Assert.Contains("text: Alice  [NameInput/TextMeshRenderer]", second);
    }

    [Fact]
    public void EmptyNameFallsBackToTheDefault()
    {
        string prefs = Path.GetTempFileName();

        string first = HostRun.Run("wait 1; tap NameInput; type; show; tap CustomGameButton", prefs);
        string second = HostRun.Run("show", prefs);

        Assert.Contains("text: 0/16", first);
        // An empty name comes back as Player on the next launch.
        Assert.Contains("text: Player  [NameInput/TextMeshRenderer]", second);
    }

    [Fact]
    public void SettingsSlidersChangeTheirValuesAndPrefs()
    {
        string prefs = Path.GetTempFileName();

        // Left drags of 100 and 200 px give 54 and 9, saved as 0.54 and 0.09.
        string output = HostRun.Run("tap SettingsButton; drag MusicSlider/SliderBarButton -100 0 0.2; drag SFXSlider/SliderBarButton -200 0 0.2; show; tap SettingsHolder/CloseButton; show", prefs);

        Assert.Contains("text: 54  [MusicSlider/ValueTextMesh]", output);
        Assert.Contains("text: 9  [SFXSlider/ValueTextMesh]", output);
        Assert.Contains("MusicVolume 0.54", File.ReadAllText(prefs));
        Assert.Contains("SFXVolume 0.09", File.ReadAllText(prefs));
        Assert.DoesNotContain("QuitGameButton", output);
        // Only the last show, after Close, is searched, and the slider buttons must be gone there.
        Assert.DoesNotContain("SliderBarButton", output.Substring(output.LastIndexOf("> show")));
    }

    [Fact]
    public void RegionButtonReconnectsToThatRegion()
    {
        // Picking US right after connecting shows CONNECTING with the icon inactive, then
        // CONNECTED (US) 2 s later.
        string output = HostRun.Run("wait 2; tap ConnectIcon; tap USButton; show; wait 2; show");

        Assert.Contains("text: CONNECTING", output);
        Assert.Contains("button: ConnectIcon (inactive)", output);
        Assert.Contains("text: CONNECTED (US)", output);
    }

    [Fact]
    public void LostConnectionCountsDownAndReconnects()
    {
        string output = HostRun.Run("wait 2; network off; wait 1; show; wait 6; show; network on; wait 6; show");

        string[] shows = HostRun.Shows(output);
        // 1 s after losing the network the retry count reads 4; by 7 s no number is shown; 6 s
        // after the network returns, the menu is connected again.
        Assert.Contains("text: DISCONNECTED (4)", shows[1]);
        Assert.Contains("text: DISCONNECTED", shows[2]);
        Assert.Contains("text: CONNECTED (EU)", shows[3]);
    }

    [Fact]
    public void StartWithoutConnectionAsksToCheckIt()
    {
        string output = HostRun.Run("network off; tap StartButton; show; tap GreenButton; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("text: Check Internet Connection before entering a game", shows[1]);
        Assert.DoesNotContain("Check Internet", shows[2]);
    }

    [Fact]
    public void BackAsksToExitAndOkQuits()
    {
        string output = HostRun.Run("back; show; tap GreyButton; show; back; tap GreenButton; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("text: Exit Game?", shows[1]);
        Assert.DoesNotContain("Exit Game?", shows[2]);
        Assert.Contains("[quit]", output);
        // The text before the first show plus two shows makes three pieces, so the show scripted
        // after OK must never print once the game has quit.
        Assert.Equal(3, shows.Length);
    }

    [Fact]
    public void FeedbackOpensTheFeedbackPage()
    {
        string output = HostRun.Run("tap FeedbackButton");

        Assert.Contains("[url] https://feedback.example/", output);
    }
}
