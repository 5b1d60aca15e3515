using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class EndRoundTests
{
    // After the early start is confirmed: a 3 s countdown, the hunters' 15 s wait, the 3-minute
    // round, 2 s before the end screen, 10 s of end screen, then the 10 s restart window.
    private const string ToLobby = "wait 1; tap StartButton; tap SummervilleLevelButton; wait 8; ";
    private const string ToRound = ToLobby + "tap LobbyStartGameButton; tap GreenButton; ";
    private const string ToEndScreen = ToRound + "wait 203; ";
    private const string ToRestart = ToRound + "wait 213; ";

    private static string[] Avatars(string show)
    {
        return show.Split('\n').Where(line => line.StartsWith("avatar: ")).ToArray();
    }

    [Fact]
    public void PropsWinWhenTheRoundTimerRunsOut()
    {
        string output = HostRun.Run(ToRound + "wait 197; show; wait 2; show; wait 2; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("gameState=Game ", shows[1]);
        Assert.Contains(Avatars(shows[1]), line => line.EndsWith(" prop"));
        Assert.Contains("gameState=GameEnding ", shows[2]);
        Assert.Contains("gameState=GameEnd ", shows[3]);
        Assert.Empty(Avatars(shows[3]));
        Assert.Matches(@"text: Resuming in \d  \[EndGameHolder/EndGameResumingText\]", shows[3]);
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void EndScreenListsEachActorsLifetimeStatsAndATapOnARowOpensItsKillsAndDeaths()
    {
        string output = HostRun.Run(ToEndScreen + "show; tap HunterPlayer1/WrapperButton; show");

        string[] shows = HostRun.Shows(output);
        Assert.Equal(4, Regex.Matches(shows[1], @"text: \S+  \[(Hunter|Prop)Player\d/NameRenderer\]").Count);
        Assert.Contains("text: Player  [HunterPlayer1/NameRenderer]", shows[1]);
        Assert.Contains("text: 1  [HunterPlayer1/GamesPlayedRenderer]", shows[1]);
        Assert.Matches(@"text: 3:\d\d  \[HunterPlayer1/TimePlayedRenderer\]", shows[1]);
        Assert.Matches(@"text: \d+  \[HunterPlayer1/KillsRenderer\]", shows[1]);
        Assert.Matches(@"text: \d+%  \[HunterPlayer1/AccuracyRenderer\]", shows[1]);
        Assert.Contains("text: 1  [PropPlayer1/GamesPlayedRenderer]", shows[1]);
        Assert.Matches(@"text: \d:\d\d  \[PropPlayer1/TimePlayedRenderer\]", shows[1]);
        Assert.Matches(@"text: \d+m  \[PropPlayer1/DistanceTraveledRenderer\]", shows[1]);
        Assert.Matches(@"text: \d:\d\d  \[PropPlayer1/TimeAliveRenderer\]", shows[1]);
        Assert.DoesNotContain("Killed by:", shows[1]);
        Assert.Matches(@"text: \S*Killed:\S* .*\\n\S*Killed by:\S* .*  \[TextWrapper/Text\]", shows[2]);
    }

    [Fact]
    public void RestartSwapsTheTeamsAndStartsTheNextRoundOnceEveryoneIsReady()
    {
        string output = HostRun.Run(ToRestart + "show; tap LobbyStartGameButton; show; wait 1; show; wait 5; show");

        string[] shows = HostRun.Shows(output);
        Assert.Matches(@"room: \S+ 1/10 closed .*gameState=GameRestart ", shows[1]);
        Assert.Contains("text: Player  [PropPlayer1/NameRenderer]", shows[1]);
        Assert.Contains("text: START  [LobbyHolder/LobbyStartGameButtonText]", shows[1]);
        Assert.Contains("button: LobbyStartGameButton\n", shows[1]);
        Assert.Contains("text: Waiting...  [LobbyHolder/LobbyStartGameButtonText]", shows[2]);
        Assert.Contains("button: LobbyStartGameButton (inactive)", shows[2]);
        Assert.Contains("gameState=LobbyStarting ", shows[3]);
        Assert.Contains("gameState=GameStarting ", shows[4]);
        Assert.Contains(Avatars(shows[4]), line => line.StartsWith("avatar: Player at ") && line.EndsWith(" prop"));
    }

    [Fact]
    public void RestartWindowEndingWithNobodyReadyGoesBackToAnOpenLobby()
    {
        string output = HostRun.Run(ToRestart + "wait 10; show");

        string show = HostRun.Shows(output)[1];
        Assert.Matches(@"room: \S+ 1/10 open .*gameState=Lobby ", show);
        Assert.Contains("text: START  [LobbyHolder/LobbyStartGameButtonText]", show);
        Assert.Empty(Avatars(show));
    }

    [Fact]
    public void StatsAreSavedAfterEachRoundAndShownInTheOwnRowOnTheNextLaunch()
    {
        string prefs = Path.GetTempFileName();

        HostRun.Run(ToEndScreen, prefs);
        string saved = File.ReadAllText(prefs);
        string second = HostRun.Run(ToLobby + "wait 3; show; tap LobbyStartGameButton; tap GreenButton; wait 203", prefs);

        Assert.Contains("i GamesPlayed 1\n", saved);
        Assert.Contains("i SecondsPlayed 180\n", saved);
        Assert.Contains("i hunter_gamesPlayed 1\n", saved);
        Assert.Matches(@"i hunter_secondsPlayed 1\d\d\n", saved);
        Assert.All(System.Enum.GetNames(typeof(PlayerStat)), name => Assert.Contains("i " + name + " ", saved));
        string lobby = HostRun.Shows(second)[1];
        Assert.Contains("text: 1  [HunterPlayer1/GamesPlayedRenderer]", lobby);
        Assert.Matches(@"text: 3:\d\d  \[HunterPlayer1/TimePlayedRenderer\]", lobby);
        Assert.Contains("i GamesPlayed 2\n", File.ReadAllText(prefs));
        Assert.Contains("i SecondsPlayed 360\n", File.ReadAllText(prefs));
        Assert.Contains("i hunter_gamesPlayed 2\n", File.ReadAllText(prefs));
    }

    [Fact]
    public void PropTutorialShowsOnTheFirstRoundAsAPropFadesAndIsNotShownAgain()
    {
        string prefs = Path.GetTempFileName();

        string first = HostRun.Run(ToRound + "wait 4; show; wait 10; show", prefs, "--set", "DEBUG_START_AS_PROP=true");
        string second = HostRun.Run(ToRound + "wait 4; show", prefs, "--set", "DEBUG_START_AS_PROP=true");

        string[] shows = HostRun.Shows(first);
        Assert.Contains("text: Prop tutorial  [PropTopTutorialHolder/Text]", shows[1]);
        Assert.Contains("text: Prop tutorial  [PropBottomTutorialHolder/Text]", shows[1]);
        Assert.DoesNotContain("Prop tutorial", shows[2]);
        Assert.Contains("i SeenPropTutorial 1\n", File.ReadAllText(prefs));
        Assert.Contains(Avatars(HostRun.Shows(second)[1]), line => line.StartsWith("avatar: Player at ") && line.EndsWith(" prop"));
        Assert.DoesNotContain("Prop tutorial", second);
    }

    [Fact]
    public void HuntersNeverSeeThePropTutorial()
    {
        string output = HostRun.Run(ToRound + "wait 4; show");

        Assert.Contains("avatar: Player at (-8.0, ", output);
        Assert.DoesNotContain("Prop tutorial", output);
    }
}
