/*
 * Keeps the game's tunable values as mutable static fields in one static class: build flags,
 * service endpoints, the notification schedule, ad unit IDs, chat colours and messages, match
 * limits, and player, weapon and UI tuning. The fields are initialised once, in textual order,
 * when the class is first used. Several initialisers read fields declared above them, and if moved
 * above those fields they would see default values. PLATFORM_MODE declares three platform tiers
 * next to it.
 */
using UnityEngine;
public enum PLATFORM_MODE{
	FULL,
	REDUCE,
	MOBILE
}

public static class DefaultSettings
{
    /// <summary>
    /// The Version and GameHunterWaitScreenTime initialisers read DEBUG, so it must stay declared
    /// above them.
    /// </summary>
    public static bool DEBUG                       = false;
    public static bool DEBUG_ENDGAMEALONE          = true;  //to test end game
    public static bool DEBUG_START_AS_PROP         = false; //to start as prop
    

	/// <summary>
	/// Evaluated once at type initialisation: with DEBUG false this is "11", with DEBUG true it is
	/// "11.1"; changing DEBUG later does not rebuild it.
	/// </summary>
	public static string Version					= "11" +(DEBUG?".1":string.Empty);
	public static string ChatAppID                  = "YOUR_CHAT_APP_ID";
	
	//Operating system
	public static BuildPlatform CurrentPlatform = BuildPlatform.Android;
	
	//Permissions
	public static AndroidPermission[] StartPermissions        = new AndroidPermission[]{AndroidPermission.ACCESS_FINE_LOCATION,AndroidPermission.ACCESS_COARSE_LOCATION,AndroidPermission.WRITE_EXTERNAL_STORAGE};
	public static AndroidPermission[] RecordingPermissions    = new AndroidPermission[]{AndroidPermission.CAMERA,AndroidPermission.RECORD_AUDIO};
	
	//Feedback data
	public static string FeedbackURL                = "https://feedback.example/";
	public static string FeedbackAndroid            = "market://details?id=com.example.app";
	public static string FeedbackIOS                = "https://itunes.apple.com/app/idYOUR_APP_ID";
	public static string FeedbackAmazon             = "http://www.amazon.com/gp/mas/dl/android?p=com.example.app";
	
	//Version checking
	public static string VersionCheckAndroidURL     = "http://updates.example/_update/android.json";
	public static string VersionCheckiOSURL         = "http://updates.example/_update/ios.json";

	//Country lookup
	public static string CountryCodeURL             = "https://api.ipgeolocation.io/ipgeo?apiKey=YOUR_API_KEY";
	
	//Notifications
	public static string NotificationTitle          = "Hunt for Props";
	/// <summary>
	/// NotificationHandler picks one of these at random for each scheduled notification, so the
	/// array must not be empty; Random.Range(0, 0) would give index 0 and fail.
	/// </summary>
	public static string[] NotificationMessages     = new string[]{
															"Breaking News! Props are in town!",

                                                        "Ready for another Prop Hunt with your friends? Invite them now!",
                                                        "Time to hunt some props! Get ready!",
                                                        "Ready to play with your friends to show who is the BOSS? Act Now!",
                                                        "Ready to hunt your friends? Get ready!",

                                                        "Ready to be in survival mode? Become a prop Now!"
														};
	/// <summary>
	/// NotificationHandler adds each entry to a running total, so notification i fires at the sum
	/// of entries 0 through i. The last entry is also the repeat interval of the final
	/// notification, and each entry's index becomes its notification ID.
	/// </summary>
	public static int[] NotificationPeriods         = new int[]{259200,604800,604800,604800,604800,2592000}; //3 days, 1 week, 1 week, 1 week, 1 week, 30 days
	
	//Ads - Ids
	//Google's banner ids
	public static string ADGoogleBannerPhone      		= "YOUR_GOOGLE_BANNER_PHONE_ID";
	public static string ADGoogleBannerTablet     		= "YOUR_GOOGLE_BANNER_TABLET_ID";
	public static string ADGoogleInterstitialPhone      = "YOUR_GOOGLE_INTERSTITIAL_PHONE_ID";
	public static string ADGoogleInterstitialTablet     = "YOUR_GOOGLE_INTERSTITIAL_TABLET_ID";
	public static string ADGoogleMREC     		        = "YOUR_GOOGLE_MREC_ID";
	public static string ADGoogleRewardedPhone      	= "YOUR_GOOGLE_REWARDED_PHONE_ID";
	public static string ADGoogleRewardedTablet     	= "YOUR_GOOGLE_REWARDED_TABLET_ID";
	
