/*
 * Wraps the Facebook SDK for initialisation, login and logout with callbacks, profile and friends
 * queries, friend picture downloads and game invites. Invites carry region, room and version as
 * JSON. When the app opens from an invite, the handler reads the app link, fetches the request and
 * compares versions. It then either joins the host's room or shows a version message. Login calls
 * made before the SDK is ready are queued on OnFacebookInit and replayed from OnInit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using SimpleJSON;
using Hunts4Props.Controllers.Misc;

public class FacebookHandler : MonoBehaviour {
    private static FacebookHandler m_Instance;

    public struct ProfileInformation {
        public string firstName;
        public string lastName;
    }

    private ProfileInformation m_Profile;

    /// <summary>
    /// Null means the friends query has not returned yet. Afterwards it holds the result, which is
    /// empty on error, and it is not fetched again.
    /// </summary>
    private Dictionary<string, FacebookFriend> m_Friends;

    public delegate void FacebookInitDelegate();
    /// <summary>
    /// Actions waiting for SDK initialisation; OnInit runs them once and then clears them.
    /// </summary>
    private FacebookInitDelegate OnFacebookInit;

    public delegate void FacebookLoginDelegate();
    public delegate void FacebookLogoutDelegate();
    public delegate void FacebookProfileRetrievedDelegate();
    public delegate void FacebookFriendsRetrievedDelegate();

    public static FacebookHandler Instance {
        get {
            if(m_Instance == null) {
                m_Instance = FindObjectOfType<FacebookHandler>();
            }

            return m_Instance;
        }
    }

    private void Awake() {
        m_Friends = null;

        FB.Init(OnInit, OnHideUnity);
    }

    private void OnInit() {
        if(OnFacebookInit != null) {
            OnFacebookInit();
            OnFacebookInit = null;
        }

        // Check if game was opened from app invite
        CheckInvites();
    }

    /// <summary>
    /// When the SDK reports the game shown again, app-link invites are checked again.
    /// </summary>
    private void OnHideUnity(bool isGameShown) {
        if(isGameShown) {
            CheckInvites();
        }
    }

    public void Login(FacebookLoginDelegate p_Callback = null) {
        if(!FB.IsInitialized) {
            // Each call made before initialisation queues its own retry.
            OnFacebookInit += delegate () {
                Login(p_Callback);
            };
            return;
        }

        if(!FB.IsLoggedIn) {
            var perms = new List<string>() { "public_profile", "user_friends" };
            // The callback runs after the login dialog returns, whether the login succeeded or
            // not.
            FB.LogInWithReadPermissions(perms, delegate (ILoginResult result) {
                LoginCallback(result);
                if(p_Callback != null) {
                    p_Callback();
                }
            });
        } else if(p_Callback != null) {
            p_Callback();
        }
    }

    /// <summary>
    /// Without a callback, the logout is not awaited.
    /// </summary>
    public void Logout(FacebookLogoutDelegate p_Callback = null) {
        FB.LogOut();

        if(p_Callback != null) {
            StartCoroutine(OnLogout(delegate () {
                p_Callback();
            }));
        }
    }

    /// <summary>
    /// Checks every 0.1 seconds, each time through a new coroutine, until the SDK no longer reports
    /// a login, then calls the callback.
    /// </summary>
    private IEnumerator OnLogout(FacebookLogoutDelegate p_Callback) {
        if(FB.IsLoggedIn) {
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(OnLogout(p_Callback));
        } else {
            p_Callback();
        }
    }

    private void LoginCallback(IResult result) {
    }

    public void RetrieveProfile(FacebookProfileRetrievedDelegate p_Callback) {
        FB.API("/me?fields=first_name,last_name", HttpMethod.GET, delegate (IGraphResult p_Result) {
            ProfileRetrievedCallback(p_Result, p_Callback);
        });
    }

    private void ProfileRetrievedCallback(IGraphResult result, FacebookProfileRetrievedDelegate p_Callback) {
        // On error or cancel, the stored profile is left unchanged, yet the callback still runs.
        if(result.Error == null && !result.Cancelled) {
            JSONNode data = JSONNode.Parse(result.RawResult);
            m_Profile.firstName = data["first_name"];
            m_Profile.lastName = data["last_name"];
        }

        p_Callback();
    }

    public void RetrieveFriends(FacebookFriendsRetrievedDelegate p_Callback) {
        // Later calls return straight away from the cached dictionary.
        if(m_Friends == null) {
            FB.API("/me/friends?fields=first_name,last_name,id,picture", HttpMethod.GET, delegate (IGraphResult p_Result) {
                FriendsRetrievedCallback(p_Result, p_Callback);
            });
        } else {
            p_Callback();
        }
    }

    private void FriendsRetrievedCallback(IGraphResult result, FacebookFriendsRetrievedDelegate p_Callback) {
        // The dictionary is created before the result check, so a failed query still marks friends
        // as retrieved, with no entries.
        m_Friends = new Dictionary<string, FacebookFriend>();
        if(result.Error == null && !result.Cancelled) {
            JSONNode data = JSONNode.Parse(result.RawResult);
            JSONArray friendsArray = data["data"].AsArray;

            foreach(JSONNode friend in friendsArray) {
                FacebookFriend facebookFriend = new FacebookFriend();
                facebookFriend.ID = friend["id"];
                facebookFriend.FirstName = friend["first_name"];
                facebookFriend.LastName = friend["last_name"];

                facebookFriend.ProfilePictureID = friend["picture"]["data"]["url"];

                // A repeated id would make Add throw.
                m_Friends.Add(facebookFriend.ID, facebookFriend);
            }
        }

        // Listeners run before any picture is downloaded; pictures arrive later through each
        // friend's OnProfilePictureRetrieved.
        p_Callback();
        StartCoroutine(GetFriendProfileImage());
    }

    private IEnumerator GetFriendProfileImage() {
        // Downloads run one at a time, each waiting for the previous one to finish. Friends
        // without a picture URL are skipped.
        foreach(KeyValuePair<string, FacebookFriend> entry in m_Friends) {
            if (entry.Value.ProfilePictureID != null) {
                WWW www = new WWW(entry.Value.ProfilePictureID);
                yield return www;

                // A failed download keeps the friend without a picture and goes on with the next.
                if (www.error == null) {
                    // Takes a 50 by 50 pixel area from the texture's lower-left corner, with the
                    // pivot at its centre and 50 pixels per unit, so the sprite is one unit
                    // across.
                    Sprite img = Sprite.Create(www.texture, new Rect(0, 0, 50, 50), new Vector2(0.5f, 0.5f), 50);
                    entry.Value.ProfilePictureSprite = img;
                }
                www.Dispose();
            }
        }
    }

    /// <summary>
    /// Needs a finished friends query; before one returns, m_Friends is null and the loop throws
    /// NullReferenceException.
    /// </summary>
    public List<FacebookFriend> GetAllFriends() {
        List<FacebookFriend> allFriends = new List<FacebookFriend>();
        foreach(KeyValuePair<string, FacebookFriend> entry in m_Friends) {
            allFriends.Add(entry.Value);
        }

        return allFriends;
    }

    public FacebookFriend GetFriendByID(string p_ID) {
        // Same precondition as GetAllFriends; an unknown id gives null.
        return m_Friends.ContainsKey(p_ID) ? m_Friends[p_ID] : null;
    }

    public void InviteFriends() {
        // The data JSON is built by concatenation. When the user is not logged in, GetUserID is
        // null, which concatenates as an empty room.
        FB.AppRequest(
            "Come play Hunt for Props with me!",
            null,
            null,
            null,
            null,
            "{\"region\":\"" + PhotonHandler.BestRegionCodeInPreferences +
            "\",\"room\":\"" + GetUserID() +
            "\",\"version\":\"" + DefaultSettings.Version + "\"}",
            "Hunt for Props invite");
    }

    private void CheckInvites() {
        FB.GetAppLink(res => {
            // Only a result that has a target_url goes on to parsing; other results are ignored.
            if(res != null && res.ResultDictionary != null) {
                if(res.ResultDictionary.ContainsKey("target_url")) {
                    if(AlertHandler.Instance != null) {
                        AlertHandler.Instance.Open("Reading invite...", null, null, 1.0f);
                    }

                    // We got something
                    CheckInvites((string)res.ResultDictionary["target_url"]);
                }
            }
        });
    }

    private void CheckInvites(string p_URL) {
        // Get invite request ID
        List<string> allRequestIDsList = new List<string>();
        string url = new Uri(p_URL).Query;
        // Example: the query "?request_ids=11%2C22&ref=x" yields "request_ids=11%2C22", whose
        // value splits on the encoded comma into ids 11 and 22.
        string[] queryLists = url.Replace("?", string.Empty).Split(new char[] { '&' });

        string hostIDList = null;
        foreach(string query in queryLists) {
            string[] queryInfo = query.Split(new char[] { '=' });
            if(queryInfo[0] == "request_ids") {
                hostIDList = queryInfo[1];
                break;
            }
        }

        if(hostIDList != null) {
            // Split the IDs
            string[] requestIDs = hostIDList.Split(new string[] { "%2C" }, StringSplitOptions.None);

            // If there was an ID
            foreach(string requestID in requestIDs) {
                allRequestIDsList.Add(requestID);
            }
        }

        // If there was an ID, go online. If not, remain offline
        if(allRequestIDsList.Count > 0) {
            Login(delegate () {
                // Only the last request ID is fetched; then all of them, that one too, are
                // deleted.
                FB.API("/" + allRequestIDsList[allRequestIDsList.Count - 1], HttpMethod.GET,
                    delegate (IGraphResult res) {
                        InviteRequestRetrieved(res);
                        DeleteRequests(allRequestIDsList);
                    }
                );
            });
        }
    }

    private void InviteRequestRetrieved(IGraphResult p_Res) {
        if(p_Res.Error != null) {
            return;
        }
        // Parse json data
        JSONNode info = JSON.Parse(p_Res.RawResult);
        // The request's data field is itself a JSON string, so it is parsed a second time.
        JSONNode data = JSON.Parse(info["data"]);
        string roomID = data["room"];
        string region = data["region"];
        string version = data["version"];

        // Check if version is the same
        Hunts4Props.Controllers.Misc.Version myVersion = new Hunts4Props.Controllers.Misc.Version(DefaultSettings.Version);
        Hunts4Props.Controllers.Misc.Version hostVersion = new Hunts4Props.Controllers.Misc.Version(version);
        // Only -1, 0 and 1 are handled; any other result of CompareTo takes no branch.
        int compareVersion = myVersion.CompareTo(hostVersion);
        if(compareVersion == 0) {
            // Connect to the room
            Connector.Instance.JoinRoom(roomID, region);
        } else if(compareVersion == -1) {
            // I have an older version
            VersionCheckHandler.Instance.OpenVersionPopup("The host runs a newer version, update now?");
        } else if(compareVersion == 1) {
            // I have a newer version
            AlertHandler.Instance.Open("The host runs an older version of the game", "OK", null, 1.0f);
            // Replaces any earlier click handler, so the green button closes the alert.
            AlertHandler.Instance.m_GreenButton.clickedDelegate = (b) => { AlertHandler.Instance.ButtonClose(b); };
        }
    }

    private void DeleteRequests(List<string> p_Requests) {
        // Delete the requests
        for(int i = 0; i < p_Requests.Count; i++) {
            // Each request is deleted with its own call and no result handling.
            FB.API("/" + p_Requests[i], HttpMethod.DELETE);
        }
    }

    public bool IsLoggedIn() {
        return FB.IsLoggedIn;
    }

    public bool IsFriendsRetrieved() {
        return m_Friends != null;
    }

    public string GetUserID() {
        // Null when logged out.
        return IsLoggedIn() ? AccessToken.CurrentAccessToken.UserId : null;
    }

    public ProfileInformation GetProfileInformation() {
        return m_Profile;
    }
}
