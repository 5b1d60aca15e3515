/*
 * Holds one chat line and converts it both to display text and to a compact byte form for network
 * transfer. Serialize writes two length prefixes, then the sender and message bytes, then the
 * colour, sender ID and private flag. Deserialize reads these fields back in the same order and
 * checks the lengths against the buffer first. The format flag is not part of the byte form, so
 * decoded messages always get false. ToString colours the sender name by comparing the sender's
 * team with the local player's team.
 */
using System;
using ExitGames.Client.Photon;

public class ChatMessage {
	public int senderPhotonID;
	public string sender;
	public string message;
	public int colorType;
	public bool privateMessage;
	public bool format;

	public ChatMessage() {}

	public ChatMessage(
		string p_Message,
		string p_SenderName,
		int p_ColorType = -1,
		int p_SenderPhotonID = -1,
		bool p_PrivateMessage = false,
		bool p_Format = false)
	{
		message = p_Message;
		sender = p_SenderName;
		// -1 is the "not given" marker and is swapped for the default colour, so a stored
		// colorType is never -1.
		colorType = p_ColorType == -1 ? DefaultSettings.ChatDefaultColor : p_ColorType;
		senderPhotonID = p_SenderPhotonID;
		privateMessage = p_PrivateMessage;
		format = p_Format;
	}

	public override string ToString()
	{
		string msg = String.Empty;
		// Sender ID -1 with no private flag marks a system line, which is shown without any prefix
		// or colour.
		if (senderPhotonID == -1 && privateMessage == false)
		{
			msg = message;
		}
		else
		{
		
			UnityEngine.Color32 chatColorType;
			if (!privateMessage)
			{
				// Team equality alone decides the colour here, so two players who both have no
				// team count as allies.
				if(PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonPlayer.Find(senderPhotonID)) == PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player))
					chatColorType = DefaultSettings.ChatColors[DefaultSettings.ChatAllyColor];
				else
					chatColorType = DefaultSettings.ChatColors[DefaultSettings.ChatEnemyColor];
			}
			else
			{
				chatColorType = DefaultSettings.ChatColors[DefaultSettings.ChatPrivateColor];
			}

			string chatColor = SystemHandeler.Instance.RGBToHex(chatColorType);
			string chatSender = String.IsNullOrEmpty(sender) ? "Unknown" : sender;
			
			msg =  "<color=" + chatColor + ">" + chatSender + ":</color> " + message;
		}

		return msg;
	}

	public string ToStringNoColor()
	{
		string msg = String.Empty;

		// Unlike ToString, only the sender ID is checked, so a private message with ID -1 is also
		// printed bare.
		if (senderPhotonID == -1)
		{
			msg = message;
		}
		else
		{
			string chatSender = String.IsNullOrEmpty(sender) ? "Uknown" : sender;
			msg = "<b>" + chatSender + ":</b> " + message;
		}

		return msg;
	}
	

	public static byte[] Serialize(object p_Object)
	{
		ChatMessage chatMessage = p_Object as ChatMessage;

		byte[] senderBytes = Protocol.Serialize(chatMessage.sender);
		byte[] messageBytes = Protocol.Serialize(chatMessage.message);
		// Room is made for the two 4-byte length prefixes, both strings, the 4-byte colour, the
		// 4-byte ID and the 2-byte flag.
		byte[] result = new byte[senderBytes.Length + 4 + messageBytes.Length + 4 + 4 + 4 + 2 + 4];
		
		int worker = 0;
		// Each Protocol.Serialize call writes at worker and moves it past what it wrote, so the
		// order of these calls is the wire order.
		Protocol.Serialize(senderBytes.Length, result, ref worker);
		Protocol.Serialize(messageBytes.Length, result, ref worker);

		Array.Copy(senderBytes, 0, result, worker, senderBytes.Length);
		worker += senderBytes.Length;
		Array.Copy(messageBytes, 0, result, worker, messageBytes.Length);
		worker += messageBytes.Length;
		
		Protocol.Serialize(chatMessage.colorType, result, ref worker);
		Protocol.Serialize(chatMessage.senderPhotonID, result, ref worker);
		Protocol.Serialize(chatMessage.privateMessage ? (short) 1 : (short) 0, result, ref worker);

		return result;
	}
	
	public static object Deserialize(byte[] p_Bytes)
	{
		int senderBytes,
			messageBytes = 0;
		int worker = 0;
		// Eight bytes is the smallest size that still holds both length prefixes.
		if (p_Bytes == null || p_Bytes.Length < 8)
			return null;
		Protocol.Deserialize(out senderBytes, p_Bytes, ref worker);
		Protocol.Deserialize(out messageBytes, p_Bytes, ref worker);

		int trailingBytes = 4 + 4 + 2;
		// Each limit is measured against the bytes still left after the earlier fields, so a
		// negative or oversized length cannot read past the end. Example: a 12-byte buffer whose
		// lengths are 0 and 0 leaves 4 bytes, fewer than the 10 trailing bytes, so it returns
		// null.
		if (senderBytes < 0 || messageBytes < 0
			|| senderBytes > p_Bytes.Length - worker
			|| messageBytes > p_Bytes.Length - worker - senderBytes
			|| trailingBytes > p_Bytes.Length - worker - senderBytes - messageBytes)
			return null;

		byte[] senderString = new byte[senderBytes];
		byte[] messageString = new byte[messageBytes];

		Array.Copy(p_Bytes, worker, senderString, 0, senderBytes);
		worker += senderString.Length;
		Array.Copy(p_Bytes, worker, messageString, 0, messageBytes);
		worker += messageString.Length;
		
		int colorType;
		Protocol.Deserialize(out colorType, p_Bytes, ref worker);
		int senderPhotonID;
		Protocol.Deserialize(out senderPhotonID, p_Bytes, ref worker);
		short isPrivate;
		Protocol.Deserialize(out isPrivate, p_Bytes, ref worker);

		// Message comes first in the constructor's parameters even though the sender comes first
		// in the bytes.
		return new ChatMessage((string)Protocol.Deserialize(messageString),
			(string)Protocol.Deserialize(senderString), colorType, senderPhotonID,
			isPrivate == 0 ? false : true);
	}
}
