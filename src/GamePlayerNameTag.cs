/*
 * Builds a floating name tag with a flag and a tinted name for a game actor. Initialize chooses
 * its data by actor kind: a networked player's custom properties, a CPU player's stored flag and
 * name, or otherwise no flag and a name looked up by GUID. The flag is placed beside the name by
 * measuring the text mesh bounds. The name colour shows whether the actor is on the local player's
 * team.
 */
using Hunts4Props.Models;
using UnityEngine;
 
public class GamePlayerNameTag : MonoBehaviour
{
    #region Public Properties
    public SpriteRenderer m_FlagRenderer;
    public TextMesh m_NameRenderer;
    #endregion

    #region Private Properties
    private PhotonPlayer m_ObservedPlayer;

    private string m_CountryCode;
    private string m_Name;

    private IGameActor _actor;
    #endregion

    #region Public Functions
    public void Initialize(IGameActor actor)
    {
        _actor = actor;

        // The as casts give null for other actor types, so each branch checks the type before
        // reading that type's data.
        if (_actor is GameActor && (_actor as GameActor).PhotonPlayer != null)
        {
            m_ObservedPlayer = (_actor as GameActor).PhotonPlayer;

            UpdateFlag(PhotonCustomPropertiesHelper.GetPlayerCountryCode(m_ObservedPlayer));
            UpdateName(PhotonCustomPropertiesHelper.GetPlayerDisplayName(m_ObservedPlayer, true));
        }
        else if (_actor is CPUActor && (_actor as CPUActor).CPUPlayerData != null)
        {
            var cpuPlayerData = (_actor as CPUActor).CPUPlayerData;

            UpdateFlag(cpuPlayerData.Flag);
            UpdateName(cpuPlayerData.Name);
        }
        else
        {
            // Passing null makes UpdateFlag show the unknown-flag sprite.
            UpdateFlag(null);
            UpdateName(PhotonCustomPropertiesHelper.GetPlayerDisplayName(_actor.GUID));
        }
    }
    #endregion

    #region Private Functions
    //Update Flag
    private void UpdateFlag(string p_NewCountryCode)
    {
        if (p_NewCountryCode != null)
        {
            // A code equal to the stored one skips the reload. A missing asset leaves the old
            // sprite shown, but the new code is still stored.
            if (m_CountryCode == null || !m_CountryCode.Equals(p_NewCountryCode))
            {
                Sprite flagSprite = Resources.Load<Sprite>("Flags/country_flag_" + p_NewCountryCode);
                if (flagSprite != null)
                {
                    m_FlagRenderer.sprite = flagSprite;
                }
            }
        }
        else
        {
            m_FlagRenderer.sprite = ResourceHandler.Instance.GetUnknownFlagSprite();
        }
        m_CountryCode = p_NewCountryCode;
    }

    //Update Name
    private void UpdateName(string p_Name)
    {
        // Layout runs only when the name changes, but the colour below is reapplied on every call.
        // The name must be non-empty because its first character is read.
        if (m_Name == null || !m_Name.Equals(p_Name))
        {
            m_Name = p_Name;

            //Update Name to just the first letter
            m_NameRenderer.text = p_Name[0].ToString();

            //Update Flag position
            Vector3 position = m_NameRenderer.transform.position;
            // The flag's height is taken from the text bounds while only the first letter is
            // shown.
            position.y = m_NameRenderer.GetComponent<Renderer>().bounds.center.y;
            m_FlagRenderer.transform.position = position;

            //Move Flag next to the full name
            m_NameRenderer.text = p_Name;
            // The x offset is half the full name's rendered width plus 0.65 of the flag's width.
            // For example, a name 4 units wide and a flag 1 unit wide move the flag 2.65 units
            // right.
            position.x += m_NameRenderer.GetComponent<Renderer>().bounds.extents.x;
            position.x += m_FlagRenderer.bounds.size.x * 0.65f;
            m_FlagRenderer.transform.position = position;
        }                       
        // Ally and enemy colours apply only when the local player has a team; otherwise every tag
        // uses the neutral colour.
        if(PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player) != Team.none)
        {
            if(PhotonCustomPropertiesHelper.IsPlayerInMyTeam(_actor))
            {
                m_NameRenderer.color = DefaultSettings.ChatColors[DefaultSettings.ChatAllyColor];
            }
            else
            {
                m_NameRenderer.color = DefaultSettings.ChatColors[DefaultSettings.ChatEnemyColor];
            }
        }
        else
        {
            m_NameRenderer.color = DefaultSettings.ChatColors[DefaultSettings.ChatNeutralColor];
        }
    }

    public void SetEnable(bool p_State)
    {
        gameObject.SetActive(p_State);
    }
    #endregion
}
