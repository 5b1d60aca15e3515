/*
 * Scene-wide helper reached through a lazily cached Instance, holding unrelated utilities:
 * frame-rate and sleep setup, screen and sprite sizing, time, distance, ping and colour
 * formatting, dialog creation, and store and feedback links. It also fetches the player's country
 * code over the web in a coroutine and saves it through Preferences, with a flag keeping only one
 * request in flight. Several helpers read thresholds and links from DefaultSettings.
 */
using System;
using UnityEngine;
using System.Collections;
using SimpleJSON;
using UnityEngine.Networking;
using System.Collections.Generic;
using UnityEngine.UI;

public class SystemHandeler : MonoBehaviour {
	private static SystemHandeler m_Instance;

    public Transform DialogPrefab;
    public int mGUICameraLayer =-1;
    public Camera mGUICamera;
    public delegate void OnClicked(Vector2 pMousePosition);
    public OnClicked clickedDelegate = null;

    public List<Button> mRegisteredButtons;
    public List<Button> mUnRegisteredButtons;

    bool mMouseDown = false;
    bool mButtonUnregisterSafe = false;

    private Vector2 mScreenSize;
    private Vector2 mStartMousePosition;

    private bool isCountryCodeRequesting = false;

    public static SystemHandeler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = GameObject.FindObjectOfType<SystemHandeler>();
            }

            return m_Instance;
        }
    }

	// Use this for initialization
	void Start () {
        // Caps rendering at 30 frames per second and keeps the display awake. The screen size is
        // recorded in pixels once here and never refreshed.
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        mScreenSize.x = Screen.width;
        mScreenSize.y = Screen.height;
    }

    public Vector2 GetScreenSize()
    {
        Vector2 size = new Vector2();

        // Returns the visible area in world units for an orthographic main camera, and a zero
        // vector otherwise. With orthographicSize 5 and aspect 16/9, this is about 17.78 by 10.
        if (Camera.main.orthographic)
        {
            float screenHeight = Camera.main.orthographicSize * 2;
            float screenWidth = screenHeight * Camera.main.aspect;
            size = new Vector2(screenWidth, screenHeight);
        }

        return size;
    }

    public Vector2 FitScreen(SpriteRenderer sr)
    {
        Vector2 screenSize = GetScreenSize();
        Vector2 spriteSize = new Vector2(sr.sprite.bounds.size.x, sr.sprite.bounds.size.y);
        Vector3 locScale = sr.transform.localScale;
        Vector2 fixRatio = new Vector2(screenSize.x / spriteSize.x, screenSize.y / spriteSize.y);

        // Scales each axis separately so the sprite fills the screen, stretching it if the aspects
        // differ. A 2 by 1 sprite on a 17.78 by 10 view gets a scale of about 8.89 by 10.
        locScale.x = screenSize.x / spriteSize.x;
        locScale.y = screenSize.y / spriteSize.y;
        sr.transform.localScale = locScale;

        return fixRatio;
    }

    public void ReSize(Transform pTrans, Vector2 pSizeDifference)
    {
        Vector3 locScale = pTrans.localScale;
        locScale.x = 1.0f * pSizeDifference.x;
        locScale.y = 1.0f * pSizeDifference.y;
        pTrans.localScale = locScale;
    }

    public string GetFormatedTime(int time, bool p_Zeros = false, bool p_Alt = false)
    {
        string timeString = string.Empty;
        if (time > 0)
        {
            // Splits whole seconds into days, hours, minutes and seconds. For example, 3725 gives
            // 1 hour, 2 minutes and 5 seconds, shown as "1h2m" in the alternate form and "1:02:05"
            // otherwise.
            int days = time / 86400;
            int hour = (time - ((days * 60) * 60 * 24)) / 3600;
            int mins = (time - ((hour * 60) * 60) - ((days * 60) * 60 * 24)) / 60;
            int secs = time - ((hour * 60) * 60 + (mins * 60)) - ((days * 60) * 60 * 24);
            if (p_Alt == true)
            {
                if (days > 0)
                {
                    // The alternate form shows the largest nonzero unit and the unit just below
                    // it, so a time with hours drops its seconds.
                    timeString = days + "d" + hour + "h";
                }
                else if (hour > 0)
                {
                    timeString = hour + "h" + mins + "m";
                }
                else if (mins > 0)
                {
                    timeString = mins + "m" + secs + "s";
                }
                else
                {
                    timeString = secs + "s";
                }
            }
            else
            {
                // Leading fields are omitted while zero, and a field is zero-padded only after a
                // larger one. So 65 seconds reads "1:05", and one day plus 5 seconds reads
                // "1:00:00:05".
                timeString = ((days > 0)?
                              ((days)+":"): string.Empty) +
                            ((hour > 0 || days > 0)?
                              ((hour < 10 && days > 0) ? "0" : string.Empty) +
                              (hour) + ":" : string.Empty) +
                             ((mins < 10 && (hour > 0 || days > 0)) ? "0" : string.Empty) +
                              (mins) + ":" +
                              ((secs < 10) ? "0" : string.Empty) +
                              (secs);
            }
        }
        else if (p_Zeros == false)
        {
            timeString = "-:--";
        }
        else
        {
            if (p_Alt == true)
            {
                timeString = "0s";
            }
            else
            {
                timeString = "0:00";
            }
        }

        return timeString;
    }

    public string FormatDistance(int p_Distance)
    {
        string distance = string.Empty;
        if (p_Distance < 1000)
        {
            distance = p_Distance + "m";
        }
        else
        {
            // From 1000 up, kilometres are rounded to two decimals, so 1234 gives "1.23km" while
            // 999 stays "999m".
            distance = System.Math.Round(p_Distance / 1000f, 2) + "km";
        }

        return distance;
    }

    public double GetScreenPhysicalSize()
    {
        double size = -1.0f;

        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Computes the diagonal in inches from pixel size over dpi. For example, 1080 by 1920
            // at 480 dpi gives 2.25 by 4 inches and a diagonal of about 4.59; other platforms
            // return -1.
            float screenWidth = Screen.width / Screen.dpi;
            float screenHeight = Screen.height / Screen.dpi;
            size = Mathf.Sqrt(Mathf.Pow(screenWidth, 2.0f) + Mathf.Pow(screenHeight, 2.0f));
        }

        return size;
    }

    public bool IsTablet(int pMinSize = 6)
    {
        bool isTablet = false;

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (GetScreenPhysicalSize() >= pMinSize)
            {
                isTablet = true;
            }
        }

        return isTablet;
    }

	public Dialog DisplayDialog(string pText)
	{
		GameObject canvas = GameObject.Find ("Canvas");
        Dialog dialog = null;
        if (canvas != null)
        {
            // Returns null when no object named Canvas exists. The prefab's root is expected to be
            // a RectTransform, since the as-cast yields null otherwise.
            RectTransform dialogRect = (Instantiate(DialogPrefab) as RectTransform);
            dialogRect.SetParent(canvas.transform);


            // Position and scale are set after parenting, which overrides the local values
            // SetParent adjusts to keep the world transform. The scale combines the canvas scale
            // with the prefab's own.
            dialogRect.localPosition = Vector3.zero;
            dialogRect.localScale = new Vector3(canvas.transform.localScale.x * dialogRect.localScale.x, canvas.transform.localScale.y * dialogRect.localScale.y, canvas.transform.localScale.z * dialogRect.localScale.z);

            dialogRect.Find("Text").GetComponent<Text>().text = pText;
            dialog = dialogRect.GetComponent<Dialog>();
        }

        return dialog;
	}

	public static bool HasInternet()
	{	
		return !(Application.internetReachability == NetworkReachability.NotReachable);
	}

	public short GetPingStrength(int p_Ping)
	{//Red
		short val = 1;
		// Lower ping is better: below the green threshold gives 3, below the yellow threshold
		// gives 2, and anything else gives 1.
		if(p_Ping < DefaultSettings.PingGreen)
		{//Green
			val = 3;
		}
		else if(p_Ping < DefaultSettings.PingYellow)
		{//Yellow
			val = 2;
		}
		return val;
	}

    public void GetCountryCode()
    {
        // Skipped when offline or while a request is running. The coroutine clears the flag in
        // both outcomes, so a later call can retry.
        if(HasInternet() == true && isCountryCodeRequesting == false)
        {
            isCountryCodeRequesting = true;

            StartCoroutine(GetCountryCodeRequest(DefaultSettings.CountryCodeURL));
        }
    }

    IEnumerator GetCountryCodeRequest(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            yield return webRequest.SendWebRequest();

            // Only a network error takes this branch; any other response is logged and parsed as
            // JSON.
            if (webRequest.isNetworkError == true)
            {
                Debug.LogError("SystemHandler => Unable to get country code.");
                isCountryCodeRequesting = false;
            }
            else
            {
                Debug.Log("SystemHandler => Received from geolocalization request: " + webRequest.downloadHandler.text);
                isCountryCodeRequesting = false;
                var N = JSON.Parse(webRequest.downloadHandler.text);
                if (N != null && N["country_code2"] != null && Preferences.Instance != null)
                {
                    // The node's string form keeps the JSON quotes, which are stripped before
                    // lowercasing, so "US" is saved as us.
                    string countryCode = N["country_code2"].ToString().Replace("\"", string.Empty).ToLower();
                    Debug.Log("SystemHandler => Received country code: " + countryCode);
                    Preferences.Instance.SaveCountryCode(countryCode);
                }
            }
        }
    }

	public string RGBToHex(Color32 p_Color)
	{
		// Alpha is ignored, and each channel becomes two uppercase hex digits, so (255, 128, 0)
		// gives #FF8000.
		return ("#" + p_Color.r.ToString("X2") + p_Color.g.ToString("X2") + p_Color.b.ToString("X2"));
	}

	public int TimeSinceEpoch()
	{
		// Whole seconds since the Unix epoch in UTC, with the fraction truncated by the cast.
		var span =  (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		return (int)span.TotalSeconds;
	}

	public void OpenMarket()
	{
		string URL = string.Empty;
		if(DefaultSettings.CurrentPlatform == BuildPlatform.Amazon)
		{
			URL = DefaultSettings.FeedbackAmazon;
		}
		else if(DefaultSettings.CurrentPlatform == BuildPlatform.Android)
		{
			URL = DefaultSettings.FeedbackAndroid;
		}

        Application.OpenURL(URL);
	}

	public void OpenFeedback()
	{
		Application.OpenURL(DefaultSettings.FeedbackURL);
	}

	public string GetServerVersionCheckURL()
	{
		string URL = DefaultSettings.FeedbackAndroid;

		URL = DefaultSettings.VersionCheckAndroidURL;

		return URL;
	}
}
