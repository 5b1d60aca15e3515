/*
 * Caches player settings and counters read from PlayerPrefs. Reads come from the fields, and each
 * property setter updates both the field and PlayerPrefs through a private Save method. Awake
 * loads everything and Start then increments the launch count, so a stored count of 4 becomes 5.
 * The display name and country code are also passed to the local Photon player: the name is kept
 * only there, while the country code goes into the player's custom properties or, when none is
 * stored, is requested from SystemHandeler.
 */
using System;
using UnityEngine;
using System.Collections;

public class Preferences : MonoBehaviour 
{
	/// <summary>
	/// Cached after the first successful FindObjectOfType; while no Preferences object exists,
	/// Instance returns null and searches again on the next call.
	/// </summary>
	private static Preferences m_Instance;
	
	//Saved data
	private string  		mCountryCode;
	private float			m_MusicVolume;
	private float			m_SFXVolume;
	private bool			m_Shadows;
	private float			m_Particles;
	private bool			m_SeenPropTutorial;
	private bool			m_SeenPropTransformTutorial;
	private bool			m_CheckedFPS;
	private int				m_SecondsPlayed;
	private int				m_GamesPlayed;
	private bool			m_FeedbackShown;
	private string          m_FacebookUserID;
	private int				m_LastVersionCheck;
	private int				m_AppLaunches;
	
	//internal info
	private Level 			m_WantedLevel;
	
