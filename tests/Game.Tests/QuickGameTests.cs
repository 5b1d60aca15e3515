/*
 * Drives the game through scripted taps and waits via HostRun and checks the text that each "show"
 * prints for the quick-game flow: map picker, loading screen, room creation, filling the lobby,
 * the early-start countdown and leaving. Each test launches its own run, so no state carries
 * between tests. HostRun.Shows is indexed from 1, so index 0 holds whatever came before the first
 * show and shows[n] is the n-th show.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class QuickGameTests
{
    /// <summary>
    /// Opens the map picker and picks Summerville, which reaches the lobby. The trailing "; " lets
    /// a test append more commands straight after it.
    /// </summary>
    private const string ToLobby = "wait 1; tap StartButton; tap SummervilleLevelButton; ";

    [Fact]
    public void MapPickerOpensClosesAndLoadsTheMapThroughTheLoadingScreen()
    {
        // The picker is opened, closed, then opened again before a map is picked. The 0.1 s wait
        // catches the loading screen before the map has loaded.
        string output = HostRun.Run("wait 1; tap StartButton; show; tap LevelSelectHandler/Holder/CloseButton; show; tap StartButton; tap SummervilleLevelButton; wait 0.1; show; wait 2; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("button: SummervilleLevelButton", shows[1]);
        Assert.DoesNotContain("SummervilleLevelButton", shows[2]);
        Assert.Contains("scene: LoadingScreen", shows[3]);
        Assert.Matches(@"text: \d+%", shows[3]);
        Assert.Contains("scene: Summerville", shows[4]);
    }

    [Fact]
    public void QuickGameCreatesAPublicRoomOnThatMapAndListsThePlayer()
    {
        string output = HostRun.Run(ToLobby + "wait 3; show");

        // A fresh quick game is the only player in a room of capacity 10, so the count reads 1/10
        // and the room stays open.
        Assert.Matches(@"room: \S+ 1/10 open name=Generated Room duration=3 gameState=Lobby private=False map=Summerville", output);
        Assert.Contains("text: Player  [HunterPlayer1/NameRenderer]", output);
    }

    [Fact]
    public void PlayerWhoFillsTheRoomStaysAndTheFullRoomStartsByItself()
    {
        // Setting DefaultPlayerAmount=1 makes the lone player fill the room. The room should then
        // close and move to GameStarting without a "room is full" message.
        string output = HostRun.Run(ToLobby + "wait 8; show", null, "--set", "DefaultPlayerAmount=1");

        Assert.Matches(@"room: \S+ 1/1 closed .*gameState=GameStarting ", output);
        Assert.DoesNotContain("The room is full", output);
    }

    [Fact]
    public void CpuPlayersFillTheLobbyInBalancedTeams()
    {
        string output = HostRun.Run(ToLobby + "wait 30; show");

        string show = HostRun.Shows(output)[1];
        // After 30 s the lobby should hold 5 hunters and 5 props, matched by their NameRenderer
        // paths.
        Assert.Equal(5, Regex.Matches(show, @"text: \S+  \[HunterPlayer\d/NameRenderer\]").Count);
        Assert.Equal(5, Regex.Matches(show, @"text: \S+  \[PropPlayer\d/NameRenderer\]").Count);
        Assert.Equal(9, Regex.Matches(show, @"flag: country_flag_\w+").Count);
    }

    [Fact]
    public void EarlyStartAsksThenCountsDownClosesTheRoomAndSpawnsEveryActor()
    {
        // The first LobbyStartGameButton tap brings up the confirmation, and GreyButton dismisses
        // it. The second tap is confirmed with GreenButton, then the countdown is shown after 1 s
        // and the spawned avatars 5 s later.
        string output = HostRun.Run(ToLobby + "wait 8; tap LobbyStartGameButton; show; tap GreyButton; show; tap LobbyStartGameButton; tap GreenButton; wait 1; show; wait 5; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("text: There's room for more players!\\nDo you really want to start the game?", shows[1]);
        Assert.DoesNotContain("There's room", shows[2]);
        Assert.Matches(@"text: STARTING IN \d", shows[3]);
        Assert.Contains(" closed ", shows[3]);
        // Only lines starting "avatar: " count, so exactly 4 actors must spawn.
        string[] avatars = shows[4].Split('\n').Where(line => line.StartsWith("avatar: ")).ToArray();
        Assert.Equal(4, avatars.Length);
        Assert.Contains(avatars, line => line.StartsWith("avatar: Player at (-8.0, ") && line.EndsWith(" -12.0) hunter"));
        // Each avatar line must end either as a hunter at z -12.0 or as a prop.
        Assert.All(avatars, line => Assert.Matches(@"(-12\.0\) hunter|\) prop)$", line));
    }

    [Fact]
    public void LeavingDisconnectsBackToTheMenuAndTheNextGameGetsAFreshRoom()
    {
        // "back" asks "Exit game?" and GreenButton confirms it. After returning to the menu, the
        // same map is picked again so the new room can be compared with the first one.
        string output = HostRun.Run(ToLobby + "wait 5; show; back; show; tap GreenButton; wait 3; show; tap StartButton; tap SummervilleLevelButton; wait 5; show");

        string[] shows = HostRun.Shows(output);
        // Keeps the first room's id so the later show can prove that the next game got a different
        // room.
        string firstRoom = Regex.Match(shows[1], @"room: (\S+)").Groups[1].Value;
        Assert.Contains("text: Exit game?", shows[2]);
        Assert.Contains("scene: Menu", shows[3]);
        Assert.Contains("text: CONNECTED (EU)", shows[3]);
        Assert.Matches(@"room: \S+ 1/10 open", shows[4]);
        Assert.DoesNotContain(firstRoom, shows[4]);
        Assert.DoesNotContain("quickcat21", shows[4]);
    }
}
