/*
 * Drives the game through scripted runs to check custom games: hosting a private or open room
 * after signing in, sending invites, listing friends' rooms to join, signing out, and refusing
 * entry while offline. Each test hands a script to HostRun.Run, adding a prefs file or --friend
 * and --room arguments where needed. It then reads the printed output, or the pieces HostRun.Shows
 * cuts it into, where index 1 holds the first show.
 */
using System.IO;
using Xunit;

public class CustomGameTests
{
    // The Facebook stand-in's local account.
    private const string Account = "100000000000001";

    [Fact]
    public void HostSignsInAndCreatesThePrivateRoomNamedAfterTheAccount()
    {
        string prefs = Path.GetTempFileName();

        // The four shows land on the ticked box, the sign-in text, the room creation text and, 8 s
        // later, the loaded level.
        string output = HostRun.Run("wait 1; tap NameInput; type Alice; tap CustomGameButton; tap PrivateCheckBox; show; tap HostButton; show; wait 0.5; show; wait 8; show", prefs);
        string[] shows = HostRun.Shows(output);

        Assert.Contains("button: PrivateCheckBox showing CheckedSprite", shows[1]);
        Assert.Contains("text: Logging in to Facebook...", shows[2]);
        Assert.Contains("text: Creating room...", shows[3]);
        // Requires the loading screen to come straight before the level, with no other scene line
        // between the two.
        Assert.Matches(@"\[scene\] LoadingScreen\n((?!\[scene\]).*\n)*\[scene\] Smalltown", output);
        Assert.Contains("room: " + Account + " ", shows[4]);
        Assert.Contains("private=True map=Smalltown", shows[4]);
        Assert.Contains("text: Alice  [HunterPlayer1/NameRenderer]", shows[4]);
        Assert.Contains("[PropPlayer1/NameRenderer]", shows[4]);
        // The typed name must reach the prefs file given to this run.
        Assert.Contains("DisplayName Alice", File.ReadAllText(prefs));
    }

    [Fact]
    public void InviteIsSentOnlyFromOnesOwnPrivateRoom()
    {
        string own = HostRun.Run("wait 1; tap CustomGameButton; tap PrivateCheckBox; tap HostButton; wait 4; tap LobbyInviteFriendsButton");
        string open = HostRun.Run("wait 1; tap CustomGameButton; tap HostButton; wait 4; show");
        // Joins room 1001 of the one friend instead of hosting; that friend plus the player gives
        // the 2/10 asserted below.
        string others = HostRun.Run("wait 1; tap CustomGameButton; tap JoinButton; wait 2; tap FirstFriend/JoinButton; wait 1.5; show", null, "--friend", "1001:Bob:Smith", "--room", "1001");

        Assert.Contains("[facebook] app request ", own);
        // The invite carries region, room and version as JSON, with the room set to the host's
        // account.
        Assert.Contains(" data={\"region\":\"eu\",\"room\":\"" + Account + "\",\"version\":\"" + DefaultSettings.Version + "\"}", own);
        Assert.Contains("private=False", open);
        Assert.DoesNotContain("LobbyInviteFriendsButton", open);
        Assert.Contains("room: 1001 2/10", others);
        Assert.DoesNotContain("LobbyInviteFriendsButton", others);
    }

    [Fact]
    public void JoinListsTheOpenRoomsOfFriendsOnly()
    {
        // Friends 1001 and 1003 have rooms, 1002 has none and room 2002 belongs to no friend, so
        // only two friends may be listed.
        string[] shows = HostRun.Shows(HostRun.Run("wait 1; tap CustomGameButton; tap JoinButton; wait 0.6; show; wait 1; show; tap CustomGameJoinHandler/Holder/CloseButton; show", null, "--friend", "1001:Bob:Smith", "--friend", "1002:Carol:Jones", "--friend", "1003:Dan:Brown", "--room", "1001", "--room", "2002", "--room", "1003"));
        // The only room here is not a friend's, so the list must come up empty.
        string empty = HostRun.Run("wait 1; tap CustomGameButton; tap JoinButton; wait 2; show", null, "--friend", "1001:Bob:Smith", "--room", "2002");

        Assert.Contains("text: Retrieving friend list", shows[1]);
        Assert.Contains("text: Bob  [FirstFriend/NameTextRenderer]", shows[2]);
        Assert.Contains("text: <color=green>[OPEN]</color> 1/10 players  [FirstFriend/StatusTextRenderer]", shows[2]);
        // Only the first row keeps the name FirstFriend; later rows are clones of the prefab.
        Assert.Contains("text: Dan  [FriendObjectPrefab(Clone)/NameTextRenderer]", shows[2]);
        Assert.DoesNotContain("Carol", shows[2]);
        Assert.DoesNotContain("notice: Empty", shows[2]);
        Assert.DoesNotContain("Bob", shows[3]);
        Assert.Contains("button: JoinButton", shows[3]);
        Assert.Contains("notice: Empty", empty);
        Assert.DoesNotContain("Bob", empty);
    }

    [Fact]
    public void LogoutSignsOutAndTheNextJoinSignsInAgain()
    {
        string[] shows = HostRun.Shows(HostRun.Run("wait 1; tap CustomGameButton; tap JoinButton; wait 2; show; tap FacebookLogoutButton; wait 0.3; show; tap CustomGameHandler/Holder/JoinButton; show"));

        // The newline right after the name pins the button as active, since an inactive one
        // carries a suffix on the same line.
        Assert.Contains("button: FacebookLogoutButton\n", shows[1]);
        Assert.Contains("button: FacebookLogoutButton (inactive)", shows[2]);
        Assert.Contains("text: Logging in to Facebook...", shows[3]);
    }

    [Fact]
    public void CustomGameNeedsAConnection()
    {
        string output = HostRun.Run("network off; wait 1; tap CustomGameButton; show");

        Assert.Contains("text: Check Internet Connection before entering a game", output);
        Assert.DoesNotContain("HostButton", output);
    }
}
