/*
 * Fills a lobby row with a networked player's flag, ping icon and display name, all read from the
 * player's custom properties. Awake records the sprites and text set in the scene, so Reset can
 * return a reused row to that blank state. UpdateComponents can be called repeatedly and reloads
 * the flag only when the country code changes.
 */
using UnityEngine;

public class GameLobbyPlayerObject : MonoBehaviour {

    #region Public Properties
    public SpriteRenderer m_FlagSprite;
	public TextMesh m_NameMesh;
    public SpriteRenderer m_PingSprite;
    #endregion

    #region Private Properties
    private Sprite m_DefaultFlag;
	private string m_DefaultName;
    private Sprite m_DefaultPing;

    private string m_CountryCode;
	#endregion

	void Awake ()
	{
        m_DefaultFlag = m_FlagSprite.sprite;
		m_DefaultName = m_NameMesh.text;
        m_DefaultPing = m_PingSprite.sprite;
    }
	
	#region Public Functions
	public void Reset()
	{
        m_CountryCode = null;
        m_FlagSprite.sprite = m_DefaultFlag;
        m_NameMesh.text = m_DefaultName;
        m_PingSprite.sprite = m_DefaultPing;
    }

    public void UpdateComponents(PhotonPlayer p_Player)
    {
		ExitGames.Client.Photon.Hashtable customProperties = p_Player.customProperties;
		bool hasCountryCode = customProperties.ContainsKey("countryCode");
		if(hasCountryCode)
		{
            string countryCode = (string)customProperties["countryCode"];
			if(m_CountryCode == null || !m_CountryCode.Equals(countryCode))
			{
                // The flag asset is looked up by appending the code to a fixed resource path. If
                // no sprite exists for that code, the previous flag stays on screen, but the new
                // code is still recorded.
                Sprite flagSprite = Resources.Load<Sprite>("Flags/country_flag_" + countryCode);
                if(flagSprite != null)
                {
                    m_FlagSprite.sprite = flagSprite;
                }
            }
            m_CountryCode = countryCode;
        }
        else
        {
            // The stored code is cleared, so if the same code returns its flag is reloaded over the
            // unknown one.
            m_FlagSprite.sprite = ResourceHandler.Instance.GetUnknownFlagSprite();
            m_CountryCode = null;
        }

        if (customProperties.ContainsKey("ping"))
        {
            // The raw ping number is mapped to a strength level and then to that level's sprite.
            // Without a ping entry, the current icon is kept.
            m_PingSprite.sprite = ResourceHandler.Instance.GetPingSprite(SystemHandeler.Instance.GetPingStrength((int)customProperties["ping"]));
        }

        m_NameMesh.text = PhotonCustomPropertiesHelper.GetPlayerDisplayName(p_Player, true);
	}
	#endregion
}