	//Amazons's banner ids
	public static string ADAmazonBannerPhone			= "YOUR_AMAZON_BANNER_PHONE_ID";
	public static string ADAmazonBannerTablet			= "YOUR_AMAZON_BANNER_TABLET_ID";
	public static string ADAmazonInterstitialPhone		= "YOUR_AMAZON_INTERSTITIAL_PHONE_ID";
	public static string ADAmazonInterstitialTablet		= "YOUR_AMAZON_INTERSTITIAL_TABLET_ID";
	/// <summary>
	/// These three copy the MREC and rewarded IDs declared above, so those fields must stay above
	/// these lines or the copies would be null.
	/// </summary>
	public static string ADAmazonMREC					= ADGoogleMREC;
	public static string ADAmazonRewardedPhone			= ADGoogleRewardedPhone;
	public static string ADAmazonRewardedTablet			= ADGoogleRewardedTablet;
	
	//Platform specific
	public static string ADAndroidBannerPhone           = (CurrentPlatform == BuildPlatform.Android? ADGoogleBannerPhone:ADAmazonBannerPhone);
	public static string ADAndroidBannerTablet          = (CurrentPlatform == BuildPlatform.Android? ADGoogleBannerTablet:ADAmazonBannerTablet);
	public static string ADAndroidInterstitialPhone     = (CurrentPlatform == BuildPlatform.Android? ADGoogleInterstitialPhone:ADAmazonInterstitialPhone);
	public static string ADAndroidInterstitialTablet    = (CurrentPlatform == BuildPlatform.Android? ADGoogleInterstitialTablet:ADAmazonInterstitialTablet);
	public static string ADAndroidMREC                  = (CurrentPlatform == BuildPlatform.Android? ADGoogleMREC:ADAmazonMREC);
	public static string ADAndroidRewardedPhone      	= (CurrentPlatform == BuildPlatform.Android? ADGoogleRewardedPhone:ADAmazonRewardedPhone);
	public static string ADAndroidRewardedTablet     	= (CurrentPlatform == BuildPlatform.Android? ADGoogleRewardedTablet:ADAmazonRewardedTablet);
	
	public static string ADiOSBannerPhone         = "YOUR_IOS_BANNER_PHONE_ID";
	public static string ADiOSBannerTablet        = "YOUR_IOS_BANNER_TABLET_ID";
	public static string ADiOSInterstitialPhone   = "YOUR_IOS_INTERSTITIAL_PHONE_ID";
	public static string ADiOSInterstitialTablet  = "YOUR_IOS_INTERSTITIAL_TABLET_ID";
	public static string ADiOSMREC				  = "YOUR_IOS_MREC_ID";
	public static string ADiOSRewardedPhone       = "YOUR_IOS_REWARDED_PHONE_ID";
	public static string ADiOSRewardedTablet      = "YOUR_IOS_REWARDED_TABLET_ID";
	
	//Chat
	public static int ChatDefaultColor              = 0;
	public static int ChatPrivateColor              = 1;
	public static int ChatSystemColor               = 2;
	public static int ChatAllyColor                 = 3;
	public static int ChatEnemyColor                = 4;
	public static int ChatNeutralColor              = 5;
	/// <summary>
	/// Colour channels are floats from 0 to 1, and the /255 divisions turn byte values into that
	/// range, e.g. 170f/255 ≈ 0.667. The order must match the index fields above, and any new index
	/// needs a matching entry here.
	/// </summary>
	public static Color[] ChatColors                = new Color[]{
		new Color(1  ,   1,   1),
		new Color(170f/255, 0,   1),
		new Color(1  ,153f/255,   0),
		new Color(0  ,192f/255,   1),
		new Color(253f/255, 63f/255,  19f/255),
		new Color(1  ,   1,   1)
	};	
	public static float ChatMessageCooldown         = 1.0F;
	public static string ChatPropSuicidePrefix      = "has committed suicide";
	public static string ChatHunterSuicidePrefix    = "has committed suicide";
	public static string ChatPropKillHunterPrefix   = "killed";
	public static string ChatHunterKillPropPrefix   = "killed";
	public static string ChatPlayerJoinRoomPrefix   = "has joined";
	public static string ChatPlayerLeftRoomPrefix   = "has left";
	
	//Menu feedback
	public static string[] MenuFeedbackTexts        = new string[]{"Poor!","Need to improve!","Not so bad!","Good!","Awesome!!!"};
	/// <summary>
	/// 1 * 60 + 30 evaluates to 90.
	/// </summary>
	public static int MenuFeedbackMinSecondsPlayed  = 1 * 60 + 30;
	public static int MenuFeedbackMinGamesPlayed    = 2;
	public static string MenuFeedbackToastGood      = "Please leave your comment on the store!";
	public static string MenuFeedbackToastBad       = "Please tell us how to improve!";
	
	//Menu version checking
	public static int MenuVersionCheckDelay			= 86400; //1 day
	//Menu reconnect
	public static float MenuReconnectDelay		    = 5.0F;
	
