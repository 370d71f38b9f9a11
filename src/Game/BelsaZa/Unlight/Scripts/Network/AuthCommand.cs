/*
 * Encodes the authentication commands the client sends and decodes the ones the server sends back.
 * Each Cs method records a label with MainController and then builds a big-endian packet. The
 * packet is a 2-byte command id followed by the fields, with each string written as a 2-byte
 * length and its UTF-8 bytes. The constructor registers the Sc handlers. Each handler reads
 * fixed-width big-endian fields from a payload whose first field starts at offset 0, then passes
 * the values to the AuthServer singleton.
 */
using UnityEngine;
using System;
using System.Text;

namespace Unlight.Network
{
	public class AuthCommand : Command
	{
		public AuthCommand()
		{
			// Handlers are appended in this order, so reordering or inserting one changes the
			// position each handler holds in receiveCommands.
			this.receiveCommands.Add(ScRegisterResult);
			this.receiveCommands.Add(ScAuthReturn);
			this.receiveCommands.Add(ScAuthCert);
			this.receiveCommands.Add(ScAuthFail);
			this.receiveCommands.Add(ScKeepAlive);
			this.receiveCommands.Add(ScErrorNo);
			this.receiveCommands.Add(ScRequestReregister);
			this.receiveCommands.Add(ScLobbyServerInfo);
			this.receiveCommands.Add(ScVersionInfo);
			this.receiveCommands.Add(ScMentenanceInfo);
		}

		public byte[] CsRegister(string name, string email, string salt, string verifire)
		{ 
			// The label is recorded before encoding, so it is set even if building the packet
			// later throws.
			MainController.Instance.SetCommand("Auth:CsRegister");
			
			byte[][] bas = new byte[5][];
			byte[] ba;

			// BitConverter writes host order, and the reverse on little-endian hosts makes every
			// field big-endian on the wire, so 0 becomes bytes 00 00.
			ba = System.BitConverter.GetBytes((short)0);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba);
			bas[0] = ba; // CommandId

			ba = UTF8.StringToByteArray(name);
			// The length prefix is the UTF-8 byte count, not the character count, and the short
			// cast keeps only its low 16 bits.
			byte[] ba2 = System.BitConverter.GetBytes((short)ba.Length);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba2);
			// Combine receives the prefix first, so each field reads as length then bytes, and the
			// final Combine concatenates the fields in array order.
			bas[1] = Combine(new byte[][] { ba2, ba }); // UserName

