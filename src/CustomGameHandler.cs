/*
 * Drives the custom-game menu: Start wires its buttons, Open and Close toggle the panel, and both
 * hosting and joining go first through Login. Login shows a waiting alert and runs the given
 * continuation only once FacebookHandler reports a logged-in user. Host then sets the wanted level
 * and asks Connector to create a room keyed by the user's ID, while Join hands off to
 * CustomGameJoinHandler's friend-room list. The logout button is optional, so every place that
 * touches it checks for null and re-syncs its visibility with the login state after each login or
 * logout callback.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class CustomGameHandler : MonoBehaviour
{

    /// <summary>
    /// Filled on first access by searching the scene; if no instance exists the search repeats on
    /// every access.
    /// </summary>
    private static CustomGameHandler m_Instance;
    public static CustomGameHandler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<CustomGameHandler>();
            }
            return m_Instance;
        }
    }

    public GameObject m_Holder;
    public Button m_CloseButton;
    public Button m_JoinButton;
    public Button m_HostButton;
    public Button m_FacebookLogoutButton;
    public UICheckBox m_PrivateCheckBox;

    void Start()
    {
        m_CloseButton.clickedDelegate = delegate (Button b)
        {
            Close();
        };
        m_JoinButton.clickedDelegate = delegate (Button b)
        {
            Join();
        };
        m_HostButton.clickedDelegate = delegate (Button b)
        {
            // The checkbox is read at click time, so its state when Host is pressed decides
            // whether the room is private.
            Host(m_PrivateCheckBox.GetValue());
        };
        if (m_FacebookLogoutButton != null)
        {
            m_FacebookLogoutButton.clickedDelegate = delegate (Button b)
            {
                Logout();
            };
        }
    }

    public void Open()
    {
        m_Holder.gameObject.SetActive(true);
        if (m_FacebookLogoutButton != null)
        {
            // The logout button shows only while a session already exists.
            m_FacebookLogoutButton.SetActive(FacebookHandler.Instance.IsLoggedIn());
        }
    }

    public void Close()
    {
        m_Holder.gameObject.SetActive(false);
    }

    private delegate void LoginDelegate();
    /// <summary>
    /// p_Callback runs only after a successful login; on failure the user gets a dismissable alert
    /// and the callback is dropped.
    /// </summary>
    private void Login(LoginDelegate p_Callback)
    {
        AlertHandler.Instance.Open("Logging in to Facebook...", null, null, 1f);
        FacebookHandler.Instance.Login(delegate ()
        {
            AlertHandler.Instance.Close();
            if (m_FacebookLogoutButton != null)
            {
                m_FacebookLogoutButton.SetActive(FacebookHandler.Instance.IsLoggedIn());
            }
            if (FacebookHandler.Instance.IsLoggedIn())
            {
                p_Callback();
            }
            else
            {
                AlertHandler.Instance.Open("Could not login to Facebook", "OK", null, 1f);
                // The shared alert's OK handler is replaced so that it only closes the alert.
                AlertHandler.Instance.m_GreenButton.clickedDelegate = delegate (Button b)
                {
                    AlertHandler.Instance.Close();
                };
            }
        });
    }

    private void Logout()
    {
        FacebookHandler.Instance.Logout(delegate ()
        {
            if (m_FacebookLogoutButton != null)
            {
                m_FacebookLogoutButton.SetActive(FacebookHandler.Instance.IsLoggedIn());
            }
        });
    }

    public void Host(bool p_Private)
    {
        Login(delegate ()
        {
            // Set before the room is created so the loading screen later picks this level from
            // Preferences.
            Preferences.Instance.WantedLevel = Level.Smalltown;
            CreateRoom(p_Private);
        });
    }

    private void CreateRoom(bool p_Private)
    {
        // The user ID is passed as the room key, so an empty ID or a lapsed login shows the error
        // alert instead of creating a room.
        if (!string.IsNullOrEmpty(FacebookHandler.Instance.GetUserID()) && FacebookHandler.Instance.IsLoggedIn())
        {
            AlertHandler.Instance.Open("Creating room... ", null, null, 1f);
            Connector.Instance.CreatePrivateRoom(FacebookHandler.Instance.GetUserID(), p_Private);
        }
        else
        {
            AlertHandler.Instance.Open("Could not create room", "OK", null, 1f);
            AlertHandler.Instance.m_GreenButton.clickedDelegate = delegate (Button b)
            {
                AlertHandler.Instance.Close();
            };
        }
    }

    private void Join()
    {
        Login(delegate ()
        {
            CustomGameJoinHandler.Instance.Open();
        });
    }

}