	//Game
	public static string GeneratedRoomName          = "Generated Room";
	public static string DefaultMapName             = "SimpleTown";
	/// <summary>
	/// DefaultPlayerAmount 10 lies between MinimumPlayers 2 and MaxPlayers 16, and DefaultDuration
	/// 3 is the lower bound of the 3 to 5 duration range.
	/// </summary>
	public static int DefaultPlayerAmount           = 10;
	public static int MaxPlayers                    = 16;
	public static int MinimumPlayers                = 2;
	public static int DefaultDuration               = 3;
	public static int MaxDuration                   = 5;
	public static int MinimumDuration               = 3;
	public static int DisconnectTimoutInBackground	= 60;	
	public static bool GameKickPlayerOnMinimize		= false;	
    public static int GameLobbyStartTimeDuration    = 3;	
	/// <summary>
	/// With DEBUG false this is 15; the choice is fixed at type initialisation.
	/// </summary>
	public static int GameHunterWaitScreenTime		= DEBUG?1:15;
	public static int GameEndScreenScreenDuration   = 10;
	public static int GameRestartGameDuration       = 10;
	/// <summary>
	/// The {time} token and the newline are stored as plain text; this class substitutes nothing
	/// into the string.
	/// </summary>
	public static string GameHunterWaitScreenTextFormat = "Survivors hiding, please wait\n{time}s";
	
	public static float GameSpectatorLerpSpeed      = 1.0F;
	public static bool GameSpectatorHuntersOnly     = true;
    public static float GamePropResetTime           = 15.0F; //props that doesn't change, will lose their ability and explode
    public static float GameCheckFPSSettingsDuration    = 10.0F; //how many seconds we will change setting
    public static float GameCheckFPSSettingsInterval    = 1.0F; //average fps check
    public static int GameCheckFPSSettingsMinimum   = 17; //minimum acceptable fps
	
	public static float JoystickMinDistance = 5;
	
	public static float PlayerSpeed					= 20.0F;
	public static float PlayerJumpDuration			= 0.4F;
	public static float PlayerJumpPower				= 15.0F;
	public static float PlayerGrenadeExplodeTimer	= 1.0F;  //button ui visualized countdown to explode.
	public static float PlayerPropSuicideTimer		= 3.0F;  //Self destruct countdown for timed self-destructs
	public static float PlayerMaxHealth				= 100.0F;
	/// <summary>
	/// Explosion damage comes as a close/far pair (100 and 50) with matching CloseDist and MaxDist
	/// distances (6 and 12); the hunter fire fields below repeat this four-field layout.
	/// </summary>
	public static float PlayerExplosionDamageClose	= 100.0F;
	public static float PlayerExplosionDamageFar	= 50.0F;
	public static float PlayerExplosionDamageCloseDist	= 6.0F;
	public static float PlayerExplosionDamageMaxDist= 12.0F;
	public static float PlayerExplosionSelfDamage	= 10.0F; 
	public static float PlayerExplosionRadius		= 5.0F; //Radius to hit max distance from damage area.

    public static string PlayerHunterGrenadeText = "Grenade";
    public static bool PlayerHunterCanJump       = false;
    public static float PlayerHunterFireRate     = 0.0F; //(Firing Interval) time between each shoot fire
    /// <summary>
    /// Hunter fire uses the same layout: close 50 and far 35 damage over distances of 15 and 40.
    /// </summary>
    public static float PlayerHunterFireDamageClose = 50.0F;
    public static float PlayerHunterFireDamageFar = 35.0F;
    public static float PlayerHunterFireDamageCloseDist = 15.0F;
    public static float PlayerHunterFireDamageMaxDist    =  40.0F;
    public static float PlayerHunterFireSelfDamage          = 1.0F; //if shoot a wall
    public static int PlayerHunterGrenadeAmount = 3; //How many grenades does a hunter have by default
    public static bool PlayerHunterTakeDamageShootingOnNonProp  = false; //Turn on to make hunters take damage if shootintg non-prop objects
    public static float PlayerHunterLandMineActivation = 5f;
    
    public static string PlayerSurvivorExplodeText  = "Exploding";
    public static bool PlayerSurvivorCanJump        = false;
    public static float PlayerSurvivorSpeedRatio    = 0f;
    public static bool PlayerSurvivorBaseSpeedOfPropVolume  = false;
    public static float PlayerSurvivorMinPropDistance           = 4f;
    public static float PlayerSurvivorPropScanRadius            = 3f;
    public static float PlayerSurvivorPropScanInterval          = 0.5f;
    public static float PlayerSurvivorTimeCreditMax             = 25f; //time player can remain still on prop transform
    public static float PlayerSurvivorTimeCreditMinTransform    = 5f; //time left where player can transform again even when out of credit
    public static float PlayerSurvivorTimeCreditDelayUntilFreeze = 1f;
    public static float PlayerSurvivorTimeBeforeSuicide = 10.0f; //prop will die when this is up

    //Ping
    public static int PingGreen						= 80;
	public static int PingYellow					= 200;

    //Kick Dialog
    public static float KickDuration   = 30.0f; //Duration of dialog
    public static float KickCooldown   = 60.0f; //min duration between dialogues
    public static int KickMinEligiblePlayers = 3; //At least 3 players otherwise you can't play

    public static float CameraCheckObscuredObjectsRate  = 0.2f;  //rate of obscured object checking
}