			ba = UTF8.StringToByteArray(email);
			ba2 = System.BitConverter.GetBytes((short)ba.Length);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba2);
			bas[2] = Combine(new byte[][] { ba2, ba }); // Email

			ba = UTF8.StringToByteArray(salt);
			ba2 = System.BitConverter.GetBytes((short)ba.Length);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba2);
			bas[3] = Combine(new byte[][] { ba2, ba }); // Salt

			ba = UTF8.StringToByteArray(verifire);
			ba2 = System.BitConverter.GetBytes((short)ba.Length);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba2);
			bas[4] = Combine(new byte[][] { ba2, ba }); // Verifire
			
			return Combine(bas);
		}

		public byte[] CsAuthStart(string name, string clientPubKey)
		{ 
			MainController.Instance.SetCommand("Auth:CsAuthStart");
			
			byte[][] bas = new byte[3][];
			byte[] ba;

			ba = System.BitConverter.GetBytes((short)1);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba);
			bas[0] = ba; // CommandId

			ba = UTF8.StringToByteArray(name);
			byte[] ba2 = System.BitConverter.GetBytes((short)ba.Length);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba2);
			bas[1] = Combine(new byte[][] { ba2, ba }); // UserName

			ba = UTF8.StringToByteArray(clientPubKey);
			ba2 = System.BitConverter.GetBytes((short)ba.Length);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba2);
			bas[2] = Combine(new byte[][] { ba2, ba }); // ClientPubKey

			return Combine(bas);
		}

		public byte[] CsAuthGetMatcher(string matcher)
		{ 
			MainController.Instance.SetCommand("Auth:CsAuthGetMatcher");
			
			byte[][] bas = new byte[2][];
			byte[] ba;

			// Traced example: CsAuthGetMatcher("ab") yields 00 02 (command id), 00 02 (length), 61
			// 62 (the UTF-8 bytes).
			ba = System.BitConverter.GetBytes((short)2);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba);
			bas[0] = ba; // CommandId

			ba = UTF8.StringToByteArray(matcher);
			byte[] ba2 = System.BitConverter.GetBytes((short)ba.Length);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba2);
			bas[1] = Combine(new byte[][] { ba2, ba }); // Matcher

			return Combine(bas);
		}

		public byte[] CsLogout()
		{ 
			MainController.Instance.SetCommand("Auth:CsLogout");
			
			byte[][] bas = new byte[1][];
			byte[] ba;

			ba = System.BitConverter.GetBytes((short)3);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba);
			bas[0] = ba; // CommandId

			return Combine(bas);
		}

		public byte[] CsKeepAlive()
		{ 
			MainController.Instance.SetCommand("Auth:CsKeepAlive");
			
			byte[][] bas = new byte[1][];
			byte[] ba;

			ba = System.BitConverter.GetBytes((short)4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba);
			bas[0] = ba; // CommandId

			return Combine(bas);
		}

		public byte[] CsReregister(string useId, string salt, string verifire)
		{ 
			MainController.Instance.SetCommand("Auth:CsReregister");
			
			byte[][] bas = new byte[4][];
			byte[] ba;

			ba = System.BitConverter.GetBytes((short)5);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba);
			bas[0] = ba; // CommandId

			ba = UTF8.StringToByteArray(useId);
			byte[] ba2 = System.BitConverter.GetBytes((short)ba.Length);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba2);
			bas[1] = Combine(new byte[][] { ba2, ba }); // UserId

			ba = UTF8.StringToByteArray(salt);
			ba2 = System.BitConverter.GetBytes((short)ba.Length);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba2);
			bas[2] = Combine(new byte[][] { ba2, ba }); // Salt

			ba = UTF8.StringToByteArray(verifire);
			ba2 = System.BitConverter.GetBytes((short)ba.Length);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba2);
			bas[3] = Combine(new byte[][] { ba2, ba }); // Verifire

			return Combine(bas);
		}

		public byte[] CsUpdateTutoPlay(int type)
		{ 
			MainController.Instance.SetCommand("Auth:CsUpdateTutoPlay");
			
			byte[][] bas = new byte[2][];
			byte[] ba;

			ba = System.BitConverter.GetBytes((short)6);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba);
			bas[0] = ba; // CommandId

			// Type is sent as a single byte, so only its low 8 bits survive: 256 goes out as 0,
			// and reversing a one-byte array changes nothing.
			ba = new byte[] { (byte)type };
			if (BitConverter.IsLittleEndian)
				Array.Reverse(ba);
			bas[1] = ba; // Type

			return Combine(bas);
		}

		private void ScRegisterResult(byte[] ba)
		{
			// Incoming numbers are 4 bytes wide, unlike the 2-byte prefixes this class sends, and
			// a payload shorter than 4 bytes makes BlockCopy throw.
			byte[] t = new byte[4];
			Buffer.BlockCopy(ba, 0, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			int num = BitConverter.ToInt32(t, 0); // No
			AuthServer.Instance.ScRegisterResult(num);
		}
		private void ScAuthReturn(byte[] ba)
		{
			byte[] t = new byte[4];
			Buffer.BlockCopy(ba, 0, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			// The length is read as unsigned and then cast to int, so a value above int.MaxValue
			// turns negative.
			int num = (int)BitConverter.ToUInt32(t, 0); // UserId
			string userId = UTF8.ByteArrayToString(ba, 4, num);

			t = new byte[4];
			// The second length follows the first string, so for userId "abc" num is 3, this
			// length sits at bytes 7 to 10, and the key starts at byte 11.
			Buffer.BlockCopy(ba, 4 + num, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			int keyNum = (int)BitConverter.ToUInt32(t, 0); // ServerPubKey
			string serverPubKey = UTF8.ByteArrayToString(ba, 4 + num + 4, keyNum);
			AuthServer.Instance.ScAuthReturn(userId, serverPubKey);
		}
		private void ScAuthCert(byte[] ba)
		{
			byte[] t = new byte[4];
			Buffer.BlockCopy(ba, 0, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			int num = (int)BitConverter.ToUInt32(t, 0); // UserId
			string userId = UTF8.ByteArrayToString(ba, 4, num);

			t = new byte[4];
			Buffer.BlockCopy(ba, 4 + num, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			// UserNo is read as a signed int, unlike the length just before it.
			int userNo = BitConverter.ToInt32(t, 0); // UserNo
			AuthServer.Instance.ScAuthCert(userId, userNo);
		}
		/// <summary>
		/// The payload is ignored; only the arrival of this command matters.
		/// </summary>
		private void ScAuthFail(byte[] ba)
		{
			AuthServer.Instance.ScAuthFail();
		}
		private void ScKeepAlive(byte[] ba)
		{
			AuthServer.Instance.ScKeepAlive();
		}
		private void ScErrorNo(byte[] ba)
		{
			byte[] t = new byte[4];
			Buffer.BlockCopy(ba, 0, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			int code = BitConverter.ToInt32(t, 0); // Code
			AuthServer.Instance.ScErrorNo(code);
		}
		/// <summary>
		/// The payload is ignored, and the request is passed straight on.
		/// </summary>
		private void ScRequestReregister(byte[] ba)
		{
			AuthServer.Instance.ScRequestReregister();
		}
		private void ScLobbyServerInfo(byte[] ba)
		{
			byte[] t = new byte[4];
			Buffer.BlockCopy(ba, 0, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			int num = (int)BitConverter.ToUInt32(t, 0); // IPAddress
			string iPAddress = UTF8.ByteArrayToString(ba, 4, num);

			t = new byte[4];
			// The port is a 4-byte int right after the address string, at offset 4 + num.
			Buffer.BlockCopy(ba, 4 + num, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			int port = BitConverter.ToInt32(t, 0); // Port
			
			AuthServer.Instance.ScLobbyServerInfo(iPAddress, port);
		}

		private void ScVersionInfo(byte[] ba)
		{
			byte[] t = new byte[4];
			Buffer.BlockCopy(ba, 0, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			// Five 4-byte ints sit back to back at offsets 0, 4, 8, 12 and 16, so the payload must
			// hold at least 20 bytes.
			int libraryLatest = BitConverter.ToInt32(t, 0); // LibraryLatest
			t = new byte[4];
			Buffer.BlockCopy(ba, 4, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			int resourceLatest = BitConverter.ToInt32(t, 0); // ResourceLatest
			t = new byte[4];
			Buffer.BlockCopy(ba, 8, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			int libraryLimit = BitConverter.ToInt32(t, 0); // LibraryLimit
			t = new byte[4];
			Buffer.BlockCopy(ba, 12, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			int resourceLimit = BitConverter.ToInt32(t, 0); // ResourceLimit
			t = new byte[4];
			Buffer.BlockCopy(ba, 16, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			int captureUrlCount = BitConverter.ToInt32(t, 0); // CaptureUrlCount
			
			AuthServer.Instance.ScVersionInfo(libraryLatest, resourceLatest, libraryLimit, resourceLimit, captureUrlCount);
		}

		private void ScMentenanceInfo(byte[] ba)
		{
			byte[] t = new byte[4];
			Buffer.BlockCopy(ba, 0, t, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(t);
			// A length field followed by that many UTF-8 bytes; nothing after the message is read.
			int num = (int)BitConverter.ToUInt32(t, 0); // Message
			string message = UTF8.ByteArrayToString(ba, 4, num);

			AuthServer.Instance.ScMentenanceInfo(message);
		}
	}

}
