/*
 * Checks the in-match HUD with scripted runs: the chat window with its cooldown, markup filter and
 * empty or cancelled input, and kill and notice lines that flash while the window is closed. It
 * also covers the stats list, the fold button, and the settings and exit dialogs in a match and in
 * the lobby. The local ToRound and ToHunt extend HostRun's ToRound by fixed waits. Sent is the
 * suffix a line carries inside the open chat window.
 */
using System.IO;
using Xunit;
using static HostRun;

public class MatchTests
{
    // The early start's 3 s countdown has run: the round is on and the HUD shows.
    private const string ToRound = HostRun.ToRound + "wait 4; ";
    // As a prop, once the hunters' wait is over and the hunt is on.
    private const string ToHunt = ToRound + "wait 14; ";
    private const string Sent = "  [MessagesContent/ChatTextPrefab(Clone)]";

    [Fact]
    public void ChatWindowSendsTheMessageAndShowsItWithTheSendersName()
    {
        string output = HostRun.Run(ToRound + "show; tap ChatButton; show; tap Input; type hello; show; tap ChatButton; show");

        string[] shows = HostRun.Shows(output);
        // The input only exists once the chat window is open.
        Assert.DoesNotContain("button: Input", shows[1]);
        Assert.Contains("button: Input", shows[2]);
        Assert.Contains("text: <color=#00C0FF>Player:</color> hello" + Sent, shows[3]);
        // The counter drops back to 0/60 once the message is sent.
        Assert.Contains("text: 0/60  [Input/TextCharCountRenderer]", shows[3]);
        // Closing the window hides the sent line.
        Assert.DoesNotContain("hello", shows[4]);
    }

    [Fact]
    public void SecondMessageWithinTheCooldownIsRefusedAndOneAfterItIsSent()
    {
        // "two" follows "one" at once and "three" comes a second later, so only the middle one
        // falls within the cooldown.
        string output = HostRun.Run(ToRound + "tap ChatButton; tap Input; type one; tap Input; type two; wait 1; tap Input; type three; show");

        Assert.Contains("Player:</color> one" + Sent, output);
        Assert.DoesNotContain("Player:</color> two", output);
        Assert.Contains("text: Please wait a while before sending your next message" + Sent, output);
        Assert.Contains("Player:</color> three" + Sent, output);
    }

    [Fact]
    public void MarkupArrivesAsAnIllegalExpression()
    {
        string output = HostRun.Run(ToRound + "tap ChatButton; tap Input; type <b>x</b> or <color=red>y</color>; show");

        // Each tag pair is replaced as a whole, taking the text between its tags with it.
        Assert.Contains("Player:</color> <i>illegal expression</i> or <i>illegal expression</i>" + Sent, output);
    }

    [Fact]
    public void EmptyAndCancelledMessagesAreNotSent()
    {
        // A type with no text leaves the input empty, and cancel drops the typed text; neither may
        // send.
        string output = HostRun.Run(ToRound + "tap ChatButton; tap Input; type; tap Input; cancel hello; show");

        Assert.DoesNotContain("ChatTextPrefab(Clone)", output);
    }

    [Fact]
    public void KillLineFlashesAndFadesWhileTheWindowIsClosedAndTheKilledRowFades()
    {
        // A CPU hunter shoots the player dead at its spawn, while the CPU prop lives on.
        string output = HostRun.Run(ToRound + "wait 19; show; wait 1.9; show; wait 1; show; tap StatsButton; show", null, "--set", AsProp);

        string[] shows = HostRun.Shows(output);
        // At 19 s the kill line flashes, at 20.9 s it is fading, at 21.9 s it is gone, and the
        // dead player's stats row is dimmed to 0.25.
        Assert.Contains("text: <color=#FD3F13>quickcat21</color> killed <color=#00C0FF>Player</color>" + Flash + "\n", shows[1]);
        Assert.Matches(@"killed <color=#00C0FF>Player</color>  \[FlashText\(Clone\)/Text\] \(faded 0\.\d\d\)", shows[2]);
        Assert.DoesNotContain("killed", shows[3]);
        Assert.Contains("text: Player  [PropPlayer1/NameRenderer] (faded 0.25)", shows[4]);
    }

    [Fact]
    public void LinesArrivingWhileTheWindowIsOpenDoNotFlashAndClosedOnesWaitForTheWindow()
    {
        // At the hunt's start a hold is refused; one refusal arrives while the window is closed,
        // then two while it is open.
        string output = HostRun.Run(ToHunt + "hold 640,200 0.5; show; tap ChatButton; show; hold 640,200 0.5; wait 0.5; hold 640,200 0.5; show", null, "--set", AsProp);

        string[] shows = HostRun.Shows(output);
        Assert.Contains("text: You can't do that yet" + Flash, shows[1]);
        Assert.DoesNotContain("FlashText", shows[2]);
        Assert.Contains("text: You can't do that yet" + Sent, shows[2]);
        // Splitting on the line yields one more piece than matches: three refusals, including the
        // one that arrived while the window was closed.
        Assert.Equal(3, shows[3].Split("You can't do that yet" + Sent).Length - 1);
        Assert.DoesNotContain("FlashText", shows[3]);
    }

