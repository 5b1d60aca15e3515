/*
 * Runs vote-kicks over Photon RPCs. RequestVote picks the vote type from the target's team,
 * enforces a cooldown and a minimum number of teammates, then broadcasts StartVoteNetwork; every
 * client records the vote, but only eligible teammates display it. Each Yes or No click broadcasts
 * VoteNetwork, which every client records while teammates redraw the icons. The vote ends once
 * everyone eligible has voted, or from Update when time runs out. EndVote tallies the result and
 * broadcasts EndVoteNetwork, which takes effect once and disconnects the target if the vote
 * passed.
 */
using UnityEngine;
using System.Collections.Generic;

public class VoteKickHandler : Photon.MonoBehaviour
{

    private static VoteKickHandler m_Instance;
    public static VoteKickHandler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<VoteKickHandler>();
            }
            return m_Instance;
        }
    }

    public Sprite m_VoteBlankSprite;
    public Sprite m_VoteYesSprite;
    public Sprite m_VoteNoSprite;
    public SpriteRenderer m_VoteIconPrefab;
    public Transform m_Holder;
    public Transform m_VoteHolder;
    public SpriteRenderer m_Background;
    public TextMesh m_NameText;
    public Button m_YesButton;
    public Button m_NoButton;
    public SpriteRenderer m_LoadingBar;

    private List<SpriteRenderer> m_VoteIcons;

    /// <summary>
    /// One slot per team vote type, pre-filled with null in Start so the indexer finds lobby,
    /// hunter and prop; none has no key, which is why callers test for it before indexing.
    /// </summary>
    private Dictionary<VoteType, VoteKickInfo> m_VoteKickInfos;

    /// <summary>
    /// The vote this client is displaying; it stays none, the default, until an eligible
    /// StartVoteNetwork arrives.
    /// </summary>
    private VoteType m_CurrentVoteType;

    void Start()
    {
        m_VoteKickInfos = new Dictionary<VoteType, VoteKickInfo>();
        m_VoteKickInfos.Add(VoteType.lobby, null);
        m_VoteKickInfos.Add(VoteType.hunter, null);
        m_VoteKickInfos.Add(VoteType.prop, null);
        m_YesButton.clickedDelegate += VoteYes;
        m_NoButton.clickedDelegate += VoteNo;
    }

    void Update()
    {
        if (m_CurrentVoteType != VoteType.none && m_VoteKickInfos[m_CurrentVoteType] != null && !m_VoteKickInfos[m_CurrentVoteType].ended)
        {
            // Fraction of time left: with a KickDuration of 30 and 12 seconds elapsed, 1 - 12/30 =
            // 0.6; it is clamped to 0..1 for the bar, and reaching 0 ends the vote.
            double l_Percentage = 1 - ((PhotonNetwork.time - m_VoteKickInfos[m_CurrentVoteType].time) / DefaultSettings.KickDuration);
            m_LoadingBar.material.SetFloat("_CutOff", Mathf.Clamp((float)l_Percentage, 0, 1));
            if (l_Percentage <= 0)
            {
                EndVote(m_CurrentVoteType);
            }
        }
    }

    public void SetEnabled(bool p_State)
    {
        m_Holder.gameObject.SetActive(p_State);
    }

    public void RequestVote(int p_PhotonPlayerID)
    {
        Team l_Team = PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonPlayer.Find(p_PhotonPlayerID));
        VoteType l_VoteType = VoteType.none;
        // Anyone who isn't a hunter falls into the prop vote.
        if (l_Team == Team.hunter)
        {
            l_VoteType = VoteType.hunter;
        }
        else
        {
            l_VoteType = VoteType.prop;
        }

        // The cooldown runs from the last start time: with a duration of 30 and a cooldown of 60,
        // a new vote of that type is refused until 90 seconds after the previous one began.
        if (l_VoteType != VoteType.none && m_VoteKickInfos[l_VoteType] != null && (PhotonNetwork.time - m_VoteKickInfos[l_VoteType].time) < DefaultSettings.KickDuration + DefaultSettings.KickCooldown)
        {
            ChatHandler.Instance.SendSystemMessage("You can't initiate another vote yet", true);
            return;
        }

        // Counts the target's teammates other than the target; this number becomes maxVotes, the
        // count that closes the ballot early.
        int l_EligblePlayers = 0;
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer l_Player = PhotonNetwork.playerList[i];
            if (EligibleForVote(l_VoteType, p_PhotonPlayerID, l_Player.ID))
            {
                l_EligblePlayers++;
            }
        }
        if (l_VoteType == VoteType.none || (l_EligblePlayers < DefaultSettings.KickMinEligiblePlayers))
        {
            ChatHandler.Instance.SendSystemMessage("There is not enough players in your team to initiate a vote", true);
            return;
        }
        // The start time is the requester's network time, so every client measures the countdown
        // from the same moment.
        photonView.RPC("StartVoteNetwork", PhotonTargets.All, p_PhotonPlayerID, PhotonNetwork.player.ID, PhotonNetwork.time, (byte)l_VoteType, l_EligblePlayers);
    }

    private void VoteYes(Button b)
    {
        // Once this client's own VoteNetwork has come back and recorded its ID, further clicks do
        // nothing.
        if (m_CurrentVoteType == VoteType.none || m_VoteKickInfos[m_CurrentVoteType] == null || m_VoteKickInfos[m_CurrentVoteType].votes.ContainsKey(PhotonNetwork.player.ID))
        {
            return;
        }
        photonView.RPC("VoteNetwork", PhotonTargets.All, PhotonNetwork.player.ID, true, (byte)m_CurrentVoteType);
    }

    private void VoteNo(Button b)
    {
        if (m_CurrentVoteType == VoteType.none || m_VoteKickInfos[m_CurrentVoteType] == null || m_VoteKickInfos[m_CurrentVoteType].votes.ContainsKey(PhotonNetwork.player.ID))
        {
            return;
        }
        photonView.RPC("VoteNetwork", PhotonTargets.All, PhotonNetwork.player.ID, false, (byte)m_CurrentVoteType);
    }

    [PunRPC]
    private void StartVoteNetwork(int p_KickPlayerID, int p_ByPlayerID, double p_StartTime, byte p_VoteType, int p_EligblePlayers)
    {
        VoteType l_VoteType = (VoteType)p_VoteType;
        // Stored on every client, eligible or not, so the cooldown check and vote recording work
        // everywhere.
        m_VoteKickInfos[l_VoteType] = new VoteKickInfo(p_KickPlayerID, p_StartTime, p_EligblePlayers);
        // The target and the other team get no panel.
        if (!EligibleForVote(l_VoteType, p_KickPlayerID))
        {
            return;
        }
        m_CurrentVoteType = l_VoteType;
        SetEnabled(true);
        ResetGUI();
        string l_DisplayName = PhotonCustomPropertiesHelper.GetPlayerDisplayName(PhotonPlayer.Find(p_KickPlayerID), true);
        m_NameText.text = string.IsNullOrEmpty(l_DisplayName) ? "Unknown" : l_DisplayName;
        m_LoadingBar.material.SetFloat("_CutOff", 1);
        #region VoteIcons
        Vector3 l_BackgroundSize = m_Background.bounds.size;
        // One blank icon per eligible voter.
        for (int i = 0; i < m_VoteKickInfos[l_VoteType].maxVotes; i++)
        {
            SpriteRenderer l_VoteIcon = Instantiate(m_VoteIconPrefab).GetComponent<SpriteRenderer>();
            l_VoteIcon.transform.parent = m_VoteHolder;
            Vector3 l_TrimmedSize = l_VoteIcon.bounds.size;
            // Icons are spread over the background width plus one icon: with width 10, icon width
            // 1 and 4 voters, the step is 11 / 5 = 2.2, and x offsets from the centre are 3.3,
            // 1.1, -1.1 and -3.3.
            float l_Diff = (l_BackgroundSize.x + l_TrimmedSize.x) / (m_VoteKickInfos[l_VoteType].maxVotes + 1);
            Vector3 l_VoteIconPosition = m_VoteHolder.position;
            // This works out to 4% of the background height below its centre.
            l_VoteIconPosition.y = m_Background.transform.position.y + l_BackgroundSize.y * 0.5f - l_BackgroundSize.y * 0.54f;
            l_VoteIconPosition.x = m_Background.transform.position.x + (l_BackgroundSize.x + l_TrimmedSize.x) * 0.5f - l_Diff * (i + 1);
            l_VoteIcon.transform.position = l_VoteIconPosition;
            m_VoteIcons.Add(l_VoteIcon);
        }
        #endregion
        ChatHandler.Instance.SendSystemMessage("A vote to remove " + l_DisplayName + " has been initiated", true);
    }

    [PunRPC]
    private void VoteNetwork(int p_PlayerID, bool p_Vote, byte p_VoteType)
    {
        VoteType l_VoteType = (VoteType)p_VoteType;
        // Every client records every vote, so the tallies in EndVote agree.
        m_VoteKickInfos[l_VoteType].votes.Add(p_PlayerID, p_Vote);
        if (!EligibleForVote(l_VoteType, m_VoteKickInfos[l_VoteType].playerID))
        {
            return;
        }
        int l_AgreedAmount = 0, l_DisagreedAmount = 0;
        foreach (KeyValuePair<int, bool> vote in m_VoteKickInfos[l_VoteType].votes)
        {
            if (vote.Value)
            {
                // Icons are redrawn from all votes each time: yes fills from the last index inward
                // and no from index 0, so with 4 icons, 2 yes and 1 no, indices 3 and 2 show yes
                // and index 0 shows no.
                m_VoteIcons[m_VoteIcons.Count - (++l_AgreedAmount)].sprite = m_VoteYesSprite;
            }
            else
            {
                m_VoteIcons[l_DisagreedAmount++].sprite = m_VoteNoSprite;
            }
        }
        // All eligible teammates have voted, so the vote ends before the timer.
        if (l_AgreedAmount + l_DisagreedAmount >= m_VoteKickInfos[l_VoteType].maxVotes)
        {
            EndVote(l_VoteType);
        }
    }

    private void EndVote(VoteType p_VoteType)
    {
        // Returns while votes are missing and time remains; a call from VoteNetwork therefore goes
        // on only when all have voted, and one from Update only after the duration.
        if (m_VoteKickInfos[p_VoteType].maxVotes > m_VoteKickInfos[p_VoteType].votes.Count && ((PhotonNetwork.time - m_VoteKickInfos[m_CurrentVoteType].time) <= DefaultSettings.KickDuration))
        {
            return;
        }
        int l_AgreedAmount = 0, l_DisagreedAmount = 0;
        foreach (KeyValuePair<int, bool> vote in m_VoteKickInfos[p_VoteType].votes)
        {
            if (vote.Value)
            {
                l_AgreedAmount++;
            }
            else
            {
                l_DisagreedAmount++;
            }
        }
        // A strict majority of cast votes is needed: a 2-2 tie fails, and missing votes count for
        // neither side.
        if (l_AgreedAmount > l_DisagreedAmount)
        {
            // Several clients can reach this point and each broadcasts; the ended flag in
            // EndVoteNetwork lets only the first arrival take effect.
            photonView.RPC("EndVoteNetwork", PhotonTargets.All, true, (byte)p_VoteType);
        }
        else
        {
            photonView.RPC("EndVoteNetwork", PhotonTargets.All, false, (byte)p_VoteType);
        }
    }

    [PunRPC]
    private void EndVoteNetwork(bool p_Success, byte p_VoteType)
    {
        VoteType l_VoteType = (VoteType)p_VoteType;
        // Repeats from other clients' broadcasts are dropped here.
        if (m_VoteKickInfos[l_VoteType] == null || m_VoteKickInfos[l_VoteType].ended)
        {
            return;
        }
        m_VoteKickInfos[l_VoteType].ended = true;
        SetEnabled(false);
        string l_DisplayName = PhotonCustomPropertiesHelper.GetPlayerDisplayName(PhotonPlayer.Find(m_VoteKickInfos[l_VoteType].playerID), true);
        l_DisplayName = string.IsNullOrEmpty(l_DisplayName) ? "Unknown" : l_DisplayName;
        l_DisplayName = "<color=" + ChatHandler.Instance.GetPlayerChatColor(m_VoteKickInfos[l_VoteType].playerID) + ">" + l_DisplayName + "</color>";
        if (p_Success)
        {
            ChatHandler.Instance.SendSystemMessage(l_DisplayName + " has been removed from the game", true);
            // Only the kicked player's own client disconnects itself.
            if (m_VoteKickInfos[l_VoteType].playerID == PhotonNetwork.player.ID)
            {
                Connector.Instance.Disconnect("You have been vote kicked from the game");
            }
        }
        else
        {
            ChatHandler.Instance.SendSystemMessage("The vote to remove " + l_DisplayName + " failed", true);
        }
    }

    /// <summary>
    /// Eligible means a different player on the team matching the vote type; p_PlayerID defaults to
    /// this client, and lobby or none votes never qualify.
    /// </summary>
    private bool EligibleForVote(VoteType p_VoteType, int p_KickPlayerID, int p_PlayerID = -1)
    {
        bool l_Value = false;
        if (p_PlayerID == -1)
        {
            p_PlayerID = PhotonNetwork.player.ID;
        }
        if (p_KickPlayerID != p_PlayerID)
        {
            Team l_PlayerTeam = PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonPlayer.Find(p_PlayerID));
            if (p_VoteType == VoteType.prop && l_PlayerTeam == Team.prop)
            {
                l_Value = true;
            }
            if (p_VoteType == VoteType.hunter && l_PlayerTeam == Team.hunter)
            {
                l_Value = true;
            }
        }
        return l_Value;
    }

    private void ResetGUI()
    {
        // The first call only creates the list; later calls destroy the previous vote's icons.
        if (m_VoteIcons == null)
        {
            m_VoteIcons = new List<SpriteRenderer>();
            return;
        }
        foreach (SpriteRenderer l_VoteIcon in m_VoteIcons)
        {
            Destroy(l_VoteIcon.gameObject);
        }
        m_VoteIcons.Clear();
    }

    public enum VoteType : byte
    {
        none = 0, lobby = 1, hunter = 2, prop = 3
    };

    private class VoteKickInfo
    {
        /// <summary>
        /// time is the network start time, votes maps player ID to yes or no, maxVotes is the
        /// eligible count at start, and ended stops a second end from being handled.
        /// </summary>
        public double time;
        public Dictionary<int, bool> votes;
        public int maxVotes;
        public int playerID;
        public bool ended;

        public VoteKickInfo(int p_PlayerID, double p_Time, int p_MaxVotes)
        {
            this.time = p_Time;
            votes = new Dictionary<int, bool>();
            maxVotes = p_MaxVotes;
            playerID = p_PlayerID;
            ended = false;
        }
    }

}
