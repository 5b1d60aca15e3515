/*
 * On start, asks a server for the current version if enough time has passed since the last check,
 * and offers a store update when Application.version compares lower. A coroutine waits for the
 * request, parses the JSON reply and passes its version string to a callback. The check time is
 * saved only after a version arrives.
 */
using System.Collections;
using Hunts4Props.Controllers.Misc;
using SimpleJSON;
using UnityEngine;

public class VersionCheckHandler : MonoBehaviour 
{
    private delegate void CurrentVersionRetrievedDelegate(string p_Version);

    private static VersionCheckHandler m_Instance;
	
	public static VersionCheckHandler Instance 
	{
		get 
		{
			if ( m_Instance == null ) 
			{
				m_Instance = FindObjectOfType< VersionCheckHandler >();
			}
			return m_Instance;
		}
	}

    private void Start()
    {
        CheckVersion();
    }

    private void CheckVersion()
    {
        if(ValidateDelay())
        {
            StartCoroutine(GetCurrentVersion(new WWW(SystemHandeler.Instance.GetServerVersionCheckURL()), (p_Version) =>
            {
                // Returning here skips saving the check time, so the next start tries again.
                if(p_Version == null)
                    return;

                Version localVersion = new Version(Application.version);
                Version serverVersion = new Version(p_Version);

                // The popup appears only when the comparison returns exactly -1.
                if(localVersion.CompareTo(serverVersion) == -1)
                {
                    OpenVersionPopup("A new version was found, update now?");
                }

                if(Preferences.Instance != null && SystemHandeler.Instance != null)
                {
                    Preferences.Instance.LastVersionCheck = SystemHandeler.Instance.TimeSinceEpoch();
                }
            }));
        }
    }

    private IEnumerator GetCurrentVersion(WWW p_Request, CurrentVersionRetrievedDelegate p_Callback)
    {
        yield return p_Request;

        JSONNode jsn = JSONNode.Parse(p_Request.text);

        // When parsing yields nothing, the callback is never called, so the check time stays
        // unchanged.
        if (jsn != null)
        {
            p_Callback((string) jsn["version"]);
        }
        p_Request.Dispose();
    }

    private bool ValidateDelay()
    {
        // True only when the time since the last saved check, in TimeSinceEpoch units, exceeds the
        // delay.
        return ((SystemHandeler.Instance.TimeSinceEpoch() - Preferences.Instance.LastVersionCheck) > DefaultSettings.MenuVersionCheckDelay);
    }

    public void OpenVersionPopup(string p_Msg)
    {
        AlertHandler.Instance.Open(p_Msg, "OK", "Cancel");
        // OK closes the alert and opens the store; Cancel only closes it.
        AlertHandler.Instance.m_GreenButton.clickedDelegate = (Button b) => 
        {
            AlertHandler.Instance.Close();
            SystemHandeler.Instance.OpenMarket();
        };
        AlertHandler.Instance.m_GreyButton.clickedDelegate = AlertHandler.Instance.ButtonClose;
    }
}