    [Fact]
    public void StatsButtonListsBothTeamsAndItsCloseButtonClosesTheList()
    {
        string output = HostRun.Run(ToRound + "tap StatsButton; show; tap CloseButton; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("text: Player  [HunterPlayer1/NameRenderer]\n", shows[1]);
        Assert.Contains("text: dancingcat10  [HunterPlayer2/NameRenderer]", shows[1]);
        Assert.Contains("text: quickcat21  [PropPlayer1/NameRenderer]", shows[1]);
        Assert.Contains("text: yelloweagle74  [PropPlayer2/NameRenderer]", shows[1]);
        Assert.Contains("text: 100%  [HunterPlayer1/AccuracyRenderer]", shows[1]);
        Assert.DoesNotContain("PropPlayer3", shows[1]);
        Assert.DoesNotContain("addCPUPlayers", shows[1]);
        // After Close, no name row remains and the HUD's StatsButton is back.
        Assert.DoesNotContain("NameRenderer", shows[2]);
        Assert.Contains("button: StatsButton", shows[2]);
    }

    [Fact]
    public void ListCloseButtonDoesNothingInTheLobby()
    {
        // In the lobby, the list stays open after its close button is tapped.
        string output = HostRun.Run(ToLobby + "tap PlayerListHandler/Holder/CloseButton; show");

        Assert.Contains("text: Player  [HunterPlayer1/NameRenderer]", output);
        Assert.Contains("button: LobbyStartGameButton", output);
    }

    [Fact]
    public void FoldButtonFoldsAndUnfoldsTheGameButtons()
    {
        string output = HostRun.Run(ToRound + "tap FoldButton; wait 0.5; show; tap FoldButton; wait 0.5; show; tap ChatButton; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("button: FoldButton", shows[1]);
        Assert.DoesNotContain("button: SettingsButton", shows[1]);
        Assert.DoesNotContain("button: ChatButton", shows[1]);
        Assert.DoesNotContain("button: StatsButton", shows[1]);
        // Unfolded, the four buttons come back in this order.
        Assert.Contains("button: SettingsButton\nbutton: StatsButton\nbutton: ChatButton\nbutton: FoldButton", shows[2]);
        Assert.Contains("button: Input", shows[3]);
    }

    [Fact]
    public void SettingsInAMatchShowTheSlidersAndQuitLeavesForTheMenu()
    {
        string prefs = Path.GetTempFileName();

        // A 100 px left drag sets music to 54, saved as 0.54; the settings button toggles the
        // panel, quit asks first, and OK returns to the menu.
        string output = HostRun.Run(ToRound + "tap SettingsButton; drag MusicSlider/SliderBarButton -100 0 0.2; show; tap SettingsButton; show; tap SettingsButton; tap QuitGameButton; show; tap GreenButton; wait 2; show", prefs);

        string[] shows = HostRun.Shows(output);
        Assert.Contains("text: 54  [MusicSlider/ValueTextMesh]", shows[1]);
        Assert.Contains("text: 10  [FXSlider/ValueTextMesh]", shows[1]);
        Assert.DoesNotContain("SliderBarButton", shows[2]);
        Assert.Contains("text: Exit game?", shows[3]);
        Assert.Contains("MusicVolume 0.54", File.ReadAllText(prefs));
        Assert.Contains("scene: Menu", shows[4]);
    }

    [Fact]
    public void FXSliderAndShadowsCheckBoxSaveTheirPrefsAndSwitchTheLevelsShadows()
    {
        string prefs = Path.GetTempFileName();
        // Seeds the FPS check as already done, so this run's round does not measure it.
        File.WriteAllText(prefs, "i CheckedFPS 1\n");

        string output = HostRun.Run(ToRound + "tap SettingsButton; drag FXSlider/SliderBarButton -60 0 0.2; show; tap ShadowsCheckBox; show", prefs);

        string[] shows = HostRun.Shows(output);
        Assert.Contains("text: 7  [FXSlider/ValueTextMesh]", shows[1]);
        Assert.Contains("button: ShadowsCheckBox showing CheckedSprite", shows[1]);
        Assert.Contains("light: shadows Soft", shows[1]);
        Assert.Contains("button: ShadowsCheckBox showing UncheckedSprite", shows[2]);
        Assert.Contains("light: shadows None", shows[2]);
        // Both prefs are written in this order, with the 7 saved as 0.7.
        Assert.Contains("f Particles 0.7\ni Shadows 0", File.ReadAllText(prefs));
    }

    [Fact]
    public void FirstRoundMeasuresTheFPSOnceAndKeepsShadowsOnAboveTheMinimum()
    {
        string prefs = Path.GetTempFileName();

        // Runs 10 s into the first round, long enough for the one FPS measurement to finish and be
        // saved.
        string first = HostRun.Run(ToRound + "show; wait 10", prefs);
        string saved = File.ReadAllText(prefs);
        string next = HostRun.Run(ToRound + "show", prefs);

        Assert.Contains("light: shadows Soft", HostRun.Shows(first)[1]);
        Assert.Contains("i CheckedFPS 1", saved);
        Assert.Contains("light: shadows None", HostRun.Shows(next)[1]);
    }

    [Fact]
    public void LobbyCloseButtonAsksToExitCancelStaysAndOkLeaves()
    {
        // Cancel keeps the lobby of the Summerville level; after the second tap, OK leaves for the
        // menu.
        string output = HostRun.Run(ToLobby + "tap LobbyCloseButton; show; tap GreyButton; wait 1; show; tap LobbyCloseButton; tap GreenButton; wait 2; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("text: Exit game?", shows[1]);
        Assert.Contains("text: OK  [Holder/GreenButtonText]", shows[1]);
        Assert.Contains("text: Cancel  [Holder/GreyButtonText]", shows[1]);
        Assert.DoesNotContain("Exit game?", shows[2]);
        Assert.Contains("scene: Summerville", shows[2]);
        Assert.Contains("button: LobbyStartGameButton", shows[2]);
        Assert.Contains("scene: Menu", shows[3]);
    }
}
