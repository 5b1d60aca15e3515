using System.Linq;
using Xunit;
using static HostRun;

public class RoundTests
{
    // After the early start is confirmed: a 3 s countdown, then the hunters' 15 s wait.
    // The hunt is on; the two CPU props hide as the Bench at (10, 0, 6) and the Crate at (-6, 0, 6).
    private const string ToHunt = ToRound + "wait 19; ";

    /// <summary>The avatar line (with its health line) of the avatar standing at the position given, e.g. "(-6.0, 1.0, 6.0)".</summary>
    private static string Avatar(string show, string at)
    {
        string[] lines = show.Split('\n');
        int i = System.Array.FindIndex(lines, line => line.StartsWith("avatar: ") && line.Contains(" at " + at + " "));
        return i < 0 ? "" : lines[i] + "\n" + lines[i + 1];
    }

    [Fact]
    public void HunterWaitsWhileThePropsMoveThenTheRoundTimerRunsAndTheHunterMoves()
    {
        string output = HostRun.Run(ToRound + "wait 3.1; show; wait 1; drag LeftJoystick 0 120 1; show; wait 13; show; drag LeftJoystick 0 120 1; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("<size=3.5>Please wait 14 seconds</size>  [Holder/TextObject]", shows[1]);
        Assert.Contains("<size=3.5>Please wait 12 seconds</size>  [Holder/TextObject]", shows[2]);
        Assert.Contains("avatar: Player at (-8.0, 1.0, -12.0) hunter", shows[2]);
        string[] propsBefore = shows[1].Split('\n').Where(line => line.EndsWith(") prop")).ToArray();
        string[] propsAfter = shows[2].Split('\n').Where(line => line.EndsWith(") prop")).ToArray();
        Assert.Equal(2, propsAfter.Length);
        Assert.Empty(propsBefore.Intersect(propsAfter));
        Assert.DoesNotContain("Please wait", shows[3]);
        Assert.Contains("text: 2:59  [TimePanel/TimeTextMesh]", shows[3]);
        Assert.Contains("text: 2:58  [TimePanel/TimeTextMesh]", shows[4]);
        Assert.Contains("avatar: Player at (-18.0, 1.0, 6.0) hunter", shows[4]);
    }

    [Fact]
    public void LeftJoystickMovesTheAvatarAndRightJoystickTurnsIt()
    {
        string output = HostRun.Run(ToHunt + "show; drag LeftJoystick 0 120 0.5; show; drag RightJoystick 120 0 0.5; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("avatar: Player at (-8.0, 1.0, -12.0) hunter\n  health 100, facing 0\n", shows[1]);
        Assert.Contains("avatar: Player at (-13.0, 1.0, -2.7) hunter\n  health 100, facing 330\n", shows[2]);
        Assert.Contains("avatar: Player at (-13.0, 1.0, -2.7) hunter\n  health 100, facing 60\n", shows[3]);
    }

    [Fact]
    public void HunterShootsADisguisedPropOutOfItsShapeThenKillsIt()
    {
        // From north-east of the Crate, facing it: the first shot hits the disguise, the survivor
        // hides again in the Barrel beyond it, which the second shot hits after a small turn.
        string output = HostRun.Run(ToHunt + "drag LeftJoystick 93 75 1.35; drag RightJoystick -97 -26 0.3; show; hold ActionButton 0.3; show; drag RightJoystick -120 -10 0.3; hold ActionButton 0.3; show; wait 1; tap StatsButton; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("health 100, facing 0, disguised as Crate", Avatar(shows[1], "(-6.0, 1.0, 6.0)"));
        Assert.Contains("health 50, facing 0, disguised as Barrel", Avatar(shows[2], "(-10.0, 1.0, 6.0)"));
        Assert.Contains("prop: Crate at (-6.0, 0.0, 6.0)", shows[2]);
        Assert.Contains("health 0, facing 0", Avatar(shows[3], "(-9.0, 1.0, 7.0)"));
        Assert.Contains("text: <color=#00C0FF>Player</color> killed <color=#FD3F13>yelloweagle74</color>" + Flash, shows[3]);
        Assert.Contains("text: 1  [HunterPlayer1/KillsRenderer]", shows[4]);
        Assert.Contains("text: 100%  [HunterPlayer1/AccuracyRenderer]", shows[4]);
    }

    [Fact]
    public void LandmineIsThrownArmsAndBlowsUpWhenTheHunterReachesItHurtingThoseInRange()
    {
        // Aimed at the ground ahead on the right, then walked onto once armed: the hunter is at its
        // centre, the Crate prop within the outer radius (it hides again, in the Bench beside it),
        // the Bench prop's disguise at its edge.
        string output = HostRun.Run(ToHunt + "hold 880,420 1; wait 1; show; wait 4; drag LeftJoystick 109 50 1.2; show");

        string[] shows = HostRun.Shows(output);
        Assert.Single(shows[1].Split('\n'), line => line.StartsWith("landmine: "));
        Assert.Contains("text: 2  [MinesPanel/MinesAmountTextMesh]", shows[1]);
        Assert.DoesNotContain("landmine: ", shows[2]);
        Assert.Contains("health 0, facing 35", Avatar(shows[2], "(0.1, 0.8, -0.6)"));
        Assert.Contains("text: <color=#00C0FF>Player</color> has committed suicide" + Flash, shows[2]);
        Assert.Contains("health 74, facing 0, disguised as Bench", Avatar(shows[2], "(-2.0, 1.0, 6.0)"));
        Assert.Contains("avatar: quickcat21 at (8.6, 1.0, 7.1) prop\n  health 87,", shows[2]);
    }

    [Fact]
    public void PropTakesTheNearestPropsShapeAndChangesBackButNotWithinASecond()
    {
        string output = HostRun.Run(ToRound + "wait 4; drag LeftJoystick 75 66 0.1; wait 1; show; tap ActionButton; show; wait 5; show; tap ActionButton; tap ActionButton; show", null, "--set", AsProp);

        string[] shows = HostRun.Shows(output);
        Assert.Contains("button: ActionButton showing Crate gradient 0.00", shows[1]);
        Assert.Contains("avatar: Player at (-7.4, 1.0, 2.6) prop", shows[1]);
        Assert.Contains("prop: Crate at (-6.0, 0.0, 6.0)", shows[1]);
        Assert.Contains("health 100, facing 0, disguised as Crate", Avatar(shows[2], "(-6.0, 1.0, 6.0)"));
        Assert.Contains("camera: follows PlayerSurvivor(Clone)", shows[2]);
        Assert.DoesNotContain("prop: Crate at (-6.0, 0.0, 6.0)", shows[2]);
        Assert.Contains("button: ActionButton gradient 0.20", shows[3]);
        Assert.Contains("avatar: Player at (-5.0, 1.0, 7.0) prop\n  health 100, facing 0\n", shows[4]);
        Assert.Contains("prop: Crate at (-6.0, 0.0, 6.0)", shows[4]);
        Assert.Contains("text: You can't do that yet" + Flash, shows[4]);
    }

    [Fact]
    public void ShotDamageFallsOffBeyondCloseRangeAndAShotIntoAPlainPropCountsAsAMiss()
    {
        // From the spawn, 16.5 away: the first shot hits the Crate disguise, the second the Crate
        // itself once the prop has left it for the Barrel beside it.
        string output = HostRun.Run(ToHunt + "drag RightJoystick 59 81 1; hold ActionButton 0.3; show; hold ActionButton 0.3; wait 1; tap StatsButton; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("avatar: PlayerSurvivor(Clone) at (-10.0, 1.0, 6.0) prop\n  health 67, facing 0, disguised as Barrel\n", shows[1]);
        Assert.Contains("avatar: PlayerSurvivor(Clone) at (-10.0, 1.0, 6.0) prop\n  health 67, facing 0, disguised as Barrel\n", shows[2]);
        Assert.Contains("text: 50%  [HunterPlayer1/AccuracyRenderer]", shows[2]);
    }

    [Fact]
    public void LandmineNeedsAFarEnoughAimIsHarmlessUntilArmedAndRunsOutAfterThree()
    {
        // Aimed at the hunter's feet, then two mines to the sides and one ahead that the hunter
        // walks over before it arms; a fourth is not thrown.
        string output = HostRun.Run(ToHunt + "hold 620,340 1; show; hold 400,360 1; hold 880,360 1; hold 720,480 1; wait 1.5; drag LeftJoystick 60 104 0.9; hold 720,480 1; wait 1; show");

        string[] shows = HostRun.Shows(output);
        Assert.Contains("text: Throw further!" + Flash, shows[1]);
        Assert.DoesNotContain("landmine: ", shows[1]);
        Assert.Equal(3, shows[2].Split('\n').Count(line => line.StartsWith("landmine: ")));
        Assert.Contains("text: 0  [MinesPanel/MinesAmountTextMesh]", shows[2]);
        Assert.Contains("landmine: Landmine(Clone) at (-9.0, 0.3, 0.2)", shows[2]);
        Assert.Contains("avatar: Player at (-8.1, 1.0, 6.7) hunter\n  health 100, facing 0\n", shows[2]);
    }

    [Fact]
    public void DisguiseDropsWhenTheCreditRunsOutAndTheNextWaitsForCreditAChosenChangeLeavesThePropWhereItStood()
    {
        string output = HostRun.Run(ToRound + "wait 4; drag LeftJoystick 75 66 0.1; wait 1; tap ActionButton; wait 26; show; tap ActionButton; show; wait 3; tap ActionButton; show; drag LeftJoystick 0 60 0.3; wait 1; tap ActionButton; show", null, "--set", AsProp);

        string[] shows = HostRun.Shows(output);
        Assert.Contains("avatar: Player at (-5.0, 1.0, 7.0) prop\n  health 100, facing 0\n", shows[1]);
        Assert.Contains("prop: Crate at (-6.0, 0.0, 6.0)", shows[1]);
        Assert.Contains("button: ActionButton showing Crate gradient 0.92", shows[1]);
        Assert.Contains("text: Your time credit is too low" + Flash, shows[2]);
        Assert.Contains("avatar: Player at (-5.0, 1.0, 7.0) prop", shows[2]);
        Assert.Contains("camera: follows PlayerSurvivor(Clone)", shows[3]);
        Assert.Contains("button: ActionButton gradient 0.67", shows[3]);
        Assert.Contains("avatar: Player at (-7.7, 1.0, 12.3) prop", shows[4]);
        Assert.Contains("prop: Crate at (-8.7, 0.0, 11.3)", shows[4]);
    }
}
