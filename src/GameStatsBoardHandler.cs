/*
 * Runs an in-game stats board. Once a second, while the room is not at game end, it sorts the
 * room's players into own-team and other-team slot arrays. The board opens, closes or toggles by
 * switching the holder object's active state.
 */
using UnityEngine;

public class GameStatsBoardHandler : MonoBehaviour
{
    // Singleton instance.
    private static GameStatsBoardHandler m_Instance;
    public static GameStatsBoardHandler Instance { get { if (m_Instance == null) m_Instance = GameObject.FindObjectOfType<GameStatsBoardHandler>(); return m_Instance; } }
    
    public Transform m_Holder;

    public GameStatsPlayerObject[] m_BluePlayerObjects, m_RedPlayerObjects;

    public Button m_CloseButton;

    public Color m_DeadColor, m_DefaultColor;

    public Sprite m_MutePlayerSprite, m_UnMutePlayerSprite, m_MutePlayerSpriteHover, m_UnMutePlayerSpriteHover;

    public void Start()
    {
        // UpdateData runs at once and then every second, and the close button hides the board.
        InvokeRepeating("UpdateData", 0f, 1f);

        m_CloseButton.clickedDelegate = (b) => {
            this.Disable();
        };
    }

    public void Enable()
    {
        m_Holder.gameObject.SetActive(true);
    }

    public void Disable()
    {
        m_Holder.gameObject.SetActive(false);
    }

    public void Toggle()
    {
        m_Holder.gameObject.SetActive(!m_Holder.gameObject.activeSelf);
    }

    private void UpdateData()
    {

        if (PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.GameEnd)
        {
            return;
        }


        Team myTeam = PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player);
        // Each side keeps its own slot counter: a hunter in a room with two hunters and three
        // props fills blue slots 0 and 1 and red slots 0 to 2, so each array needs as many slots
        // as there are players on its side.
        int blueTeamIt = 0, redTeamIt = 0;

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer player = PhotonNetwork.playerList[i];
            Team t = PhotonCustomPropertiesHelper.GetPlayerTeam(player);
            if (t == myTeam)
            {
                UpdatePlayerData(m_BluePlayerObjects[blueTeamIt++], player);
            } else if (t != myTeam)
            {
                UpdatePlayerData(m_RedPlayerObjects[redTeamIt++], player);
            }
        }

        for (int i = blueTeamIt; i < m_BluePlayerObjects.Length; i++)
        {
            
        }
        for (int i = redTeamIt; i < m_RedPlayerObjects.Length; i++)
        {
           
        }
    }

    private void UpdatePlayerData(GameStatsPlayerObject p_StatsPlayer, PhotonPlayer p_PhotonPlayer)
    {
    }
}