	public static Preferences Instance
	{
		get 
		{ 
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<Preferences>();
			}
			return m_Instance;
		}
	}	
	
	/// <summary>
	/// Has no backing field: reads and writes go straight to the Photon player helper, and only
	/// SaveName also persists the value.
	/// </summary>
	public string DisplayName
	{
        get
        {
            return PhotonCustomPropertiesHelper.GetMyPlayerDisplayName();
        }
        set
        {
            PhotonCustomPropertiesHelper.SetMyPlayerDisplayName(value);
        }    
	}		
	
	public float MusicVolume
	{
		get { return m_MusicVolume; }
		set { SaveMusicVolume(value); }
	}		
	public float SFXVolume
	{
		get { return m_SFXVolume; }
		set { SaveSFXVolume(value); }
	}		
	public bool Shadows
	{
		get { return m_Shadows; }
		set { SaveShadows(value); }
	}		
	public float Particles
	{
		get { return m_Particles; }
		set { SaveParticles(value); }
	}	

	public bool SeenPropTutorial
	{
		get { return m_SeenPropTutorial; }
		set { SaveSeenPropTutorial(value); }
	}		
	public bool SeenPropTransformTutorial
	{
		get { return m_SeenPropTransformTutorial; }
		set { SaveSeenPropTransformTutorial(value); }
	}	
	public bool CheckedFPS
	{
		get { return m_CheckedFPS; }
		set { SaveCheckedFPS(value); }
	}
	public int SecondsPlayed
	{
		get { return m_SecondsPlayed; }
		set { SaveSecondsPlayed(value); }
	}
	public int GamesPlayed
	{
		get { return m_GamesPlayed; }
		set { SaveGamesPlayed(value); }
	}
	public bool FeedbackShown
	{
		get { return m_FeedbackShown; }
		set { SaveFeedbackShown(value); }
	}
	public string FacebookUserID
    {
	    get { return m_FacebookUserID; }
	    set { SaveFacebookUserID(value); }
    }
    public int LastVersionCheck
	{
		get { return m_LastVersionCheck; }
		set { SaveLastVersionCheck(value); }
	}
	public int AppLaunches
	{
		get { return m_AppLaunches; }
		set { SaveAppLaunches(value); }
	}
	
	
	/// <summary>
	/// Kept in memory only; unlike the other properties it is never written to PlayerPrefs.
	/// </summary>
	public Level WantedLevel
	{
		get { return m_WantedLevel; }
		set { m_WantedLevel = value; }
	}
	

	
	void Awake()
	{
		GetSavedData();
	}
	
	void Start()
	{
		//Increasing app launches
		SaveAppLaunches(AppLaunches+1);
	}
	
	private void GetSavedData()
    {
        InitName();
		InitCountryCode();
		
		m_MusicVolume    				= PlayerPrefs.GetFloat("MusicVolume",1.0f);
		m_SFXVolume      				= PlayerPrefs.GetFloat("SFXVolume",1.0f);
		// Booleans are stored as ints, and only 1 reads as true. On a first run the defaults give
		// full volumes, shadows and particles on, and all tutorials unseen.
		m_Shadows        				= (PlayerPrefs.GetInt("Shadows",1) == 1? true : false);
		m_Particles      				= PlayerPrefs.GetFloat("Particles",1.0f);
		
		m_SeenPropTutorial				= (PlayerPrefs.GetInt("SeenPropTutorial",0) == 1? true : false);
		m_SeenPropTransformTutorial		= (PlayerPrefs.GetInt("SeenPropTransformTutorial",0) == 1? true : false);
		
		m_CheckedFPS         			= (PlayerPrefs.GetInt("CheckedFPS",0) == 1? true : false);
		
		m_SecondsPlayed     			= PlayerPrefs.GetInt("SecondsPlayed",0);
		m_GamesPlayed       			= PlayerPrefs.GetInt("GamesPlayed",0);
		
		m_FeedbackShown     			= (PlayerPrefs.GetInt("FeedbackShown",0) == 1? true : false);     									

        // A missing key yields null here rather than a string value.
        m_FacebookUserID                = PlayerPrefs.GetString("FacebookUserID",null);

		m_LastVersionCheck				= PlayerPrefs.GetInt("LastVersionCheck", 0); 
		
		m_AppLaunches					= PlayerPrefs.GetInt("AppLaunches", 0);
		
	} 
	
	private void InitName()
	{
		// Pushes the saved name into the Photon player through the DisplayName setter; nothing is
		// written back to PlayerPrefs.
		DisplayName = PlayerPrefs.GetString("DisplayName");		
	}
	private void InitCountryCode()
	{
		mCountryCode = PlayerPrefs.GetString("countryCode");
		
		// With no stored code, SystemHandeler is asked for one; otherwise the stored code is
		// published to the local player's custom properties.
		if (mCountryCode == "" || String.IsNullOrEmpty(mCountryCode))
		{
			SystemHandeler.Instance.GetCountryCode();
		}
		else
		{
			PhotonPlayer p_Player   = PhotonNetwork.player;
			ExitGames.Client.Photon.Hashtable p_Data = p_Player.customProperties;
			
			// Add would throw on a key that already exists, so the key is either added or
			// overwritten.
			if (!p_Data.ContainsKey("countryCode"))
			{
				p_Data.Add("countryCode",mCountryCode);
			}
			else
			{
				p_Data["countryCode"]      = mCountryCode;			
			}
			
			p_Player.SetCustomProperties(p_Data,null,false);	
		}	
	}
		
	public void SaveName(string pNewName)
	{
		DisplayName = pNewName;
		// DisplayName updates the Photon player, and the PlayerPrefs write lets InitName restore
		// the name on the next launch.
		PlayerPrefs.SetString("DisplayName",pNewName);		
	}
	
	public void SaveCountryCode(string pCountryCode)
	{
		
		mCountryCode = pCountryCode;
		// Persisted first and then published the same way as in InitCountryCode, so the next
		// launch skips the lookup.
		PlayerPrefs.SetString("countryCode",mCountryCode);
		
		PhotonPlayer p_Player   = PhotonNetwork.player;
		ExitGames.Client.Photon.Hashtable p_Data = p_Player.customProperties;
		
		if (!p_Data.ContainsKey("countryCode"))
		{
			p_Data.Add("countryCode",pCountryCode);
		}
		else
		{
			p_Data["countryCode"]      = pCountryCode;			
		}
			
		p_Player.SetCustomProperties(p_Data,null,false);	
	}
	
	private void SaveMusicVolume(float p_Value)
	{
		m_MusicVolume    				= p_Value;
		PlayerPrefs.SetFloat("MusicVolume",m_MusicVolume);
	}
	private void SaveSFXVolume(float p_Value)
	{
		m_SFXVolume						= p_Value;
		PlayerPrefs.SetFloat("SFXVolume", m_SFXVolume);		
	}
	private void SaveShadows(bool p_Value)
	{
		m_Shadows       				= p_Value;
		PlayerPrefs.SetInt("Shadows",(p_Value?1:0));
	}
	private void SaveParticles(float p_Value)
	{
		m_Particles						= p_Value;
		PlayerPrefs.SetFloat("Particles",p_Value);		
	}
	
	private void SaveSeenPropTutorial(bool p_Value)
	{
		m_SeenPropTutorial		= p_Value;
		PlayerPrefs.SetInt("SeenPropTutorial",(p_Value?1:0));		
	}		
	
	private void SaveSeenPropTransformTutorial(bool p_Value)
	{
		m_SeenPropTransformTutorial	= p_Value;
		PlayerPrefs.SetInt("SeenPropTransformTutorial",(p_Value?1:0));		
	}	
	
	private void SaveCheckedFPS(bool p_Value)
	{
		m_CheckedFPS	= p_Value;
		PlayerPrefs.SetInt("CheckedFPS",(p_Value?1:0));		
	}	
	
	private void SaveGamesPlayed(int p_Value)
	{
		m_GamesPlayed	= p_Value;
		PlayerPrefs.SetInt("GamesPlayed",p_Value);	
	}
	private void SaveSecondsPlayed(int p_Value)
	{
		m_SecondsPlayed	= p_Value;
		PlayerPrefs.SetInt("SecondsPlayed",p_Value);		
	}	
	
	private void SaveFeedbackShown(bool p_Value)
	{
		m_FeedbackShown	= p_Value;
		PlayerPrefs.SetInt("FeedbackShown",(p_Value?1:0));		
	}	

    private void SaveFacebookUserID(string p_Value)
    {
        m_FacebookUserID = p_Value;
        PlayerPrefs.SetString("FacebookUserID", p_Value);
    }

	private void SaveLastVersionCheck(int p_Value)
	{
		m_LastVersionCheck	= p_Value;
		PlayerPrefs.SetInt("LastVersionCheck",p_Value);
	}	
	
	private void SaveAppLaunches(int p_Value)
	{
		m_AppLaunches	= p_Value;
		PlayerPrefs.SetInt("AppLaunches",p_Value);		
	}
	
	/// <summary>
	/// Generic access to PlayerPrefs by key. It bypasses the cached fields, so writing one of the
	/// keys above leaves the matching property stale until the next Awake.
	/// </summary>
	public void SaveInt(string name, int val)
	{
		PlayerPrefs.SetInt(name,val);
	}
	public int ReadInt(string name)
	{
		// Missing keys read as 0.
		return PlayerPrefs.GetInt(name, 0); 	
	}
}
