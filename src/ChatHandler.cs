/*
 * Keeps this client's chat log and sends chat text to other players through Photon. Outgoing text
 * is stripped of rich-text tags, throttled by a cooldown, serialized by ChatMessage and handed to
 * ChatRPCHandler. Incoming byte payloads are decoded and appended to the log, and every appended
 * message, local system notices included, is pushed to subscribers. It also tracks a muted-player
 * set and picks ally, enemy or neutral name colours from team membership. Start must run before
 * anything touches the lists.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class ChatHandler : MonoBehaviour {
	public delegate void ChatMessageAdded(ChatMessage p_Msg);
	
	/// <summary>
	/// Cached scene instance; Instance searches the scene only while this is null.
	/// </summary>
	private static ChatHandler m_Instance;
	private float m_LastMsgSentTime;
	private List<ChatMessage> m_Messages;

	private List<int> m_MutedPlayers;
	private ChatMessageAdded m_ChatMessageAddedDelegate;

	public static ChatHandler Instance
	{
		get
		{
			if (m_Instance == null) {
				m_Instance = GameObject.FindObjectOfType<ChatHandler>();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Both lists are created here, so every member except ClearMessages needs Start to have run
	/// first.
	/// </summary>
	void Start()
	{
		m_Messages = new List<ChatMessage>();
		m_MutedPlayers = new List<int>();
	}

	/// <summary>
	/// The tags are replaced before serialization, so the text that leaves this client no longer
	/// carries them.
	/// </summary>
	public void SendChatMessage(string p_Msg)
	{
		EscapeMarkup(ref p_Msg);
		SendPublicMessage(p_Msg);
	}

	// disable markup
	private void EscapeMarkup(ref string p_Text)
	{
		// Each pattern replaces a whole opening-to-closing tag pair with a fixed italic notice,
		// matching lazily so separate pairs are replaced one by one. For example, "<b>hi</b>
		// there" becomes "<i>illegal expression</i> there". The <i> pattern runs last, so it also
		// rewrites the notices inserted by the earlier patterns, each time into the same text.
		p_Text = Regex.Replace(p_Text, @"<color.+?>.+?</color>", "<i>illegal expression</i>");
		p_Text = Regex.Replace(p_Text, @"<b>.+?</b>", "<i>illegal expression</i>");
		p_Text = Regex.Replace(p_Text, @"<size.+?>.+?</size>", "<i>illegal expression</i>");
		p_Text = Regex.Replace(p_Text, @"<i>.+?</i>", "<i>illegal expression</i>");
	}

	private void SendPublicMessage(string p_Msg)
	{
		ChatMessage chatMessage = new ChatMessage(p_Msg, PhotonCustomPropertiesHelper.
		                                                      GetMyPlayerDisplayName(true), -1, PhotonNetwork.player.ID);

		// The > 0 test skips the cooldown until the first message has gone out. Rejected messages
		// do not reset the timer.
		if (m_LastMsgSentTime > 0 && Time.time - m_LastMsgSentTime < DefaultSettings.ChatMessageCooldown)
		{
			SendSystemMessage("Please wait a while before sending your next message");
			return;
		}
		
		// PhotonTargets.All includes this client, so the sender's own copy comes back as a payload
		// rather than being added here directly.
		ChatRPCHandler.Instance.SendPublicMessage(PhotonTargets.All, ChatMessage.Serialize(chatMessage));
		m_LastMsgSentTime = Time.time;
	}

	/// <summary>
	/// Decodes a serialized payload and logs it. A payload that fails to decode is dropped without
	/// notice.
	/// </summary>
	public void SendPublicMessage(byte[] p_Message)
	{
		ChatMessage chatMessage = ChatMessage.Deserialize(p_Message) as ChatMessage;
		if (chatMessage == null)
			return;
		AddMessage(chatMessage);
	}

	public void SendSystemMessage(string p_Msg, bool p_Format = true)
	{
		// Sender ID -1 and no private flag make ChatMessage.ToString show the text without a
		// sender prefix.
		AddMessage(new ChatMessage(p_Msg, string.Empty, DefaultSettings.ChatSystemColor,-1, false, p_Format));
	}
	
	private void AddMessage(ChatMessage p_Message)
	{
		m_Messages.Add(p_Message);
		if (m_ChatMessageAddedDelegate != null)
		{
			m_ChatMessageAddedDelegate(p_Message);
		}
	}

	/// <summary>
	/// Returns the live list, so the caller's changes alter the log itself.
	/// </summary>
	public List<ChatMessage> GetAllMessages()
	{
		return m_Messages;
	}

	public void ClearMessages()
	{
		if (m_Messages != null)
			m_Messages.Clear();
	}

	public void Subscribe(ChatMessageAdded p_Callack)
	{
		// Delegates are multicast: subscribing the same callback twice makes it run twice per
		// message.
		m_ChatMessageAddedDelegate += p_Callack;
	}

	public void IgnorePlayer(int p_PlayerPhotonID)
	{
		if (!m_MutedPlayers.Contains(p_PlayerPhotonID))
		{
			m_MutedPlayers.Add(p_PlayerPhotonID);
		}
	}

	public void UnIgnorePlayer(int p_PlayerPhotonID)
	{
		if (m_MutedPlayers.Contains(p_PlayerPhotonID))
		{
			m_MutedPlayers.Remove(p_PlayerPhotonID);
		}
	}

	public bool IsPlayerIgnored(int p_PlayerID)
	{
		return m_MutedPlayers.Contains(p_PlayerID);
	}

	public string GetPlayerChatColor(int p_PlayerID)
	{
		Team myTeam = PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player);
		//player 2 team
		Team p2team = PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonPlayer.Find(p_PlayerID));

		// Example: if the other player's team is none, the colour stays neutral. If this client
		// has no team and the other player is a prop, the colour is ally. Any other mismatch is
		// enemy.
		Color32 colorType = DefaultSettings.ChatColors[DefaultSettings.ChatNeutralColor];
		if (p2team != Team.none)
		{
			if (myTeam == p2team || (myTeam == Team.none && p2team == Team.prop))
			{
				colorType = DefaultSettings.ChatColors[DefaultSettings.ChatAllyColor];
			}
			else
			{
				colorType = DefaultSettings.ChatColors[DefaultSettings.ChatEnemyColor];
			}
		}

		return SystemHandeler.Instance.RGBToHex(colorType);
	}
}
