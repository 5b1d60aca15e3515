/*
 * Checks the launch-time services: version check, rating prompt, country lookup, ads and
 * notifications. Each one is driven through HostRun and judged on its logged output and the prefs
 * file it leaves behind. Serve starts a small local HTTP server that returns a fixed body, and
 * Setting builds the --set argument that points a DefaultSettings URL at it. Several tests run the
 * game more than once on one prefs file to show that saved state survives between launches. They
 * also stop the server and run again to cover the case where it is unreachable.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using static HostRun;

public class ServicesTests
{
    private const string Store = "[url] market://details?id=com.example.app";

    [Fact]
    public void NewerVersionOnTheServerAsksOnceADayAndOkOpensTheStore()
    {
        // The body reports a version of 99.0.0 for the check to compare against.
        TcpListener server = Serve("{\"version\":\"99.0.0\"}\n");
        string url = Setting("VersionCheckAndroidURL", server, "/android.json");
        string prefs = Path.GetTempFileName();

        // The first and second runs share one prefs file, so the second shows what is remembered
        // after the first prompt.
        string first = Run("wait 1; show; tap GreenButton; show", prefs, "--set", url);
        string again = Run("wait 1; show", prefs, "--set", url);
        server.Stop();
        // The server is stopped and the prefs are fresh, so this run sees a check that fails to
        // reach the server.
        string down = Run("wait 1; show", null, "--set", url);

        string[] shows = Shows(first);
        Assert.Contains("text: A new version was found, update now?", shows[1]);
        Assert.Contains(Store, first);
        Assert.DoesNotContain("new version", shows[2]);
        // Prefs lines have the form "<type letter> <key> <value>". After the first run the file
        // must hold an integer LastVersionCheck entry.
        Assert.Contains("i LastVersionCheck ", File.ReadAllText(prefs));
        Assert.DoesNotContain("new version", again);
        Assert.DoesNotContain("new version", down);
    }

    [Fact]
    public void RatingPromptOpensOnceWithTheTopStarAndSendsRatersByTheirStars()
    {
        string poorPrefs = Path.GetTempFileName();
        string goodPrefs = Path.GetTempFileName();
        // Both prefs files start with the same play counts, so the only difference between the two
        // runs is which star is tapped.
        File.WriteAllText(poorPrefs, "i GamesPlayed 2\ni SecondsPlayed 90\n");
        File.Copy(poorPrefs, goodPrefs, true);

        string poor = Run("wait 1; show; tap Star2; tap YesButton; show; wait 2", poorPrefs);
        string good = Run("wait 1; tap Star4; tap YesButton; show; wait 2", goodPrefs);
        string again = Run("wait 1; show", poorPrefs);

        string[] shows = Shows(poor);
        // The prompt opens with the top-star text, which the test name calls the default
        // selection.
        Assert.Contains("text: Awesome!!!  [Holder/OutputText]", shows[1]);
        Assert.Contains("text: Please tell us how to improve!", shows[2]);
        Assert.Contains("[url] https://feedback.example/", poor);
        Assert.Contains("text: Please leave your comment on the store!", good);
        Assert.Contains(Store, good);
        // A third launch on the poor rater's prefs must not show the star buttons again.
        Assert.DoesNotContain("button: Star1", again);
    }

    [Fact]
    public void CountryLookupSavesTheServersCodeAndKeepsItWhenTheServerIsDown()
    {
        TcpListener server = Serve("{\"country_code2\":\"DE\"}");
        string url = Setting("CountryCodeURL", server, "/ipgeo");
        string prefs = Path.GetTempFileName();

        // Confirming an early start and waiting 4 s lets the second show include the player's
        // spawned NameTag with its flag.
        string found = Run(ToLobby + "show; tap LobbyStartGameButton; tap GreenButton; wait 4; show", prefs, "--set", url);
        server.Stop();
        // Same prefs but the server is now down: an error should be logged while the saved "de"
        // flag is still used.
        string kept = Run(ToLobby + "show", prefs, "--set", url);
        // With no prefs and no server, the flag falls back to UnknownFlagSprite.
        string unknown = Run(ToLobby + "show", null, "--set", url);

        Assert.Contains("SystemHandler => Received country code: de", found);
        Assert.Contains("s countryCode de", File.ReadAllText(prefs));
        Assert.Contains("flag: country_flag_de  [HunterPlayer1]", Shows(found)[1]);
        Assert.Matches(@"avatar: Player at .*\n.*\nflag: country_flag_de  \[NameTag\]", Shows(found)[2]);
        Assert.Contains("[error] SystemHandler => Unable to get country code.", kept);
        Assert.Contains("flag: country_flag_de  [HunterPlayer1]", kept);
        Assert.Contains("flag: UnknownFlagSprite  [HunterPlayer1]", unknown);
    }

    [Fact]
    public void BannerFollowsMenuLobbyAndRoundAndInterstitialsHoldTheLoadingScreenAndFollowTheMatch()
    {
        // The run lasts long enough to pass from the menu through the lobby, the loading screen
        // and a full round.
        string output = Run("wait 4; tap StartButton; tap SummervilleLevelButton; wait 10; tap LobbyStartGameButton; tap GreenButton; wait 225");

        // Keeps only [scene] and [ads] lines, and drops those mentioning created, requested or
        // interstitial loaded. What remains is the ordered list of visible ad and scene changes.
        string[] asked = Regex.Matches(output, @"^\[(scene|ads)\] (?!.*(created|requested|interstitial loaded)).*", RegexOptions.Multiline).Select(m => m.Value).ToArray();
        string banner = " YOUR_GOOGLE_BANNER_PHONE_ID", interstitial = " YOUR_GOOGLE_INTERSTITIAL_PHONE_ID";
        Assert.Equal(new[]
        {
            "[scene] Menu", "[ads] banner hidden" + banner, "[ads] banner loaded" + banner + " height 50", "[ads] banner hidden" + banner,
            "[scene] LoadingScreen", "[ads] interstitial shown" + interstitial, "[ads] interstitial dismissed" + interstitial,
            "[scene] Summerville", "[ads] banner shown" + banner, "[ads] banner hidden" + banner,
            "[ads] banner shown" + banner, "[ads] interstitial shown" + interstitial, "[ads] interstitial dismissed" + interstitial,
        }, asked);
    }

    [Fact]
    public void EachLaunchSchedulesTheNotificationsWithTheirDelaysAndAMessage()
    {
        string output = Run("wait 1");

        // Group 2 captures the delay text, including any repeat interval, and group 4 captures the
        // message after the last ": ".
        MatchCollection scheduled = Regex.Matches(output, @"\[notification\] (\d) scheduled in (\d+ s(, then every \d+ s)?): [^:]+: (.+)");
        // Six notifications are expected, with delays from 259200 s (three days) up to 5270400 s.
        // The last one then repeats every 2592000 s.
        Assert.Equal(new[] { "259200 s", "864000 s", "1468800 s", "2073600 s", "2678400 s", "5270400 s, then every 2592000 s" }, scheduled.Select(m => m.Groups[2].Value));
        Assert.All(scheduled, m => Assert.Contains(m.Groups[4].Value, DefaultSettings.NotificationMessages));
    }

    /// <summary>A server on this machine that answers each GET with body.</summary>
    private static TcpListener Serve(string body)
    {
        // Port 0 lets the operating system pick a free port, which Setting then reads back from
        // LocalEndpoint.
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        // Accepts connections one at a time on a background task until Stop makes the pending
        // accept fail.
        Task.Run(() =>
        {
            while (true)
            {
                using TcpClient client = server.AcceptTcpClient();
                using StreamReader request = new StreamReader(client.GetStream());
                // Reads request header lines until the blank line that ends them, and ignores the
                // path and method.
                while (request.ReadLine() is string line && line.Length > 0)
                {
                }
                // Content-Length uses body.Length, which equals the byte count because the body is
                // sent as ASCII.
                client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body));
            }
        });
        return server;
    }

    /// <summary>The --set value that points a DefaultSettings URL at the server.</summary>
    private static string Setting(string name, TcpListener server, string path)
    {
        return name + "=http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + path;
    }
}
