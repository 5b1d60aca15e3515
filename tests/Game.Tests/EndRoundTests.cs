/*
 * Scripts whole rounds against CPU players and checks how they end: CPU props hiding, and CPU
 * hunters spotting, chasing and shooting. It also covers hunters winning on the last kill, props
 * winning on time, spectating after death, the end screen's stats, the restart window, and saved
 * stats and tutorial flags. The scripts build on HostRun's ToRound, ToLobby, BehindTheCrate and
 * AsProp, adding waits timed from the round schedule below. Several tests shorten the round
 * through --set with OneMinuteRound.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static HostRun;

public class EndRoundTests
{
    // After the early start is confirmed: a 3 s countdown, the hunters' 15 s wait, a one-minute
    // round that the props win on time (the CPU hunter kills one CPU prop, the other outlives it),
    // 2 s before the end screen, 10 s of end screen, then the 10 s restart window.
    private const string OneMinuteRound = "DefaultDuration=1";
    /// <summary>
    /// 3 + 15 + 60 + 2 = 80 s puts the end screen up, so 83 s is 3 s into it.
    /// </summary>
    private const string ToEndScreen = ToRound + "wait 83; ";
    /// <summary>
    /// 80 + 10 = 90 s opens the restart window, so 93 s is 3 s into its 10 s; the restart tests
    /// count on it closing at 100 s.
    /// </summary>
    private const string ToRestart = ToRound + "wait 93; ";

    // As a prop: to the Crate at (6, 0, 6) beside the Bench a CPU prop hides as, or to the far
    // Barrel at (-10, 0, 6), and into its shape; self-destructing is allowed 10 s into the hunt.
    private const string HideByTheBench = ToRound + "wait 4; drag LeftJoystick 119 -14 0.75; wait 1; tap ActionButton; wait 22.5; ";
    /// <summary>
    /// 4 + 0.2 + 1 + 23 = 28.2 s, likewise past the 28 s mark.
    /// </summary>
    private const string HideFarAway = ToRound + "wait 4; drag LeftJoystick 24 118 0.2; wait 1; tap ActionButton; wait 23; ";
    private const string SelfDestruct = "hold 640,200 3.5; ";

    /// <summary>
    /// Keeps only the avatar lines; the indented health lines under them start with spaces and drop
    /// out, so each entry ends with its team.
    /// </summary>
    private static string[] Avatars(string show)
    {
        return show.Split('\n').Where(line => line.StartsWith("avatar: ")).ToArray();
    }

    [Fact]
    public void CpuPropsWanderThenHideInThePropsNearTheHunters()
    {
        // Shows at 3.5, 5.5 and 15.5 s: two while the CPU props wander, then one with them hidden
        // before the hunters are let go at 18 s.
        string output = HostRun.Run(ToRound + "wait 3.5; show; wait 2; show; wait 10; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("avatar: quickcat21 at (-5.6, 1.0, 0.2) prop", shows[1]);
        Assert.Contains("avatar: yelloweagle74 at (-4.2, 1.0, 2.4) prop", shows[1]);
        Assert.Contains("avatar: quickcat21 at (28.1, 1.0, 3.4) prop", shows[2]);
        Assert.Contains("avatar: yelloweagle74 at (-6.6, 1.0, 36.2) prop", shows[2]);
        Assert.Contains("avatar: PlayerSurvivor(Clone) at (10.0, 1.0, 6.0) prop\n  health 100, facing 0, disguised as Bench\n", shows[3]);
        Assert.Contains("avatar: PlayerSurvivor(Clone) at (-6.0, 1.0, 6.0) prop\n  health 100, facing 0, disguised as Crate\n", shows[3]);
        // A prop taken as a disguise is no longer listed where it stood.
        Assert.DoesNotContain("prop: Bench at (10.0, 0.0, 6.0)", shows[3]);
        Assert.DoesNotContain("prop: Crate at (-6.0, 0.0, 6.0)", shows[3]);
    }

    [Fact]
    public void CpuPropsStillHideWhenTheyLookAtABenchOfTwoColliders()
    {
        // Each Bench is two boxes on its one object, within sight of the CPU props as they choose.
        string output = HostRun.Run(ToRound + "wait 16; show");

        Assert.DoesNotContain("[exception]", output);
        // Both CPU props must end up disguised, and nothing may throw while they choose.
        Assert.Equal(2, Regex.Matches(HostRun.Shows(output)[1], @"\) prop\n  health 100, facing 0, disguised as ").Count);
    }

    [Fact]
    public void CpuHuntersDoNotSeeAPropStandingBehindAProp()
    {
        // Behind the Crate, out of sight from both hunters' spawns: a second after they are let
        // go, they still wait there to patrol instead of running at the player.
        string output = HostRun.Run(BehindTheCrate + "wait 15; show", null, "--set", AsProp);

        string show = HostRun.Shows(output)[1];
        Assert.Contains("gameState=Game ", show);
        Assert.Contains("avatar: Player at (-6.0, 1.0, 9.3) prop", show);
        // Both hunters are still at their spawn points, where the next test finds dancingcat10
        // before the hunt.
        Assert.Contains("avatar: quickcat21 at (-8.0, 1.0, -12.0) hunter", show);
        Assert.Contains("avatar: dancingcat10 at (-4.0, 1.0, -12.0) hunter", show);
    }

    [Fact]
    public void CpuHunterWaitsThenPatrolsChasesAPropItSeesAndShootsIt()
    {
        // Shows at 17 s (still waiting), 27 s (patrolling), 45 s and 46 s, then at 47 s with the
        // stats list open.
        string output = HostRun.Run(ToRound + "wait 17; show; wait 10; show; wait 18; show; wait 1; show; wait 1; tap StatsButton; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("gameState=GameStarting ", shows[1]);
        Assert.Contains("avatar: dancingcat10 at (-4.0, 1.0, -12.0) hunter", shows[1]);
        Assert.Contains("gameState=Game ", shows[2]);
        Assert.Contains("avatar: dancingcat10 at (-22.0, 1.0, -37.5) hunter", shows[2]);
        Assert.Contains("avatar: dancingcat10 at (-15.4, 1.0, 16.8) hunter\n  health 100, facing 159\n", shows[3]);
        Assert.Contains("avatar: PlayerSurvivor(Clone) at (-10.0, 1.0, 6.0) prop\n  health 100, facing 0, disguised as Barrel\n", shows[3]);
        // By 46 s the hunter stands beside the CPU prop and has taken half its health.
        Assert.Contains("avatar: dancingcat10 at (-10.5, 1.0, 7.4) hunter", shows[4]);
        Assert.Contains("avatar: yelloweagle74 at (-9.1, 1.0, 7.0) prop\n  health 50,", shows[4]);
        Assert.Contains("text: dancingcat10  [HunterPlayer2/NameRenderer]", shows[5]);
        // Accuracy must be 1 to 99 percent, so some shots hit and some missed.
        Assert.Matches(@"text: [1-9]\d?%  \[HunterPlayer2/AccuracyRenderer\]", shows[5]);
    }

    [Fact]
    public void CpuHunterStopsBesideAPropStandingInTheOpenAndShootsItDead()
    {
        // Both hunters run at the player, who stands at its spawn, as the hunt begins.
        string output = HostRun.Run(ToRound + "wait 22.5; show; wait 1; show", null, "--set", AsProp);

        string[] shows = HostRun.Shows(output);
        Assert.Contains("avatar: quickcat21 at (-8.0, 1.0, -1.0) hunter", shows[1]);
        // 4.5 s into the hunt, the player's own health panel already reads 50.
        Assert.Contains("text: 50  [HealthPanel/HealthAmountTextMesh]", shows[1]);
        Assert.Contains("text: <color=#FD3F13>quickcat21</color> killed <color=#00C0FF>Player</color>", shows[2]);
    }

    [Fact]
    public void CpuHuntersShootACpuPropDeadAndWinTheRound()
    {
        // After the player, the hunters stop beside the CPU prop and kill it, long before the timer.
        string output = HostRun.Run(ToRound + "wait 41; show", null, "--set", AsProp);

        string show = HostRun.Shows(output)[1];
        Assert.Contains("gameState=GameEnding ", show);
        // The last CPU prop falling to a CPU hunter puts the round into GameEnding.
        Assert.Contains("text: <color=#FD3F13>quickcat21</color> killed <color=#00C0FF>yelloweagle74</color>", show);
    }

    [Fact]
    public void HuntersWinWhenTheLastPropDiesTheAvatarsGoAndTheEndScreenOpens()
    {
        // The player hides by the Bench and blows up beside the CPU prop, killing both props; 2 s
        // later the end screen is up, then the prop row is tapped.
        string output = HostRun.Run(HideByTheBench + SelfDestruct + "show; wait 2; show; tap PropPlayer1/WrapperButton; show", null, "--set", AsProp);

        string[] shows = HostRun.Shows(output);
        Assert.Contains("gameState=GameEnding ", shows[1]);
        Assert.Contains("text: <color=#00C0FF>Player</color> killed <color=#00C0FF>yelloweagle74</color>", shows[1]);
        // Both hunters are untouched and both props are at 0 health.
        Assert.Equal(2, Regex.Matches(shows[1], @"\) hunter\n  health 100,").Count);
        Assert.Equal(2, Regex.Matches(shows[1], @"\) prop\n  health 0,").Count);
        Assert.Contains("gameState=GameEnd ", shows[2]);
        Assert.Empty(Avatars(shows[2]));
        Assert.Contains("text: Resuming in 9  [EndGameHolder/EndGameResumingText]", shows[2]);
        // The prop row lists the player itself and yelloweagle74 as killed, and the player as its
        // own killer.
        Assert.Contains("text: <color=#93de29>Killed:</color> <color=#50f2fc>Player, yelloweagle74</color>\\n<color=#f83b3b>Killed by:</color> <color=#50f2fc>Player</color>  [TextWrapper/Text]", shows[3]);
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void AfterThePlayerDiesEachTapMovesTheCameraToTheNextLiveHunter()
    {
        // A CPU hunter comes up to the player's Barrel and shoots the player before it can blow up.
        string output = HostRun.Run(HideFarAway + "show; tap 640,200; show; tap 640,200; show; tap 640,200; show", null, "--set", AsProp);

        string[] shows = HostRun.Shows(output);
        Assert.Contains("gameState=Game ", shows[1]);
        Assert.Contains("camera: follows PlayerSurvivor(Clone)", shows[1]);
        Assert.Contains("camera: follows quickcat21", shows[2]);
        Assert.Contains("camera: follows dancingcat10", shows[3]);
        Assert.Contains("camera: follows quickcat21", shows[4]);
    }

    [Fact]
    public void SpectatingSkipsDeadHunters()
    {
        // A CPU hunter comes round the Crate to the player, who blows up with it.
        string output = HostRun.Run(BehindTheCrate + "wait 29; " + SelfDestruct + "show; tap 640,200; show; tap 640,200; show", null, "--set", AsProp);

        string[] shows = HostRun.Shows(output);
        Assert.Contains("text: <color=#00C0FF>Player</color> killed <color=#FD3F13>quickcat21</color>", shows[1]);
        // With quickcat21 dead, both taps stay on dancingcat10, the only live hunter.
        Assert.Contains("camera: follows dancingcat10", shows[2]);
        Assert.Contains("camera: follows dancingcat10", shows[3]);
    }

    [Fact]
    public void SpectatingInTheNextRoundPicksOnlyItsPlayers()
    {
        // Dead as a prop in round 1, then as a hunter on its own landmine in round 2.
        string output = HostRun.Run(HideByTheBench + SelfDestruct + "wait 15; tap LobbyStartGameButton; wait 24; hold 720,480 1; wait 5; drag LeftJoystick 60 104 0.9; tap 640,200; show", null, "--set", AsProp);

        string show = HostRun.Shows(output)[1];
        Assert.Contains("text: <color=#00C0FF>Player</color> has committed suicide", show);
        Assert.Contains("camera: follows yelloweagle74", show);
    }

    [Fact]
    public void PropsWinWhenTheRoundTimerRunsOut()
    {
        // With a 60 s round, time runs out at 78 s: shows at 77, 79 and 81 s fall before it, in
        // the 2 s ending and on the end screen.
        string output = HostRun.Run(ToRound + "wait 77; show; wait 2; show; wait 2; show", null, "--set", OneMinuteRound);

        string[] shows = HostRun.Shows(output);
        Assert.Contains("gameState=Game ", shows[1]);
        // At least one prop still has health above zero just before time runs out.
        Assert.Matches(@"\) prop\n  health [1-9]\d*,", shows[1]);
        Assert.Contains("gameState=GameEnding ", shows[2]);
        Assert.Contains("gameState=GameEnd ", shows[3]);
        Assert.Empty(Avatars(shows[3]));
        Assert.Matches(@"text: Resuming in \d  \[EndGameHolder/EndGameResumingText\]", shows[3]);
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void APropThePlayerIsDisguisedAsWhenTheTimeRunsOutIsShownAgainForTheNextRound()
    {
        // A one-minute round of hunters whose shots do no harm, which the player outlives to take
        // the Barrel's shape at its end.
        string output = HostRun.Run(ToRound + "wait 4; drag LeftJoystick 24 118 0.2; wait 70; tap ActionButton; show; wait 16; show", null,
            "--set", AsProp, "--set", OneMinuteRound, "--set", "PlayerHunterFireDamageClose=0", "--set", "PlayerHunterFireDamageFar=0");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("at (-10.0, 1.0, 6.0) prop\n  health 100, facing 0, disguised as Barrel\n", shows[1]);
        Assert.Contains("gameState=GameRestart ", shows[2]);
        // The Barrel the player took is listed at its place again.
        Assert.Contains("prop: Barrel at (-10.0, 0.0, 6.0)", shows[2]);
    }

    [Fact]
    public void EndScreenListsEachActorsLifetimeStatsAndATapOnARowOpensItsKillsAndDeaths()
    {
        string output = HostRun.Run(ToEndScreen + "show; tap HunterPlayer1/WrapperButton; show", null, "--set", OneMinuteRound);

        string[] shows = HostRun.Shows(output);
        // Exactly four name rows, one for each actor across both teams.
        Assert.Equal(4, Regex.Matches(shows[1], @"text: \S+  \[(Hunter|Prop)Player\d/NameRenderer\]").Count);
        Assert.Contains("text: Player  [HunterPlayer1/NameRenderer]", shows[1]);
        Assert.Contains("text: 1  [HunterPlayer1/GamesPlayedRenderer]", shows[1]);
        Assert.Matches(@"text: 1:\d\d  \[HunterPlayer1/TimePlayedRenderer\]", shows[1]);
        Assert.Matches(@"text: \d+  \[HunterPlayer1/KillsRenderer\]", shows[1]);
        Assert.Matches(@"text: \d+%  \[HunterPlayer1/AccuracyRenderer\]", shows[1]);
        Assert.Contains("text: 1  [PropPlayer1/GamesPlayedRenderer]", shows[1]);
        Assert.Matches(@"text: \d:\d\d  \[PropPlayer1/TimePlayedRenderer\]", shows[1]);
        Assert.Matches(@"text: \d+m  \[PropPlayer1/DistanceTraveledRenderer\]", shows[1]);
        Assert.Matches(@"text: \d:\d\d  \[PropPlayer1/TimeAliveRenderer\]", shows[1]);
        // The kills and deaths text only appears once a row is tapped.
        Assert.DoesNotContain("Killed by:", shows[1]);
        Assert.Matches(@"text: \S*Killed:\S* .*\\n\S*Killed by:\S* .*  \[TextWrapper/Text\]", shows[2]);
    }

    [Fact]
    public void RestartSwapsTheTeamsAndStartsTheNextRoundOnceEveryoneIsReady()
    {
        string output = HostRun.Run(ToRestart + "show; tap LobbyStartGameButton; show; wait 1; show; wait 5; show", null, "--set", OneMinuteRound);

        string[] shows = HostRun.Shows(output);
        // In the restart window the room is closed, and the player now sits in the props' rows
        // with its team swapped.
        Assert.Matches(@"room: \S+ 1/10 closed .*gameState=GameRestart ", shows[1]);
        Assert.Contains("text: Player  [PropPlayer1/NameRenderer]", shows[1]);
        Assert.Contains("text: START  [LobbyHolder/LobbyStartGameButtonText]", shows[1]);
        Assert.Contains("button: LobbyStartGameButton\n", shows[1]);
        Assert.Contains("text: Waiting...  [LobbyHolder/LobbyStartGameButtonText]", shows[2]);
        Assert.Contains("button: LobbyStartGameButton (inactive)", shows[2]);
        Assert.Contains("gameState=LobbyStarting ", shows[3]);
        Assert.Contains("gameState=GameStarting ", shows[4]);
        // Entering the next round, the player's avatar is a prop.
        Assert.Contains(Avatars(shows[4]), line => line.StartsWith("avatar: Player at ") && line.EndsWith(" prop"));
    }

    [Fact]
    public void RestartWindowEndingWithNobodyReadyGoesBackToAnOpenLobby()
    {
        // 93 + 10 = 103 s, past the window's close at 100 s, with nobody ready.
        string output = HostRun.Run(ToRestart + "wait 10; show", null, "--set", OneMinuteRound);

        string show = HostRun.Shows(output)[1];
        Assert.Matches(@"room: \S+ 1/10 open .*gameState=Lobby ", show);
        Assert.Contains("text: START  [LobbyHolder/LobbyStartGameButtonText]", show);
        Assert.Empty(Avatars(show));
    }

    [Fact]
    public void ReadyTappedInTheRestartWindowsLastFrameIsIgnoredOnceTheLobbyHasReopened()
    {
        // The ready report comes back from the server in the frame after the window closed.
        string output = HostRun.Run(ToRestart + "wait 6.95; tap LobbyStartGameButton; show; wait 1; show", null, "--set", OneMinuteRound);

        string[] shows = HostRun.Shows(output);
        Assert.Matches(@"room: \S+ 1/10 open .*gameState=Lobby ", shows[1]);
        Assert.Contains("text: Waiting...  [LobbyHolder/LobbyStartGameButtonText]", shows[1]);
        // A second later the late report has been dropped: the lobby is still open and the button
        // reads START again.
        Assert.Matches(@"room: \S+ 1/10 open .*gameState=Lobby ", shows[2]);
        Assert.Contains("text: START  [LobbyHolder/LobbyStartGameButtonText]", shows[2]);
    }

    [Fact]
    public void StatsAreSavedAfterEachRoundAndShownInTheOwnRowOnTheNextLaunch()
    {
        string prefs = Path.GetTempFileName();

        // The first run stops on the end screen, and the stats must already be in the prefs.
        HostRun.Run(ToEndScreen, prefs, "--set", OneMinuteRound);
        string saved = File.ReadAllText(prefs);
        // A second launch on the same prefs shows the lobby, then starts and confirms a round and
        // plays 45 s.
        string second = HostRun.Run(ToLobby + "wait 3; show; tap LobbyStartGameButton; tap GreenButton; wait 45", prefs);

        Assert.Contains("i GamesPlayed 1\n", saved);
        Assert.Contains("i SecondsPlayed 60\n", saved);
        Assert.Contains("i hunter_gamesPlayed 1\n", saved);
        // The hunter total must fall between 70 and 79 s, more than the 60 counted for the round.
        Assert.Matches(@"i hunter_secondsPlayed 7\d\n", saved);
        // Every PlayerStat name must be saved as an int line.
        Assert.All(System.Enum.GetNames(typeof(PlayerStat)), name => Assert.Contains("i " + name + " ", saved));
        string lobby = HostRun.Shows(second)[1];
        Assert.Contains("text: 1  [HunterPlayer1/GamesPlayedRenderer]", lobby);
        Assert.Matches(@"text: 1:\d\d  \[HunterPlayer1/TimePlayedRenderer\]", lobby);
        // Both rounds are now counted: 60 s plus the second round's 20 s gives the 80 below.
        Assert.Contains("i GamesPlayed 2\n", File.ReadAllText(prefs));
        // The hunters win the second round, of three against three, after 20 s.
        Assert.Contains("i SecondsPlayed 80\n", File.ReadAllText(prefs));
        Assert.Contains("i hunter_gamesPlayed 2\n", File.ReadAllText(prefs));
    }

    [Fact]
    public void PropTutorialShowsOnTheFirstRoundAsAPropFadesAndIsNotShownAgain()
    {
        string prefs = Path.GetTempFileName();

        // Shows at 4 s with the tutorial up and at 14 s with it gone; the seen flag lands in the
        // prefs.
        string first = HostRun.Run(ToRound + "wait 4; show; wait 10; show", prefs, "--set", AsProp);
        // A second run on the same prefs is again a prop, yet must not show it.
        string second = HostRun.Run(ToRound + "wait 4; show", prefs, "--set", AsProp);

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

        // A spawn at x = -8 marks the player as a hunter in this default run.
        Assert.Contains("avatar: Player at (-8.0, ", output);
        Assert.DoesNotContain("Prop tutorial", output);
    }
}
