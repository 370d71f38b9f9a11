using System;
using System.Text;

namespace Unlight.Network
{
	/// <summary>
	/// 大廳命令
	/// </summary>
	public class LobbyCommand : Command
	{
		#region 初始化

		/// <summary>
		/// 初始化所有命令
		/// </summary>
   		public LobbyCommand()
		{
			// No command code is written next to any handler here. If incoming commands are
			// matched to handlers by position, then inserting, removing or reordering an entry
			// shifts every handler after it. New handlers belong at the end.
			receiveCommands.Add(ScNegoCert); // 回應伺服器協商加密
			receiveCommands.Add(ScLoginCert); // 回應登入成功
			receiveCommands.Add(ScLoginFail); // 回應登入失敗
			receiveCommands.Add(ScReloginOk); // 回應重新登入
			receiveCommands.Add(ScAvatarRegistrationInfo); // 回應傳送角色資料
			receiveCommands.Add(ScNews); // 回應傳送系統訊息
			receiveCommands.Add(ScCreateAvatarSuccess); // 回應建立角色成功
			receiveCommands.Add(ScCheckAvatarName); // 回應檢查角色名稱
			receiveCommands.Add(ScEquipChangeSucc); // 回應更換外型成功
			receiveCommands.Add(ScGetPart); // 回應取得零件
			receiveCommands.Add(ScDataServerInfo); // 回應傳送DataServer資訊
			receiveCommands.Add(ScMatchServerInfo); // 回應傳送Matching資訊
			receiveCommands.Add(ScCreateDeckOk); // 回應新增牌組成功
			receiveCommands.Add(ScUpdateDeckOk); // 回應更新牌組成功
			receiveCommands.Add(ScUpdateDeckNameOk); // 回應更新牌組名成功
			receiveCommands.Add(ScDeleteDeckOk); // 回應刪除牌組成功
			receiveCommands.Add(ScGetCard); // 回應取得卡片
			receiveCommands.Add(ScAddItemInventory); // 回應增加庫存物
			receiveCommands.Add(ScUpdateGem); // 回應更新GEM
			receiveCommands.Add(ScTransitionCode); // 回應傳送移轉碼
			receiveCommands.Add(ScTransitionCodeOk); // 回應設定移轉碼成功
			receiveCommands.Add(ScTransitionCodeFailed); // 回應設定移轉碼失敗
			receiveCommands.Add(ScGetLotCards); // 回應傳送卡片資訊
			receiveCommands.Add(ScUseItemSuccess); // 回應道具使用成功
			receiveCommands.Add(ScDecompositionResult); // 回應卡片分解結果
			receiveCommands.Add(ScCompositionResult); // 回應卡片合成結果
			receiveCommands.Add(ScErrorNo); // 回應錯誤代碼
			receiveCommands.Add(ScKeepAlive); // 回應連線封包
			receiveCommands.Add(ScUpdateNoticeData); // 回應更新通知資料
			receiveCommands.Add(ScUpdateAchievementData); // 回應更新成就資料
			receiveCommands.Add(ScChangeAvatarPartSucc); // 回應更換外型
			receiveCommands.Add(ScDecompositionSurplusCardsConfirm); // 回應批量分卡卡片結果（確認）
			receiveCommands.Add(ScDecompositionSurplusCardsResult); // 回應批量分卡卡片結果（最後）
			receiveCommands.Add(ScPromoCodeSuccess); // 回應促銷代碼使用成功
			receiveCommands.Add(ScUpdateAchievementProgress); // 回應成就達成進度
			receiveCommands.Add(ScUpdateStoryNum); // 回應更新故事編號
			receiveCommands.Add(ScStoryContent); // 回應故事資訊
			receiveCommands.Add(ScUpdateRGem); // 回應更新紅寶石
			receiveCommands.Add(ScAddPartInventory); // 回應增加部品庫存量
		}

		#endregion

		#region 教學客戶端送出

		#region 回應伺服器協商加密

		/// <summary>
		/// 傳送協商是否加密，並回傳UID
		/// </summary>
		/// <param name="uid">UID</param>
		/// <returns></returns>
		public byte[] CsNegotiation(int uid)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int UID
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsNegotiation");
		
			// Each builder turns every field into its own big-endian byte array and passes the
			// parts to Combine in index order, which is the order sent. The slot count here must
			// equal the number of fields set below, or a slot is left null.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)0);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			// BitConverter.GetBytes follows the host byte order. Little-endian hosts reverse the
			// bytes to big-endian, and big-endian hosts already have that order. Example: code 0
			// goes out as 00 00.
			command[0] = getCommand;
			// Int UID
			byte[] getUID = BitConverter.GetBytes(uid);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getUID);
			}
			command[1] = getUID;

			// The result is 6 bytes: 00 00 and then the UID. Example: uid 258 gives 00 00 00 00 01
			// 02.
			return Combine( command );
		}
		
		#endregion
		
		#region 回應登入成功

		/// <summary>
		/// 傳送登入成功並回傳登入代理的OK和CryptedSign
		/// </summary>
		/// <param name="ok">OK</param>
		/// <param name="cryptedSign">CryptedSign</param>
		/// <returns></returns>
		public byte[] CsLogin(string ok, string cryptedSign)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Short OK的次陣列長度
				Byte[] OK的次陣列
				Short CryptedSign的次陣列長度
				Byte[] CryptedSign的次陣列
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsLogin");
		
			// Three parts: code 1, then OK and CryptedSign, each a length prefix joined to its
			// bytes.
			byte[][] command = new byte[3][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)1);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			// Short OK的次陣列長度
			byte[] bOk = UTF8.StringToByteArray(ok);
			// The prefix counts the bytes StringToByteArray returned, not the characters, and it
			// is cast to Int16. Text longer than 32767 bytes wraps to a wrong or negative prefix,
			// so every string field sent by this class has to stay within that size.
			byte[] getOkLength = BitConverter.GetBytes((Int16)bOk.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getOkLength);
			}
			// The two-byte length and its bytes are joined into one part, so the whole string
			// field takes a single slot in command. Example: "ab" encoded as ASCII becomes 00 02
			// 61 62.
			command[1] = Combine(new byte[][]{getOkLength, bOk});

			// Short CryptedSign的次陣列長度
			byte[] bCryptedSign = UTF8.StringToByteArray(cryptedSign);
			byte[] getCryptedSignLength = BitConverter.GetBytes((Int16)bCryptedSign.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCryptedSignLength);
			}
			command[2] = Combine(new byte[][]{getCryptedSignLength, bCryptedSign});

			// Total size is 2 + (2 + OK bytes) + (2 + CryptedSign bytes).
			return Combine( command );
		}

		#endregion

		#region 回應登出成功

		/// <summary>
		/// 傳送登出成功
		/// </summary>
		/// <returns></returns>
		public byte[] CsLogout()
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsLogout");
		
			// A message without a body is just the two-byte code.
			byte[][] command = new byte[1][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)2);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			// Always 2 bytes: 00 02.
			return Combine( command );
		}

		#endregion

		#region 回應重新登入成功

		/// <summary>
		/// 傳送重新登入成功並回傳UID和SessionKey
		/// </summary>
		/// <param name="uid">UID</param>
		/// <param name="sessionKey">SessionKey</param>
		/// <returns></returns>
		public byte[] CsRelogin(int uid, string sessionKey)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int UID
				Short SessionKey的次陣列長度
				Byte[] SessionKey的次陣列
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsRelogin");
		
			// Three parts: code 3, the four-byte UID and the length-prefixed SessionKey.
			byte[][] command = new byte[3][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)3);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int UID
			byte[] getUID = BitConverter.GetBytes(uid);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getUID);
			}
			command[1] = getUID;

			// Short SessionKey的次陣列長度
			byte[] bSessionKey = UTF8.StringToByteArray(sessionKey);
			byte[] getSessionKeyLength = BitConverter.GetBytes((Int16)bSessionKey.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getSessionKeyLength);
			}
			command[2] = Combine(new byte[][]{getSessionKeyLength, bSessionKey});

			// Total size is 2 + 4 + 2 + SessionKey bytes.
			return Combine( command );
		}

		#endregion 

		#region 回應玩家存活封包

		/// <summary>
		/// 傳送回應玩家存活封包
		/// </summary>
		/// <returns></returns>
		public byte[] CsKeepAlive()
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsKeepAlive");
		
			// Always 2 bytes: 00 04.
			byte[][] command = new byte[1][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			return Combine( command );
		}

		#endregion

		#region 要求角色資料

		/// <summary>
		/// 用來告訴Lobby伺服器，要求角色資料
		/// </summary>
		/// <returns></returns>
		public byte[] CsRequestAvaterInfo()
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsRequestAvaterInfo");
		
			// Always 2 bytes: 00 05.
			byte[][] command = new byte[1][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)5);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			return Combine( command );
		}

		#endregion

		#region 要求角色註冊零件

		/// <summary>
		/// 用來告訴Lobby伺服器，要求角色註冊零件
		/// </summary>
		/// <returns></returns>
		public byte[] CsRetakeRegisterAvatarParts()
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsRetakeRegisterAvatarParts");
		
			// Always 2 bytes: 00 06.
			byte[][] command = new byte[1][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)6);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			return Combine( command );
		}	
	
		#endregion

		#region 建立角色
		
		/// <summary>
		/// 建立角色
		/// </summary>
		/// <returns></returns>
		public byte[] CsCreateAvatar(string name, string parts, int deck, string deckName)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Short name的次陣列長度
				Byte[] name的次陣列
				Short parts的次陣列長度
				Byte[] parts的次陣列
				Byte deck
				Short deckName的次陣列長度
				Byte[] deckName的次陣列
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsCreateAvatar");
		
			// Five parts in this order: code 7, name, parts, one deck byte, deckName. The deck
			// byte sits between two prefixed strings, so it must stay one byte wide for the server
			// to find where deckName starts.
			byte[][] command = new byte[5][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)7);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			// Short name的次陣列長度
			byte[] bName = UTF8.StringToByteArray(name);
			byte[] getNameLength = BitConverter.GetBytes((Int16)bName.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getNameLength);
			}
			command[1] = Combine(new byte[][]{getNameLength, bName});

			// Short parts的次陣列長度
			byte[] bParts = UTF8.StringToByteArray(parts);
			byte[] getPartsLength = BitConverter.GetBytes((Int16)bParts.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getPartsLength);
			}
			command[2] = Combine(new byte[][]{getPartsLength, bParts});

			// Byte deck
			byte[] getDeck = new byte[]{(byte)(SByte)deck};
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getDeck);
			}
			// deck is narrowed through SByte to one byte in the default unchecked context, so only
			// its low eight bits are sent. Example: -1 goes out as FF and 300 as 2C.
			command[3] = getDeck;

			// Short deckName的次陣列長度
			byte[] bDeckName = UTF8.StringToByteArray(deckName);
			byte[] getDeckNameLength = BitConverter.GetBytes((Int16)bDeckName.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getDeckNameLength);
			}
			command[4] = Combine(new byte[][]{getDeckNameLength, bDeckName});

			// Total size is 2 + (2 + name) + (2 + parts) + 1 + (2 + deckName) bytes.
			return Combine( command );
		}

		#endregion

		#region 建立牌組
		
		/// <summary>
		/// 建立牌組
		/// </summary>
		/// <returns></returns>
		public byte[] CsCreateDeck(string deckName, int nextIdxTwo, int nextIdxThree, int invId01, int invId02, int invId03, int invId04, int invId05, int invId06, int invId07, int invId08, int invId09, int invId10, int invId11, int invId12, int invId13, int invId14, int invId15, int invId16, int invId17, int invId18, int invId19, int invId20, int invId21, int invId22, int invId23, int invId24)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Short deckName的次陣列長度
				Byte[] deckName的次陣列
				Int nextIdxTwo
				Int nextIdxThree
				Int invId01
				Int invId02
				Int invId03
				Int invId04
				Int invId05
				Int invId06
				Int invId07
				Int invId08
				Int invId09
				Int invId10
				Int invId11
				Int invId12
				Int invId13
				Int invId14
				Int invId15
				Int invId16
				Int invId17
				Int invId18
				Int invId19
				Int invId20
				Int invId21
				Int invId22
				Int invId23
				Int invId24
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsCreateDeck");
		
			// 28 slots: code 8, the prefixed deckName, nextIdxTwo, nextIdxThree and the 24 invIds.
			// Every int is four bytes, so everything after the name is a fixed 104 bytes.
			byte[][] command = new byte[28][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)8);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			// Short deckName的次陣列長度
			byte[] bDeckName = UTF8.StringToByteArray(deckName);
			byte[] getDeckNameLength = BitConverter.GetBytes((Int16)bDeckName.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getDeckNameLength);
			}
			command[1] = Combine(new byte[][]{getDeckNameLength, bDeckName});

			// Int nextIdxTwo
			byte[] getNextIdxTwo = BitConverter.GetBytes(nextIdxTwo);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getNextIdxTwo);
			}
			command[2] = getNextIdxTwo;
			// Int nextIdxThree
			byte[] getNextIdxThree = BitConverter.GetBytes(nextIdxThree);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getNextIdxThree);
			}
			command[3] = getNextIdxThree;
			// Int invId01
			byte[] getInvId01 = BitConverter.GetBytes(invId01);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId01);
			}
			command[4] = getInvId01;
			// Int invId02
			byte[] getInvId02 = BitConverter.GetBytes(invId02);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId02);
			}
			command[5] = getInvId02;
			// Int invId03
			byte[] getInvId03 = BitConverter.GetBytes(invId03);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId03);
			}
			command[6] = getInvId03;
			// Int invId04
			byte[] getInvId04 = BitConverter.GetBytes(invId04);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId04);
			}
			command[7] = getInvId04;
			// Int invId05
			byte[] getInvId05 = BitConverter.GetBytes(invId05);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId05);
			}
			command[8] = getInvId05;
			// Int invId06
			byte[] getInvId06 = BitConverter.GetBytes(invId06);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId06);
			}
			command[9] = getInvId06;
			// Int invId07
			byte[] getInvId07 = BitConverter.GetBytes(invId07);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId07);
			}
			command[10] = getInvId07;
			// Int invId08
			byte[] getInvId08 = BitConverter.GetBytes(invId08);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId08);
			}
			command[11] = getInvId08;
			// Int invId09
			byte[] getInvId09 = BitConverter.GetBytes(invId09);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId09);
			}
			command[12] = getInvId09;
			// Int invId10
			byte[] getInvId10 = BitConverter.GetBytes(invId10);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId10);
			}
			command[13] = getInvId10;
			// Int invId11
			byte[] getInvId11 = BitConverter.GetBytes(invId11);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId11);
			}
			command[14] = getInvId11;
			// Int invId12
			byte[] getInvId12 = BitConverter.GetBytes(invId12);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId12);
			}
			command[15] = getInvId12;
			// Int invId13
			byte[] getInvId13 = BitConverter.GetBytes(invId13);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId13);
			}
			command[16] = getInvId13;
			// Int invId14
			byte[] getInvId14 = BitConverter.GetBytes(invId14);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId14);
			}
			command[17] = getInvId14;
			// Int invId15
			byte[] getInvId15 = BitConverter.GetBytes(invId15);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId15);
			}
			command[18] = getInvId15;
			// Int invId16
			byte[] getInvId16 = BitConverter.GetBytes(invId16);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId16);
			}
			command[19] = getInvId16;
			// Int invId17
			byte[] getInvId17 = BitConverter.GetBytes(invId17);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId17);
			}
			command[20] = getInvId17;
			// Int invId18
			byte[] getInvId18 = BitConverter.GetBytes(invId18);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId18);
			}
			command[21] = getInvId18;
			// Int invId19
			byte[] getInvId19 = BitConverter.GetBytes(invId19);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId19);
			}
			command[22] = getInvId19;
			// Int invId20
			byte[] getInvId20 = BitConverter.GetBytes(invId20);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId20);
			}
			command[23] = getInvId20;
			// Int invId21
			byte[] getInvId21 = BitConverter.GetBytes(invId21);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId21);
			}
			command[24] = getInvId21;
			// Int invId22
			byte[] getInvId22 = BitConverter.GetBytes(invId22);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId22);
			}
			command[25] = getInvId22;
			// Int invId23
			byte[] getInvId23 = BitConverter.GetBytes(invId23);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId23);
			}
			command[26] = getInvId23;
			// Int invId24
			byte[] getInvId24 = BitConverter.GetBytes(invId24);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId24);
			}
			command[27] = getInvId24;

			// Example: a 6-byte deckName gives 2 + 8 + 104 = 114 bytes.
			return Combine( command );
		}

		#endregion

		#region 修改牌組內卡片
		
		/// <summary>
		/// 修改牌組內卡片
		/// </summary>
		/// <returns></returns>
		public byte[] CsUpdateDeck(int deckId, int nextIdxTwo, int nextIdxThree, int invId01, int invId02, int invId03, int invId04, int invId05, int invId06, int invId07, int invId08, int invId09, int invId10, int invId11, int invId12, int invId13, int invId14, int invId15, int invId16, int invId17, int invId18, int invId19, int invId20, int invId21, int invId22, int invId23, int invId24)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int deckId
				Int nextIdxTwo
				Int nextIdxThree
				Int invId01
				Int invId02
				Int invId03
				Int invId04
				Int invId05
				Int invId06
				Int invId07
				Int invId08
				Int invId09
				Int invId10
				Int invId11
				Int invId12
				Int invId13
				Int invId14
				Int invId15
				Int invId16
				Int invId17
				Int invId18
				Int invId19
				Int invId20
				Int invId21
				Int invId22
				Int invId23
				Int invId24
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsUpdateDeck");
		
			// 28 slots: code 9, deckId, nextIdxTwo, nextIdxThree and the 24 invIds. With no string
			// field the size never changes.
			byte[][] command = new byte[28][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)9);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int deckId
			byte[] getDeckId = BitConverter.GetBytes(deckId);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getDeckId);
			}
			command[1] = getDeckId;
			// Int nextIdxTwo
			byte[] getNextIdxTwo = BitConverter.GetBytes(nextIdxTwo);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getNextIdxTwo);
			}
			command[2] = getNextIdxTwo;
			// Int nextIdxThree
			byte[] getNextIdxThree = BitConverter.GetBytes(nextIdxThree);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getNextIdxThree);
			}
			command[3] = getNextIdxThree;
			// Int invId01
			byte[] getInvId01 = BitConverter.GetBytes(invId01);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId01);
			}
			command[4] = getInvId01;
			// Int invId02
			byte[] getInvId02 = BitConverter.GetBytes(invId02);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId02);
			}
			command[5] = getInvId02;
			// Int invId03
			byte[] getInvId03 = BitConverter.GetBytes(invId03);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId03);
			}
			command[6] = getInvId03;
			// Int invId04
			byte[] getInvId04 = BitConverter.GetBytes(invId04);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId04);
			}
			command[7] = getInvId04;
			// Int invId05
			byte[] getInvId05 = BitConverter.GetBytes(invId05);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId05);
			}
			command[8] = getInvId05;
			// Int invId06
			byte[] getInvId06 = BitConverter.GetBytes(invId06);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId06);
			}
			command[9] = getInvId06;
			// Int invId07
			byte[] getInvId07 = BitConverter.GetBytes(invId07);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId07);
			}
			command[10] = getInvId07;
			// Int invId08
			byte[] getInvId08 = BitConverter.GetBytes(invId08);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId08);
			}
			command[11] = getInvId08;
			// Int invId09
			byte[] getInvId09 = BitConverter.GetBytes(invId09);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId09);
			}
			command[12] = getInvId09;
			// Int invId10
			byte[] getInvId10 = BitConverter.GetBytes(invId10);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId10);
			}
			command[13] = getInvId10;
			// Int invId11
			byte[] getInvId11 = BitConverter.GetBytes(invId11);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId11);
			}
			command[14] = getInvId11;
			// Int invId12
			byte[] getInvId12 = BitConverter.GetBytes(invId12);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId12);
			}
			command[15] = getInvId12;
			// Int invId13
			byte[] getInvId13 = BitConverter.GetBytes(invId13);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId13);
			}
			command[16] = getInvId13;
			// Int invId14
			byte[] getInvId14 = BitConverter.GetBytes(invId14);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId14);
			}
			command[17] = getInvId14;
			// Int invId15
			byte[] getInvId15 = BitConverter.GetBytes(invId15);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId15);
			}
			command[18] = getInvId15;
			// Int invId16
			byte[] getInvId16 = BitConverter.GetBytes(invId16);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId16);
			}
			command[19] = getInvId16;
			// Int invId17
			byte[] getInvId17 = BitConverter.GetBytes(invId17);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId17);
			}
			command[20] = getInvId17;
			// Int invId18
			byte[] getInvId18 = BitConverter.GetBytes(invId18);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId18);
			}
			command[21] = getInvId18;
			// Int invId19
			byte[] getInvId19 = BitConverter.GetBytes(invId19);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId19);
			}
			command[22] = getInvId19;
			// Int invId20
			byte[] getInvId20 = BitConverter.GetBytes(invId20);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId20);
			}
			command[23] = getInvId20;
			// Int invId21
			byte[] getInvId21 = BitConverter.GetBytes(invId21);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId21);
			}
			command[24] = getInvId21;
			// Int invId22
			byte[] getInvId22 = BitConverter.GetBytes(invId22);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId22);
			}
			command[25] = getInvId22;
			// Int invId23
			byte[] getInvId23 = BitConverter.GetBytes(invId23);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId23);
			}
			command[26] = getInvId23;
			// Int invId24
			byte[] getInvId24 = BitConverter.GetBytes(invId24);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId24);
			}
			command[27] = getInvId24;

			// Always 2 + 27 × 4 = 110 bytes.
			return Combine( command );
		}

		#endregion

		#region 修改牌組名稱
		
		/// <summary>
		/// 修改牌組名稱
		/// </summary>
		/// <returns></returns>
		public byte[] CsUpdateDeckName(int deckId, string deckName)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int deckId
				Short deckName的次陣列長度
				Byte[] deckName的次陣列
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsUpdateDeckName");
		
			// Code 10, a four-byte deckId and the prefixed deckName, for 2 + 4 + 2 + name bytes in
			// total.
			byte[][] command = new byte[3][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)10);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int deckId
			byte[] getDeckId = BitConverter.GetBytes(deckId);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getDeckId);
			}
			command[1] = getDeckId;

			// Short deckName的次陣列長度
			byte[] bDeckName = UTF8.StringToByteArray(deckName);
			byte[] getDeckNameLength = BitConverter.GetBytes((Int16)bDeckName.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getDeckNameLength);
			}
			command[2] = Combine(new byte[][]{getDeckNameLength, bDeckName});

			return Combine( command );
		}

		#endregion

		#region 刪除牌組
		
		/// <summary>
		/// 刪除牌組
		/// </summary>
		/// <returns></returns>
		public byte[] CsDeleteDeck(int deckId)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int deckId
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsDeleteDeck");
		
			// Code 11 and deckId, always 6 bytes.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)11);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int deckId
			byte[] getDeckId = BitConverter.GetBytes(deckId);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getDeckId);
			}
			command[1] = getDeckId;

			return Combine( command );
		}

		#endregion

		#region 告訴伺服器已經讀公告了

		/// <summary>
		/// 告訴伺服器已經讀公告了
		/// </summary>
		/// <returns></returns>
		public byte[] CsReadNotice(int invId, int selectIndex)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int invId
				Int selectIndex
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsReadNotice");
		
			// CsReadNotice and CsDeleteNotice build the same 10-byte body and differ only in the
			// code, 12 or 13.
			byte[][] command = new byte[3][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)12);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int invId
			byte[] getInvId = BitConverter.GetBytes(invId);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId);
			}
			command[1] = getInvId;
			// Int selectIndex
			byte[] getSelectIndex = BitConverter.GetBytes(selectIndex);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getSelectIndex);
			}
			command[2] = getSelectIndex;

			return Combine( command );
		}

		#endregion

		#region 刪除公告

		/// <summary>
		/// 刪除公告
		/// </summary>
		/// <returns></returns>
		public byte[] CsDeleteNotice(int invId, int selectIndex)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int invId
				Int selectIndex
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsDeleteNotice");
		
			// Same 10-byte layout as CsReadNotice, with code 13.
			byte[][] command = new byte[3][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)13);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int invId
			byte[] getInvId = BitConverter.GetBytes(invId);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getInvId);
			}
			command[1] = getInvId;
			// Int selectIndex
			byte[] getSelectIndex = BitConverter.GetBytes(selectIndex);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getSelectIndex);
			}
			command[2] = getSelectIndex;

			return Combine( command );
		}

		#endregion

		#region 要求移轉碼

		/// <summary>
		/// 用來告訴Lobby伺服器，要求移轉碼
		/// </summary>
		/// <returns></returns>
		public byte[] CsNewTransitionCode(string pass)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Short pass的次陣列長度
				Byte[] pass的次陣列
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsNewTransitionCode");
		
			// Code 14; pass is sent as a prefixed string of 2 + 2 + pass bytes.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)14);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			// Short pass的次陣列長度
			byte[] bPass = UTF8.StringToByteArray(pass);
			byte[] getPassLength = BitConverter.GetBytes((Int16)bPass.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getPassLength);
			}
			command[1] = Combine(new byte[][]{getPassLength, bPass});

			return Combine( command );
		}

		#endregion

		#region 設定移轉碼

		/// <summary>
		/// 用來告訴Lobby伺服器，設定移轉碼
		/// </summary>
		/// <returns></returns>
		public byte[] CsSetTransitionCode(string code)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Short code的次陣列長度
				Byte[] code的次陣列
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsSetTransitionCode");
		
			// CsSetTransitionCode, CsSaveTrasitionCodeOk and CsSendPromoCode build the same body
			// and differ only in the code: 15, 16 or 24.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)15);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			// Short code的次陣列長度
			byte[] bCode = UTF8.StringToByteArray(code);
			byte[] getCodeLength = BitConverter.GetBytes((Int16)bCode.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCodeLength);
			}
			command[1] = Combine(new byte[][]{getCodeLength, bCode});

			return Combine( command );
		}

		#endregion

		#region 儲存移轉碼成功
		
		/// <summary>
		/// 用來告訴Lobby伺服器，儲存移轉碼成功
		/// </summary>
		/// <returns></returns>
		public byte[] CsSaveTrasitionCodeOk(string code)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Short code的次陣列長度
				Byte[] code的次陣列
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsSaveTrasitionCodeOk");
		
			// Same layout as CsSetTransitionCode, with code 16.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)16);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			// Short code的次陣列長度
			byte[] bCode = UTF8.StringToByteArray(code);
			byte[] getCodeLength = BitConverter.GetBytes((Int16)bCode.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCodeLength);
			}
			command[1] = Combine(new byte[][]{getCodeLength, bCode});

			return Combine( command );
		}

		#endregion

		#region 使用道具

		/// <summary>
		/// 用來告訴Lobby伺服器，使用道具
		/// </summary>
		/// <returns></returns>
		public byte[] CsUseItem(int itemInvId)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int itemInvId
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsUseItem");
		
			// Code 17 and itemInvId, always 6 bytes.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)17);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int itemInvId
			byte[] getItemInvId = BitConverter.GetBytes(itemInvId);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getItemInvId);
			}
			command[1] = getItemInvId;

			return Combine( command );
		}

		#endregion

		#region 購買付費道具

		/// <summary>
		/// 用來告訴Lobby伺服器，購買付費道具
		/// </summary>
		/// <returns></returns>
		public byte[] CsBuyRealMoneyItem(int rmItemId)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int rmItemId
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsBuyRealMoneyItem");
		
			// Code 18 and rmItemId, always 6 bytes.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)18);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int rmItemId
			byte[] getRmItemId = BitConverter.GetBytes(rmItemId);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getRmItemId);
			}
			command[1] = getRmItemId;

			return Combine( command );
		}

		#endregion

		#region 內購驗證

		/// <summary>
		/// 用來告訴Lobby伺服器，內購驗證
		/// </summary>
		/// <returns></returns>
		public byte[] CsCheckRealMoneyItem(string receipt)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Short receipt的次陣列長度
				Byte[] receipt的次陣列
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsCheckRealMoneyItem");
		
			// Code 19 followed by the prefixed receipt.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)19);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			// Short receipt的次陣列長度
			byte[] bReceipt = UTF8.StringToByteArray(receipt);
			// A receipt can be long, and the Int16 prefix describes it correctly only up to 32767
			// bytes.
			byte[] getReceiptLength = BitConverter.GetBytes((Int16)bReceipt.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getReceiptLength);
			}
			command[1] = Combine(new byte[][]{getReceiptLength, bReceipt});

			return Combine( command );
		}

		#endregion

		#region 內購驗證(任意Id)

		/// <summary>
		/// 用來告訴Lobby伺服器，內購驗證(任意Id)
		/// </summary>
		/// <returns></returns>
		public byte[] CsCheckRealMoneyItemAny()
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsCheckRealMoneyItemAny");
		
			// Code 20 with no body, always 00 14.
			byte[][] command = new byte[1][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)20);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			return Combine( command );
		}

		#endregion

		#region 要求分解卡片

		/// <summary>
		/// 用來告訴Lobby伺服器，要求分解卡片
		/// </summary>
		/// <returns></returns>
		public byte[] CsDecompositionCard(int cardInvId)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int cardInvId
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsDecompositionCard");
		
			// Code 21 and cardInvId, always 6 bytes.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)21);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int cardInvId
			byte[] getCardInvId = BitConverter.GetBytes(cardInvId);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCardInvId);
			}
			command[1] = getCardInvId;

			return Combine( command );
		}

		#endregion 

		#region 要求合成卡片

		/// <summary>
		/// 用來告訴Lobby伺服器，要求合成卡片
		/// </summary>
		/// <returns></returns>
		public byte[] CsCompositionCard(int cardId)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int cardId
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsCompositionCard");
		
			// Code 22 and cardId, always 6 bytes.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)22);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int cardId
			byte[] getCardId = BitConverter.GetBytes(cardId);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCardId);
			}
			command[1] = getCardId;

			return Combine( command );
		}

		#endregion
		
		#region 更換外型

		/// <summary>
		/// 用來告訴Lobby伺服器，更換外型
		/// </summary>
		/// <returns></returns>
		public byte[] CsChangeAvatarPart(string attachInvIds)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Short attachInvIds的次陣列長度
				Byte[] attachInvIds的次陣列
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsChangeAvatarPart");
		
			// Code 23; attachInvIds goes out as one text field, however many ids it lists.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)23);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			// Short attachInvIds的次陣列長度
			byte[] bAttachInvIds = UTF8.StringToByteArray(attachInvIds);
			byte[] getAttachInvIdsLength = BitConverter.GetBytes((Int16)bAttachInvIds.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getAttachInvIdsLength);
			}
			command[1] = Combine(new byte[][]{getAttachInvIdsLength, bAttachInvIds});

			return Combine( command );
		}

		#endregion

		#region 要求使用促銷代碼

		/// <summary>
		/// 用來告訴Lobby伺服器，要求使用促銷代碼
		/// </summary>
		/// <returns></returns>
		public byte[] CsSendPromoCode(string code)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Short code的次陣列長度
				Byte[] code的次陣列
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsSendPromoCode");
		
			// Same layout as CsSetTransitionCode, with code 24.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)24);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			// Short code的次陣列長度
			byte[] bCode = UTF8.StringToByteArray(code);
			byte[] getCodeLength = BitConverter.GetBytes((Int16)bCode.Length);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCodeLength);
			}
			command[1] = Combine(new byte[][]{getCodeLength, bCode});

			return Combine( command );
		}

		#endregion

		#region 要求批量分卡

		/// <summary>
		/// 用來告訴Lobby伺服器，要求批量分卡
		/// </summary>
		/// <returns></returns>
		public byte[] CsDecompositionSurplusCards(bool includeGoldCard)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Boolean includeGoldCard
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsDecompositionSurplusCards");
		
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)25);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Boolean includeGoldCard
			byte[] getIncludeGoldCard = BitConverter.GetBytes(includeGoldCard);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getIncludeGoldCard);
			}
			// GetBytes(bool) yields a single byte, 01 for true and 00 for false. This message is
			// therefore always 3 bytes: 00 19 followed by that byte.
			command[1] = getIncludeGoldCard;

			return Combine( command );
		}

		#endregion

		#region 要求批量分卡確認

		/// <summary>
		/// 用來告訴Lobby伺服器，要求批量分卡確認
		/// </summary>
		/// <returns></returns>
		public byte[] CsDecompositionSurplusCardsConfirmed()
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsDecompositionSurplusCardsConfirmed");
		
			// Code 26 with no body, always 00 1A.
			byte[][] command = new byte[1][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)26);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;

			return Combine( command );
		}

		#endregion

		#region 要求領取成就獎勵

		/// <summary>
		/// 用來告訴Lobby伺服器，要求領取成就獎勵
		/// </summary>
		/// <returns></returns>
		public byte[] CsRecieveAchievementReward(int achievementInvId)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int achievementInvId
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsRecieveAchievementReward");
		
			// Code 27 and achievementInvId, always 6 bytes.
			byte[][] command = new byte[2][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)27);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int achievementInvId
			byte[] getAchievementInvId = BitConverter.GetBytes(achievementInvId);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getAchievementInvId);
			}
			command[1] = getAchievementInvId;

			return Combine( command );
		}

		#endregion

		#region 要求故事

		/// <summary>
		/// 用來告訴Lobby伺服器，要求故事
		/// </summary>
		/// <returns></returns>
		public byte[] CsGetStory(int libId, int num, int lang)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int libId
				Int num
				Byte lang
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsGetStory");
		
			// libId and num take four bytes each but lang takes one, so this message is always 11
			// bytes.
			byte[][] command = new byte[4][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)28);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int libId
			byte[] getLibId = BitConverter.GetBytes(libId);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getLibId);
			}
			command[1] = getLibId;
			// Int num
			byte[] getNum = BitConverter.GetBytes(num);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getNum);
			}
			command[2] = getNum;
			// Byte lang
			byte[] getLang = new byte[]{(byte)(SByte)lang};
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getLang);
			}
			// lang is narrowed through SByte like deck in CsCreateAvatar, so only its low eight
			// bits are sent.
			command[3] = getLang;

			return Combine( command );
		}

		#endregion

		#region 要求購買故事

		/// <summary>
		/// 用來告訴Lobby伺服器，要求購買故事
		/// </summary>
		/// <returns></returns>
		public byte[] CsBuyStory(int libId, int num)
		{
			/* 前端教學：
			前端傳給伺服器
				Short 命令碼
				Int libId
				Int num
			*/

			// 設定目前命令
			MainController.Instance.SetCommand("Lobby:CsBuyStory");
		
			// Code 29, libId and num, always 10 bytes.
			byte[][] command = new byte[3][];

			// Short 命令碼
			byte[] getCommand = BitConverter.GetBytes((Int16)29);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getCommand);
			}
			command[0] = getCommand;
			// Int libId
			byte[] getLibId = BitConverter.GetBytes(libId);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getLibId);
			}
			command[1] = getLibId;
			// Int num
			byte[] getNum = BitConverter.GetBytes(num);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(getNum);
			}
			command[2] = getNum;

			return Combine( command );
		}

		#endregion

		#endregion
		
		#region 教學客戶端收到

		#region 回應伺服器協商加密

		/// <summary>
		/// 回應伺服器協商加密
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScNegoCert(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort GameServerNo的次陣列長度
				Byte[] GameServerNo的次陣列
				UShort Class的次陣列長度
				Byte[] Class的次陣列
			*/

			// UShort GameServerNo的次陣列長度
			byte[] UShortSubArrayLengthOfGameServerNo = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, UShortSubArrayLengthOfGameServerNo, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfGameServerNo);
			}
			// The handlers start reading at offset 0 even though the layout notes list a Short
			// command code first, so ba holds only the body that follows the code. The prefix is
			// four bytes wide, matching the four-byte buffer it is copied into. Example: 00 00 00
			// 05 means GameServerNo is the 5 bytes at offsets 4 to 8.
			int lengthOfGameServerNo = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfGameServerNo, 0);
			// Byte[] GameServerNo的次陣列
			string gameServerNo = UTF8.ByteArrayToString(ba, 4, lengthOfGameServerNo);
			// UShort Class的次陣列長度
			byte[] UShortSubArrayLengthOfClass = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4 + lengthOfGameServerNo, UShortSubArrayLengthOfClass, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfClass);
			}
			// The Class prefix follows the GameServerNo text directly. Example: a 3-byte
			// GameServerNo puts the Class prefix at 7 to 10 and the Class text from 11.
			int lengthOfClass = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfClass, 0);
			// Byte[] Class的次陣列
			string _class = UTF8.ByteArrayToString(ba, 4 + lengthOfGameServerNo + 4, lengthOfClass);

			// Buffer.BlockCopy throws when a body is shorter than the offsets its prefixes
			// describe. Such a body stops the handler before this call, so LobbyServer never
			// receives partly decoded values.
			LobbyServer.Instance.ScNegoCert(gameServerNo, _class);
		}
		
		#endregion
		
		#region 回應登入成功

		/// <summary>
		/// 回應登入成功
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScLoginCert(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort GameToken的次陣列長度
				Byte[] GameToken的次陣列
				UShort LobbyServerAddr的次陣列長度
				Byte[] LobbyServerAddr的次陣列
			*/

			// UShort GameToken的次陣列長度
			byte[] UShortSubArrayLengthOfGameToken = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, UShortSubArrayLengthOfGameToken, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfGameToken);
			}
			// Same two-string layout as ScNegoCert: the GameToken prefix at 0, then the
			// LobbyServerAddr prefix at 4 + GameToken bytes.
			int lengthOfGameToken = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfGameToken, 0);
			// Byte[] GameToken的次陣列
			string gameToken = UTF8.ByteArrayToString(ba, 4, lengthOfGameToken);
			// UShort LobbyServerAddr的次陣列長度
			byte[] UShortSubArrayLengthOfLobbyServerAddr = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4 + lengthOfGameToken, UShortSubArrayLengthOfLobbyServerAddr, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfLobbyServerAddr);
			}
			// Example: a 10-byte GameToken puts the address prefix at 14 and the address text from
			// 18.
			int lengthOfLobbyServerAddr = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfLobbyServerAddr, 0);
			// Byte[] LobbyServerAddr的次陣列
			string lobbyServerAddr = UTF8.ByteArrayToString(ba, 4 + lengthOfGameToken + 4, lengthOfLobbyServerAddr);

			LobbyServer.Instance.ScLoginCert(gameToken, lobbyServerAddr);
		}

		#endregion
		
		#region 回應登入失敗

		/// <summary>
		/// 回應登入失敗
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScLoginFail(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
			*/

			LobbyServer.Instance.ScLoginFail();
		}

		#endregion
		
		#region 回應重新登入成功

		/// <summary>
		/// 回應重新登入成功
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScReloginOk(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
			*/

			LobbyServer.Instance.ScReloginOk();
		}

		#endregion

		#region 回應傳送角色資料
		
		/// <summary>
		/// 回應傳送角色資料
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScAvatarRegistrationInfo(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort Name的次陣列長度
				Byte[] Name的次陣列
				UShort Parts的次陣列長度
				Byte[] Parts的次陣列
				UShort Deck的次陣列長度
				Byte[] Deck的次陣列
			*/

			// UShort Name的次陣列長度
			byte[] UShortSubArrayLengthOfName = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, UShortSubArrayLengthOfName, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfName);
			}
			// Name, Parts and Deck are read one after another. Each offset is the sum of all
			// earlier prefixes and text lengths.
			int lengthOfName = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfName, 0);
			// Byte[] Name的次陣列
			string name = UTF8.ByteArrayToString(ba, 4, lengthOfName);
			// UShort Parts的次陣列長度
			byte[] UShortSubArrayLengthOfParts = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4 + lengthOfName, UShortSubArrayLengthOfParts, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfParts);
			}
			int lengthOfParts = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfParts, 0);
			// Byte[] Parts的次陣列
			string parts = UTF8.ByteArrayToString(ba, 4 + lengthOfName + 4, lengthOfParts);
			// UShort Deck的次陣列長度
			byte[] UShortSubArrayLengthOfDeck = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4 + lengthOfName + 4 + lengthOfParts, UShortSubArrayLengthOfDeck, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfDeck);
			}
			// Example: a 4-byte Name and 10-byte Parts put the Deck prefix at 4 + 4 + 4 + 10 = 22
			// and its text from 26.
			int lengthOfDeck = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfDeck, 0);
			// Byte[] Deck的次陣列
			string deck = UTF8.ByteArrayToString(ba, 4 + lengthOfName + 4 + lengthOfParts + 4, lengthOfDeck);

			LobbyServer.Instance.ScAvatarRegistrationInfo(name, parts, deck);
		}

		#endregion

		#region 回應傳送系統訊息

		/// <summary>
		/// 回應傳送系統訊息
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScNews(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort News的次陣列長度
				Byte[] News的次陣列
			*/

			// UShort News的次陣列長度
			byte[] UShortSubArrayLengthOfNews = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, UShortSubArrayLengthOfNews, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfNews);
			}
			// Any bytes after 4 + lengthOfNews are not read.
			int lengthOfNews = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfNews, 0);
			// Byte[] News的次陣列
			string news = UTF8.ByteArrayToString(ba, 4, lengthOfNews);

			LobbyServer.Instance.ScNews(news);
		}

		#endregion

		#region 回應建立角色成功

		/// <summary>
		/// 回應建立角色成功
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScCreateAvatarSuccess(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Bool Result
			*/

			// Bool Result
			bool result = BitConverter.ToBoolean(ba, 0);

			// ToBoolean treats any nonzero byte at offset 0 as true; only 00 is false.
			LobbyServer.Instance.ScCreateAvatarSuccess(result);
		}

		#endregion

		#region 回應檢查角色名稱

		/// <summary>
		/// 回應檢查角色名稱
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScCheckAvatarName(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Bool Result
			*/

			// Bool Result
			bool result = BitConverter.ToBoolean(ba, 0);

			// The same one-byte rule applies here: any nonzero first byte means true.
			LobbyServer.Instance.ScCheckAvatarName(result);
		}

		#endregion

		#region 回應更換外型成功
		
		/// <summary>
		/// 回應更換外型成功
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScEquipChangeSucc(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int Index
				UShort PartInvIDs的次陣列長度
				Byte[] PartInvIDs的次陣列
				Int Deck
				Byte PlayState
			*/

			// Int Index
			byte[] intIndex = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, intIndex, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(intIndex);
			}
			// The fixed int comes first, so the PartInvIDs prefix is at 4 and its text starts at
			// 8.
			int index = BitConverter.ToInt32(intIndex, 0);
			// UShort PartInvIDs的次陣列長度
			byte[] UShortSubArrayLengthOfPartInvIDs = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4, UShortSubArrayLengthOfPartInvIDs, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfPartInvIDs);
			}
			int lengthOfPartInvIDs = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfPartInvIDs, 0);
			// Byte[] PartInvIDs的次陣列
			string partInvIDs = UTF8.ByteArrayToString(ba, 8, lengthOfPartInvIDs);
			// Int Deck
			byte[] intDeck = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 8 + lengthOfPartInvIDs, intDeck, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(intDeck);
			}
			// Deck starts at 8 + length. PlayState is the single byte after it, at 12 + length,
			// read unsigned (0 to 255). Example: a 5-byte PartInvIDs puts Deck at 13 to 16 and
			// PlayState at 17.
			int deck = BitConverter.ToInt32(intDeck, 0);
			// Byte PlayState
			int playState = ba[8 + lengthOfPartInvIDs + 4];

			LobbyServer.Instance.ScEquipChangeSucc(index, partInvIDs, deck, playState);
		}

		#endregion

		#region 回應取得零件
		
		/// <summary>
		/// 回應取得零件
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScGetPart(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int InvID
				Int PartID
			*/

			// Int InvID
			byte[] intInvID = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, intInvID, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(intInvID);
			}
			int invID = BitConverter.ToInt32(intInvID, 0);
			// Int PartID
			byte[] intPartID = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4, intPartID, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(intPartID);
			}
			// Two fixed ints, so the body is 8 bytes.
			int partID = BitConverter.ToInt32(intPartID, 0);

			LobbyServer.Instance.ScGetPart(invID, partID);
		}

		#endregion

		#region 回應傳送DataServer資訊

		/// <summary>
		/// 回應傳送DataServer資訊
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScDataServerInfo(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort Address的次陣列長度
				Byte[] Address的次陣列
				Int Port
			*/

			// UShort Address的次陣列長度
			byte[] UShortSubArrayLengthOfAddress = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, UShortSubArrayLengthOfAddress, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfAddress);
			}
			int lengthOfAddress = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfAddress, 0);
			// Byte[] Address的次陣列
			string address = UTF8.ByteArrayToString(ba, 4, lengthOfAddress);
			// Int Port
			byte[] port = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4 + lengthOfAddress, port, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(port);
			}
			// Port is a signed four-byte int directly after the Address text. Example: a 9-byte
			// address puts the port at 13 to 16.
			int portNum = BitConverter.ToInt32(port, 0);

			LobbyServer.Instance.ScDataServerInfo(address, portNum);
		}

		#endregion

		#region 回應傳送Matching資訊

		/// <summary>
		/// 回應傳送Matching資訊
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScMatchServerInfo(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort Address的次陣列長度
				Byte[] Address的次陣列
				Int Port
			*/

			// UShort Address的次陣列長度
			byte[] UShortSubArrayLengthOfAddress = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, UShortSubArrayLengthOfAddress, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfAddress);
			}
			int lengthOfAddress = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfAddress, 0);
			// Byte[] Address的次陣列
			string address = UTF8.ByteArrayToString(ba, 4, lengthOfAddress);
			// Int Port
			byte[] port = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4 + lengthOfAddress, port, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(port);
			}
			// Same layout as ScDataServerInfo: the port is at 4 + address bytes.
			int portNum = BitConverter.ToInt32(port, 0);

			LobbyServer.Instance.ScMatchServerInfo(address, portNum);
		}

		#endregion

		#region 回應建立牌組

		/// <summary>
		/// 回應建立牌組
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScCreateDeckOk(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int deckId
				Int lastSortOrder
				Bool result
				UShort deckName的次陣列長度
				Byte[] deckName的次陣列
				Int nextIdxTwo
				Int nextIdxThree
				Int invId01
				Int invId02
				Int invId03
				Int invId04
				Int invId05
				Int invId06
				Int invId07
				Int invId08
				Int invId09
				Int invId10
				Int invId11
				Int invId12
				Int invId13
				Int invId14
				Int invId15
				Int invId16
				Int invId17
				Int invId18
				Int invId19
				Int invId20
				Int invId21
				Int invId22
				Int invId23
				Int invId24
			*/

			// Int deckId
			byte[] deckIdInt = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, deckIdInt, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(deckIdInt);
			}
			// The head of this body has fixed offsets: deckId at 0 to 3, lastSortOrder at 4 to 7,
			// the result byte at 8, the name prefix at 9 to 12 and the name text from 13. Only the
			// fields after the name move with its length.
			int deckId = BitConverter.ToInt32(deckIdInt, 0);
			// Int lastSortOrder
			byte[] lastSortOrderInt = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4, lastSortOrderInt, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(lastSortOrderInt);
			}
			// The result flag is one byte wide, so the fields after it start at odd offsets. That
			// is why the name prefix is read at 9 rather than 12, and why the flag must stay one
			// byte for every later offset to hold.
			int lastSortOrder = BitConverter.ToInt32(lastSortOrderInt, 0);
			// Bool result
			bool result = BitConverter.ToBoolean(ba, 8);
			// UShort deckName的次陣列長度
			byte[] UShortSubArrayLengthOfdeckName = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 9, UShortSubArrayLengthOfdeckName, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfdeckName);
			}
			int lengthOfdeckName = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfdeckName, 0);
			// Byte[] deckName的次陣列
			string deckName = UTF8.ByteArrayToString(ba, 13, lengthOfdeckName);
			// Int nextIdxTwo
			byte[] nextIdxTwoInt = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName, nextIdxTwoInt, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(nextIdxTwoInt);
			}
			// After the name, each int moves the offset by four. nextIdxTwo is at 13 + len,
			// nextIdxThree at 17 + len, and invIdN at 21 + len + 4 × (N − 1). Example: a 6-byte
			// name puts invId01 at 27 and invId24 at 119, so the body is 123 bytes long.
			int nextIdxTwo = BitConverter.ToInt32(nextIdxTwoInt, 0);
			// Int nextIdxThree
			byte[] nextIdxThreeInt = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4, nextIdxThreeInt, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(nextIdxThreeInt);
			}
			int nextIdxThree = BitConverter.ToInt32(nextIdxThreeInt, 0);
			// Int invId01
			byte[] invId01Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4, invId01Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId01Int);
			}
			int invId01 = BitConverter.ToInt32(invId01Int, 0);
			// Int invId02
			byte[] invId02Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4, invId02Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId02Int);
			}
			int invId02 = BitConverter.ToInt32(invId02Int, 0);
			// Int invId03
			byte[] invId03Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4, invId03Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId03Int);
			}
			int invId03 = BitConverter.ToInt32(invId03Int, 0);
			// Int invId04
			byte[] invId04Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4, invId04Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId04Int);
			}
			int invId04 = BitConverter.ToInt32(invId04Int, 0);
			// Int invId05
			byte[] invId05Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4, invId05Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId05Int);
			}
			int invId05 = BitConverter.ToInt32(invId05Int, 0);
			// Int invId06
			byte[] invId06Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId06Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId06Int);
			}
			int invId06 = BitConverter.ToInt32(invId06Int, 0);
			// Int invId07
			byte[] invId07Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId07Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId07Int);
			}
			int invId07 = BitConverter.ToInt32(invId07Int, 0);
			// Int invId08
			byte[] invId08Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId08Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId08Int);
			}
			int invId08 = BitConverter.ToInt32(invId08Int, 0);
			// Int invId09
			byte[] invId09Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId09Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId09Int);
			}
			int invId09 = BitConverter.ToInt32(invId09Int, 0);
			// Int invId10
			byte[] invId10Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId10Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId10Int);
			}
			int invId10 = BitConverter.ToInt32(invId10Int, 0);
			// Int invId11
			byte[] invId11Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId11Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId11Int);
			}
			int invId11 = BitConverter.ToInt32(invId11Int, 0);
			// Int invId12
			byte[] invId12Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId12Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId12Int);
			}
			int invId12 = BitConverter.ToInt32(invId12Int, 0);
			// Int invId13
			byte[] invId13Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId13Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId13Int);
			}
			int invId13 = BitConverter.ToInt32(invId13Int, 0);
			// Int invId14
			byte[] invId14Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId14Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId14Int);
			}
			int invId14 = BitConverter.ToInt32(invId14Int, 0);
			// Int invId15
			byte[] invId15Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId15Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId15Int);
			}
			int invId15 = BitConverter.ToInt32(invId15Int, 0);
			// Int invId16
			byte[] invId16Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId16Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId16Int);
			}
			int invId16 = BitConverter.ToInt32(invId16Int, 0);
			// Int invId17
			byte[] invId17Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId17Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId17Int);
			}
			int invId17 = BitConverter.ToInt32(invId17Int, 0);
			// Int invId18
			byte[] invId18Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId18Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId18Int);
			}
			int invId18 = BitConverter.ToInt32(invId18Int, 0);
			// Int invId19
			byte[] invId19Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId19Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId19Int);
			}
			int invId19 = BitConverter.ToInt32(invId19Int, 0);
			// Int invId20
			byte[] invId20Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId20Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId20Int);
			}
			int invId20 = BitConverter.ToInt32(invId20Int, 0);
			// Int invId21
			byte[] invId21Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId21Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId21Int);
			}
			int invId21 = BitConverter.ToInt32(invId21Int, 0);
			// Int invId22
			byte[] invId22Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId22Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId22Int);
			}
			int invId22 = BitConverter.ToInt32(invId22Int, 0);
			// Int invId23
			byte[] invId23Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId23Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId23Int);
			}
			int invId23 = BitConverter.ToInt32(invId23Int, 0);
			// Int invId24
			byte[] invId24Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13 + lengthOfdeckName + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 4, invId24Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId24Int);
			}
			int invId24 = BitConverter.ToInt32(invId24Int, 0);

			// The 24 ids are handed over in the order received, with invId01 at index 0.
			LobbyServer.Instance.ScCreateDeckOk(deckId, lastSortOrder, result, deckName, nextIdxTwo, nextIdxThree, new int[]{
				invId01, invId02, invId03, invId04, invId05, invId06, invId07, invId08, 
				invId09, invId10, invId11, invId12, invId13, invId14, invId15, invId16, invId17, invId18, 
				invId19, invId20, invId21, invId22, invId23, invId24
			});
		}

		#endregion

		#region 回應更新牌組成功

		/// <summary>
		/// 回應更新牌組成功
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScUpdateDeckOk(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int deckId
				Int lastSortOrder
				Bool result
				Int nextIdxTwo
				Int nextIdxThree
				Int invId01
				Int invId02
				Int invId03
				Int invId04
				Int invId05
				Int invId06
				Int invId07
				Int invId08
				Int invId09
				Int invId10
				Int invId11
				Int invId12
				Int invId13
				Int invId14
				Int invId15
				Int invId16
				Int invId17
				Int invId18
				Int invId19
				Int invId20
				Int invId21
				Int invId22
				Int invId23
				Int invId24
			*/

			// Int deckId
			byte[] deckIdInt = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, deckIdInt, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(deckIdInt);
			}
			// This body has no name, so every offset is fixed. result is at 8, nextIdxTwo at 9,
			// nextIdxThree at 13, and invIdN at 17 + 4 × (N − 1), ending with invId24 at 109 to
			// 112. The body must be at least 113 bytes.
			int deckId = BitConverter.ToInt32(deckIdInt, 0);
			// Int lastSortOrder
			byte[] lastSortOrderInt = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4, lastSortOrderInt, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(lastSortOrderInt);
			}
			int lastSortOrder = BitConverter.ToInt32(lastSortOrderInt, 0);
			// Bool result
			bool result = BitConverter.ToBoolean(ba, 8);
			// Int nextIdxTwo
			byte[] nextIdxTwoInt = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 9, nextIdxTwoInt, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(nextIdxTwoInt);
			}
			int nextIdxTwo = BitConverter.ToInt32(nextIdxTwoInt, 0);
			// Int nextIdxThree
			byte[] nextIdxThreeInt = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13, nextIdxThreeInt, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(nextIdxThreeInt);
			}
			int nextIdxThree = BitConverter.ToInt32(nextIdxThreeInt, 0);
			// Int invId01
			byte[] invId01Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 17, invId01Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId01Int);
			}
			int invId01 = BitConverter.ToInt32(invId01Int, 0);
			// Int invId02
			byte[] invId02Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 21, invId02Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId02Int);
			}
			int invId02 = BitConverter.ToInt32(invId02Int, 0);
			// Int invId03
			byte[] invId03Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 25, invId03Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId03Int);
			}
			int invId03 = BitConverter.ToInt32(invId03Int, 0);
			// Int invId04
			byte[] invId04Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 29, invId04Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId04Int);
			}
			int invId04 = BitConverter.ToInt32(invId04Int, 0);
			// Int invId05
			byte[] invId05Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 33, invId05Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId05Int);
			}
			int invId05 = BitConverter.ToInt32(invId05Int, 0);
			// Int invId06
			byte[] invId06Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 37, invId06Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId06Int);
			}
			int invId06 = BitConverter.ToInt32(invId06Int, 0);
			// Int invId07
			byte[] invId07Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 41, invId07Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId07Int);
			}
			int invId07 = BitConverter.ToInt32(invId07Int, 0);
			// Int invId08
			byte[] invId08Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 45, invId08Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId08Int);
			}
			int invId08 = BitConverter.ToInt32(invId08Int, 0);
			// Int invId09
			byte[] invId09Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 49, invId09Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId09Int);
			}
			int invId09 = BitConverter.ToInt32(invId09Int, 0);
			// Int invId10
			byte[] invId10Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 53, invId10Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId10Int);
			}
			int invId10 = BitConverter.ToInt32(invId10Int, 0);
			// Int invId11
			byte[] invId11Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 57, invId11Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId11Int);
			}
			int invId11 = BitConverter.ToInt32(invId11Int, 0);
			// Int invId12
			byte[] invId12Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 61, invId12Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId12Int);
			}
			int invId12 = BitConverter.ToInt32(invId12Int, 0);
			// Int invId13
			byte[] invId13Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 65, invId13Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId13Int);
			}
			int invId13 = BitConverter.ToInt32(invId13Int, 0);
			// Int invId14
			byte[] invId14Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 69, invId14Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId14Int);
			}
			int invId14 = BitConverter.ToInt32(invId14Int, 0);
			// Int invId15
			byte[] invId15Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 73, invId15Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId15Int);
			}
			int invId15 = BitConverter.ToInt32(invId15Int, 0);
			// Int invId16
			byte[] invId16Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 77, invId16Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId16Int);
			}
			int invId16 = BitConverter.ToInt32(invId16Int, 0);
			// Int invId17
			byte[] invId17Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 81, invId17Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId17Int);
			}
			int invId17 = BitConverter.ToInt32(invId17Int, 0);
			// Int invId18
			byte[] invId18Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 85, invId18Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId18Int);
			}
			int invId18 = BitConverter.ToInt32(invId18Int, 0);
			// Int invId19
			byte[] invId19Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 89, invId19Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId19Int);
			}
			int invId19 = BitConverter.ToInt32(invId19Int, 0);
			// Int invId20
			byte[] invId20Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 93, invId20Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId20Int);
			}
			int invId20 = BitConverter.ToInt32(invId20Int, 0);
			// Int invId21
			byte[] invId21Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 97, invId21Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId21Int);
			}
			int invId21 = BitConverter.ToInt32(invId21Int, 0);
			// Int invId22
			byte[] invId22Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 101, invId22Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId22Int);
			}
			int invId22 = BitConverter.ToInt32(invId22Int, 0);
			// Int invId23
			byte[] invId23Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 105, invId23Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId23Int);
			}
			int invId23 = BitConverter.ToInt32(invId23Int, 0);
			// Int invId24
			byte[] invId24Int = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 109, invId24Int, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invId24Int);
			}
			int invId24 = BitConverter.ToInt32(invId24Int, 0);

			// The ids keep the order received, with invId01 at index 0.
			LobbyServer.Instance.ScUpdateDeckOk(deckId, lastSortOrder, result, nextIdxTwo, nextIdxThree, new int[]{
				invId01, invId02, invId03, invId04, invId05, invId06, invId07, invId08, 
				invId09, invId10, invId11, invId12, invId13, invId14, invId15, invId16, invId17, invId18, 
				invId19, invId20, invId21, invId22, invId23, invId24
			});
		}

		#endregion

		#region 回應更新牌組名成功

		/// <summary>
		/// 回應更新牌組名成功
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScUpdateDeckNameOk(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int deckId
				UShort deckName的次陣列長度
				Byte[] deckName的次陣列
			*/

			// Int deckId
			byte[] deckIdInt = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, deckIdInt, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(deckIdInt);
			}
			// The deckName prefix is at 4 and its text starts at 8.
			int deckId = BitConverter.ToInt32(deckIdInt, 0);
			// UShort deckName的次陣列長度
			byte[] UShortSubArrayLengthOfdeckName = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4, UShortSubArrayLengthOfdeckName, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfdeckName);
			}
			int lengthOfdeckName = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfdeckName, 0);
			// Byte[] deckName的次陣列
			string deckName = UTF8.ByteArrayToString(ba, 8, lengthOfdeckName);

			LobbyServer.Instance.ScUpdateDeckNameOk(deckId, deckName);
		}

		#endregion

		#region 回應刪除牌組成功

		/// <summary>
		/// 回應刪除牌組成功
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScDeleteDeckOk(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int deckId
			*/

			// Int deckId
			byte[] deckIdInt = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, deckIdInt, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(deckIdInt);
			}
			int deckId = BitConverter.ToInt32(deckIdInt, 0);

			LobbyServer.Instance.ScDeleteDeckOk(deckId);
		}

		#endregion

		#region 回應取得卡片

		/// <summary>
		/// 回應取得卡片
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScGetCard(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int InvID
				Int CardID
			*/

			// Int InvID
			byte[] intInvID = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, intInvID, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(intInvID);
			}
			int invID = BitConverter.ToInt32(intInvID, 0);
			// Int CardID
			byte[] intCardID = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4, intCardID, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(intCardID);
			}
			int cardID = BitConverter.ToInt32(intCardID, 0);

			// Two fixed ints, so the body is 8 bytes.
			LobbyServer.Instance.ScGetCard(invID, cardID);
		}

		#endregion

		#region 回應增加庫存物

		/// <summary>
		/// 回應增加庫存物
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScAddItemInventory(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort Ids的次陣列長度
				Int[] Ids的次陣列
				UShort ItemIds的次陣列長度
				Int[] ItemIds的次陣列
			*/

			byte[] itemSubArrayLength = new byte[4];
			int idsLength;
			int[] ids;
			int itemIdsLength;
			int[] itemIds;
			byte[] tempInt;

			// UShort Ids的次陣列長度
			Buffer.BlockCopy(ba, 0, itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			// Every length prefix the handlers read is four bytes, big-endian, read as UInt32 and
			// cast to int. In the default unchecked context a prefix of 0x80000000 or more becomes
			// negative here, and CheckIntArrayLength then rejects it.
			idsLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// This check runs before new int[idsLength]. An oversized prefix therefore throws
			// instead of allocating a huge array or letting the loop run past the end of ba.
			CheckIntArrayLength(ba, 4, idsLength);
			// ItemIds begins right after the last Id. Its prefix sits at 4 + idsLength × 4.
			// Example: 3 ids put the ItemIds prefix at 16 and its first int at 20.
			ids = new int[idsLength];
			tempInt = new byte[4];
			// Int[] Ids的次陣列
			for(int i = 0; i < idsLength; i++)
			{
				// tempInt is reused on every pass. BlockCopy overwrites all four of its bytes
				// before the reverse, so nothing carries over from the previous element.
				Buffer.BlockCopy(ba, 4 + (i * 4), tempInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
				{
					// 將字陣列順序反轉
					Array.Reverse(tempInt);
				}
				ids[i] = BitConverter.ToInt32(tempInt, 0);
			}
			// UShort ItemIds的次陣列長度
			Buffer.BlockCopy(ba, 4 + (idsLength * 4), itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			itemIdsLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// The second list is checked against its own start, 8 + idsLength × 4. The two counts
			// are never compared with each other, so ids and itemIds can arrive with different
			// lengths.
			CheckIntArrayLength(ba, 4 + (idsLength * 4) + 4, itemIdsLength);
			itemIds = new int[itemIdsLength];
			tempInt = new byte[4];
			// Int[] ItemIds的次陣列
			for(int i = 0; i < itemIdsLength; i++)
			{
				Buffer.BlockCopy(ba, 4 + (idsLength * 4) + 4 + (i * 4), tempInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
				{
					// 將字陣列順序反轉
					Array.Reverse(tempInt);
				}
				itemIds[i] = BitConverter.ToInt32(tempInt, 0);
			}

			// ids and itemIds are passed as two separate arrays, each in the order received.
			LobbyServer.Instance.ScAddItemInventory(ids, itemIds);
		}

		#endregion

		#region 回應更新GEM

		/// <summary>
		/// 回應更新GEM
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScUpdateGem(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int Gem
			*/

			// Int Gem
			byte[] intGem = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, intGem, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(intGem);
			}
			int gem = BitConverter.ToInt32(intGem, 0);

			LobbyServer.Instance.ScUpdateGem(gem);
		}

		#endregion

		#region 回應傳送移轉碼

		/// <summary>
		/// 回應傳送移轉碼
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScTransitionCode(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort Code的次陣列長度
				Byte[] Code的次陣列
				UShort Time的次陣列長度
				Byte[] Time的次陣列
			*/

			// UShort Code的次陣列長度
			byte[] UShortSubArrayLengthOfCode = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, UShortSubArrayLengthOfCode, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfCode);
			}
			// Time is read as text, not as a number; its prefix sits at 4 + Code bytes.
			int lengthOfCode = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfCode, 0);
			// Byte[] Code的次陣列
			string code = UTF8.ByteArrayToString(ba, 4, lengthOfCode);
			// UShort Time的次陣列長度
			byte[] UShortSubArrayLengthOfTime = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4 + lengthOfCode, UShortSubArrayLengthOfTime, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfTime);
			}
			int lengthOfTime = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfTime, 0);
			// Byte[] Time的次陣列
			string time = UTF8.ByteArrayToString(ba, 4 + lengthOfCode + 4, lengthOfTime);

			LobbyServer.Instance.ScTransitionCode(code, time);
		}

		#endregion

		#region 回應設定移轉碼成功

		/// <summary>
		/// 回應設定移轉碼成功
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScTransitionCodeOk(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort Code的次陣列長度
				Byte[] Code的次陣列
				UShort Time的次陣列長度
				Byte[] Time的次陣列
			*/

			// UShort Code的次陣列長度
			byte[] UShortSubArrayLengthOfCode = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, UShortSubArrayLengthOfCode, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfCode);
			}
			// Same layout as ScTransitionCode.
			int lengthOfCode = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfCode, 0);
			// Byte[] Code的次陣列
			string code = UTF8.ByteArrayToString(ba, 4, lengthOfCode);
			// UShort Time的次陣列長度
			byte[] UShortSubArrayLengthOfTime = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4 + lengthOfCode, UShortSubArrayLengthOfTime, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(UShortSubArrayLengthOfTime);
			}
			int lengthOfTime = (int)BitConverter.ToUInt32(UShortSubArrayLengthOfTime, 0);
			// Byte[] Time的次陣列
			string time = UTF8.ByteArrayToString(ba, 4 + lengthOfCode + 4, lengthOfTime);

			LobbyServer.Instance.ScTransitionCodeOk(code, time);
		}

		#endregion

		#region 回應設定移轉碼失敗

		/// <summary>
		/// 回應設定移轉碼失敗
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScTransitionCodeFailed(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
			*/

			LobbyServer.Instance.ScTransitionCodeFailed();
		}

		#endregion

		#region 回應傳送卡片資訊

		/// <summary>
		/// 回應傳送卡片資訊
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScGetLotCards(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort Ids的次陣列長度
				Int[] Ids的次陣列
			*/

			byte[] itemSubArrayLength = new byte[4];
			int idsLength;
			int[] ids;
			byte[] tempInt;

			// UShort Ids的次陣列長度
			Buffer.BlockCopy(ba, 0, itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			idsLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// The list is checked before it is allocated, the same way as in ScAddItemInventory.
			CheckIntArrayLength(ba, 4, idsLength);
			ids = new int[idsLength];
			tempInt = new byte[4];
			// Int[] Ids的次陣列
			for(int i = 0; i < idsLength; i++)
			{
				Buffer.BlockCopy(ba, 4 + (i * 4), tempInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
				{
					// 將字陣列順序反轉
					Array.Reverse(tempInt);
				}
				ids[i] = BitConverter.ToInt32(tempInt, 0);
			}

			LobbyServer.Instance.ScGetLotCards(ids);
		}

		#endregion
		
		#region 回應道具使用成功

		/// <summary>
		/// 回應道具使用成功
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScUseItemSuccess(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int ItemInvId
			*/

			// Int ItemInvId
			byte[] itemInvId = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, itemInvId, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(itemInvId);
			}
			int getItemInvId = BitConverter.ToInt32(itemInvId, 0);

			LobbyServer.Instance.ScUseItemSuccess(getItemInvId);
		}

		#endregion

		#region 回應卡片分解結果

		/// <summary>
		/// 回應卡片分解結果
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScDecompositionResult(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int Gold
				Int SilverHero
				Int GoldHero
				Int SlaveModel
				Int SilverHeroFragment
				Int GoldHeroFragment
				Int Coin
			*/

			// Int Gold
			byte[] gold = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, gold, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(gold);
			}
			// Seven ints at offsets 0, 4, 8, 12, 16, 20 and 24 make a 28-byte body.
			int getGold = BitConverter.ToInt32(gold, 0);
			// Int SilverHero
			byte[] silverHero = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4, silverHero, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(silverHero);
			}
			int getSilverHero = BitConverter.ToInt32(silverHero, 0);
			// Int GoldHero
			byte[] goldHero = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 8, goldHero, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(goldHero);
			}
			int getGoldHero = BitConverter.ToInt32(goldHero, 0);
			// Int SlaveModel
			byte[] slaveModel = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 12, slaveModel, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(slaveModel);
			}
			int getSlaveModel = BitConverter.ToInt32(slaveModel, 0);
			// Int SilverHeroFragment
			byte[] silverHeroFragment = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 16, silverHeroFragment, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(silverHeroFragment);
			}
			int getSilverHeroFragment = BitConverter.ToInt32(silverHeroFragment, 0);
			// Int GoldHeroFragment
			byte[] goldHeroFragment = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 20, goldHeroFragment, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(goldHeroFragment);
			}
			int getGoldHeroFragment = BitConverter.ToInt32(goldHeroFragment, 0);
			// Int Coin
			byte[] coin = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 24, coin, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(coin);
			}
			int getCoin = BitConverter.ToInt32(coin, 0);

			// The arguments follow the order received, Gold first and Coin last.
			LobbyServer.Instance.ScDecompositionResult(getGold, getSilverHero, getGoldHero, getSlaveModel, getSilverHeroFragment, getGoldHeroFragment, getCoin);
		}

		#endregion

		#region 回應卡片合成結果

		/// <summary>
		/// 回應卡片合成結果
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScCompositionResult(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int Gold
				Int SilverHero
				Int GoldHero
				Int SlaveModel
				Int SilverHeroFragment
				Int GoldHeroFragment
				Int Coin
			*/

			// Int Gold
			byte[] gold = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, gold, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(gold);
			}
			// Same 28-byte layout as ScDecompositionResult.
			int getGold = BitConverter.ToInt32(gold, 0);
			// Int SilverHero
			byte[] silverHero = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4, silverHero, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(silverHero);
			}
			int getSilverHero = BitConverter.ToInt32(silverHero, 0);
			// Int GoldHero
			byte[] goldHero = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 8, goldHero, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(goldHero);
			}
			int getGoldHero = BitConverter.ToInt32(goldHero, 0);
			// Int SlaveModel
			byte[] slaveModel = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 12, slaveModel, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(slaveModel);
			}
			int getSlaveModel = BitConverter.ToInt32(slaveModel, 0);
			// Int SilverHeroFragment
			byte[] silverHeroFragment = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 16, silverHeroFragment, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(silverHeroFragment);
			}
			int getSilverHeroFragment = BitConverter.ToInt32(silverHeroFragment, 0);
			// Int GoldHeroFragment
			byte[] goldHeroFragment = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 20, goldHeroFragment, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(goldHeroFragment);
			}
			int getGoldHeroFragment = BitConverter.ToInt32(goldHeroFragment, 0);
			// Int Coin
			byte[] coin = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 24, coin, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(coin);
			}
			int getCoin = BitConverter.ToInt32(coin, 0);

			LobbyServer.Instance.ScCompositionResult(getGold, getSilverHero, getGoldHero, getSlaveModel, getSilverHeroFragment, getGoldHeroFragment, getCoin);
		}

		#endregion
		
		#region 回應錯誤代碼

		/// <summary>
		/// 回應錯誤代碼
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScErrorNo(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int ErrorNo
			*/

			// Int ErrorNo
			byte[] errorNo = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, errorNo, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(errorNo);
			}
			int intErrorNo = BitConverter.ToInt32(errorNo, 0);

			LobbyServer.Instance.ScErrorNo(intErrorNo);
		}

		#endregion

		#region 回應連線封包

		/// <summary>
		/// 回應連線封包
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScKeepAlive(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
			*/

			LobbyServer.Instance.ScKeepAlive();
		}

		#endregion

		#region 回應更新通知資料

		/// <summary>
		/// 回應更新通知資料
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScUpdateNoticeData(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort nowNotice的次陣列長度
				Int[] nowNotice的次陣列
				UShort stopNotice的次陣列長度
				Int[] stopNotice的次陣列
				UShort popupWindowSelect的次陣列長度
				Int[] popupWindowSelect的次陣列
				Html Html的次陣列長度
				Byte[] Html的次陣列
			*/

			byte[] itemSubArrayLength = new byte[4];

			// UShort nowNotice的次陣列長度
			Buffer.BlockCopy(ba, 0, itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			// Four sections follow one another: three int lists and then the Html text. Each
			// section starts at the previous start plus 4 + 4 × its count. Example: counts 2, 1
			// and 0 put the stopNotice prefix at 12, the popupWindowSelect prefix at 20, the Html
			// prefix at 24 and the Html text at 28.
			int nowNoticeLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			CheckIntArrayLength(ba, 4, nowNoticeLength);
			int[] nowNotice = new int[nowNoticeLength];
			byte[] nowNoticeInt = new byte[4];
			// Int[] nowNotice的次陣列
			for(int i = 0; i < nowNoticeLength; i++)
			{
				Buffer.BlockCopy(ba, 4 + (i * 4), nowNoticeInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
				{
			 		// 將字陣列順序反轉
					Array.Reverse(nowNoticeInt);
				}
				nowNotice[i] = BitConverter.ToInt32(nowNoticeInt, 0);
			}
			// UShort stopNotice的次陣列長度
			Buffer.BlockCopy(ba, 4 + (nowNoticeLength * 4), itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			int stopNoticeLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// Each list is checked against its own start before its array is allocated. Example:
			// with 2 nowNotice ids, stopNotice is checked from 16.
			CheckIntArrayLength(ba, 4 + (nowNoticeLength * 4) + 4, stopNoticeLength);
			int[] stopNotice = new int[stopNoticeLength];
			byte[] stopNoticeInt = new byte[4];
			// Int[] stopNotice的次陣列
			for(int i = 0; i < stopNoticeLength; i++)
			{
				Buffer.BlockCopy(ba, 4 + (nowNoticeLength * 4) + 4 + (i * 4), stopNoticeInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
			    {
			 		// 將字陣列順序反轉
			 		Array.Reverse(stopNoticeInt);
			 	}
				stopNotice[i] = BitConverter.ToInt32(stopNoticeInt, 0);
			}
			// UShort popupWindowSelect的次陣列長度
			Buffer.BlockCopy(ba, 4 + (nowNoticeLength * 4) + 4 + (stopNoticeLength * 4), itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			int popupWindowSelectLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			CheckIntArrayLength(ba, 4 + (nowNoticeLength * 4) + 4 + (stopNoticeLength * 4) + 4, popupWindowSelectLength);
			int[] popupWindowSelect = new int[popupWindowSelectLength];
			byte[] popupWindowSelectInt = new byte[4];
			// Int[] popupWindowSelect的次陣列
			for(int i = 0; i < popupWindowSelectLength; i++)
			{
				Buffer.BlockCopy(ba, 4 + (nowNoticeLength * 4) + 4 + (stopNoticeLength * 4) + 4 + (i * 4), popupWindowSelectInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
			    {
			 		// 將字陣列順序反轉
			 		Array.Reverse(popupWindowSelectInt);
			 	}
				popupWindowSelect[i] = BitConverter.ToInt32(popupWindowSelectInt, 0);
			}
			// Html Html的次陣列長度
			Buffer.BlockCopy(ba, 4 + (nowNoticeLength * 4) + 4 + (stopNoticeLength * 4) + 4 + (popupWindowSelectLength * 4), itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			// The Html prefix is four bytes like the others. Only the three int lists go through
			// CheckIntArrayLength.
			int htmlLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// Byte[] Html的次陣列
			string html = UTF8.ByteArrayToString(ba, 4 + (nowNoticeLength * 4) + 4 + (stopNoticeLength * 4) + 4 + (popupWindowSelectLength * 4) + 4, htmlLength);

			LobbyServer.Instance.ScUpdateNoticeData(nowNotice, stopNotice, popupWindowSelect, html);
		}

		#endregion
		
		#region 回應更新成就資料

		/// <summary>
		/// 回應更新成就資料
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScUpdateAchievementData(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort getedIds的次陣列長度
				Int[] getedIds的次陣列
				UShort getableIds的次陣列長度
				Int[] getableIds的次陣列
				UShort readedIds的次陣列長度
				Int[] readedIds的次陣列
				Html Html的次陣列長度
				Byte[] Html的次陣列
			*/

			byte[] itemSubArrayLength = new byte[4];

			// UShort getedIds的次陣列長度
			Buffer.BlockCopy(ba, 0, itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			// Same structure as ScUpdateNoticeData: three int lists and then Html, each start
			// being the previous start plus 4 + 4 × its count.
			int getedIdsLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			CheckIntArrayLength(ba, 4, getedIdsLength);
			int[] getedIds = new int[getedIdsLength];
			byte[] getedIdsInt = new byte[4];
			// Int[] getedIds的次陣列
			for(int i = 0; i < getedIdsLength; i++)
			{
				Buffer.BlockCopy(ba, 4 + (i * 4), getedIdsInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
				{
					// 將字陣列順序反轉
					Array.Reverse(getedIdsInt);
				}
				getedIds[i] = BitConverter.ToInt32(getedIdsInt, 0);
			}
			// UShort getableIds的次陣列長度
			Buffer.BlockCopy(ba, 4 + (getedIdsLength * 4), itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			int getableIdsLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			CheckIntArrayLength(ba, 4 + (getedIdsLength * 4) + 4, getableIdsLength);
			int[] getableIds = new int[getableIdsLength];
			byte[] getableIdsInt = new byte[4];
			// Int[] getableIds的次陣列
			for(int i = 0; i < getableIdsLength; i++)
			{
				Buffer.BlockCopy(ba, 4 + (getedIdsLength * 4) + 4 + (i * 4), getableIdsInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
			    {
					// 將字陣列順序反轉
					Array.Reverse(getableIdsInt);
			 	}
				getableIds[i] = BitConverter.ToInt32(getableIdsInt, 0);
			}
			// UShort readedIds的次陣列長度
			Buffer.BlockCopy(ba, 4 + (getedIdsLength * 4) + 4 + (getableIdsLength * 4), itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			int readedIdsLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// readedIds starts at 12 + 4 × (getedIds count + getableIds count).
			CheckIntArrayLength(ba, 4 + (getedIdsLength * 4) + 4 + (getableIdsLength * 4) + 4, readedIdsLength);
			int[] readedIds = new int[readedIdsLength];
			byte[] readedIdsInt = new byte[4];
			// Int[] readedIds的次陣列
			for(int i = 0; i < readedIdsLength; i++)
			{
				Buffer.BlockCopy(ba, 4 + (getedIdsLength * 4) + 4 + (getableIdsLength * 4) + 4 + (i * 4), readedIdsInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
				{
					// 將字陣列順序反轉
					Array.Reverse(readedIdsInt);
				}
				readedIds[i] = BitConverter.ToInt32(readedIdsInt, 0);
			}
			// UShort Html的次陣列長度
			Buffer.BlockCopy(ba, 4 + (getedIdsLength * 4) + 4 + (getableIdsLength * 4) + 4 + (readedIdsLength * 4), itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			// The Html prefix and text sit directly after readedIds, at 12 + 4 × (getedIds +
			// getableIds + readedIds counts) and 4 bytes further on.
			int htmlLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// Byte[] Html的次陣列
			string html = UTF8.ByteArrayToString(ba, 4 + (getedIdsLength * 4) + 4 + (getableIdsLength * 4) + 4 + (readedIdsLength * 4) + 4, htmlLength);

			LobbyServer.Instance.ScUpdateAchievementData(getedIds, getableIds, readedIds, html);
		}

		#endregion 

		#region 回應更換外型

		/// <summary>
		/// 回應更換外型
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScChangeAvatarPartSucc(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort attachIds的次陣列長度
				Int[] attachIds的次陣列
			*/

			byte[] itemSubArrayLength = new byte[4];
			int attachIdsLength;
			int[] attachIds;
			byte[] tempInt;

			// UShort attachIds的次陣列長度
			Buffer.BlockCopy(ba, 0, itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			// attachIds arrives here as a list of ints, while CsChangeAvatarPart sends the same
			// kind of ids as one length-prefixed text field.
			attachIdsLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			CheckIntArrayLength(ba, 4, attachIdsLength);
			attachIds = new int[attachIdsLength];
			tempInt = new byte[4];
			// Int[] attachIds的次陣列
			for(int i = 0; i < attachIdsLength; i++)
			{
				Buffer.BlockCopy(ba, 4 + (i * 4), tempInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
				{
					// 將字陣列順序反轉
					Array.Reverse(tempInt);
				}
				attachIds[i] = BitConverter.ToInt32(tempInt, 0);
			}

			LobbyServer.Instance.ScChangeAvatarPartSucc(attachIds);
		}

		#endregion 

		#region 回應批量分卡卡片結果

		/// <summary>
		/// 回應批量分卡卡片結果（確認）
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScDecompositionSurplusCardsConfirm(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int cardCount
				Int gold
				Int silver
				Int gem
				Int coin
			*/

			// Int cardCount
			byte[] cardCount = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, cardCount, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(cardCount);
			}
			// Five ints at offsets 0, 4, 8, 12 and 16 make a 20-byte body. The buffers named
			// silverHero and slaveModel hold the silver field and the gem field.
			int getCardCount = BitConverter.ToInt32(cardCount, 0);
			// Int gold
			byte[] gold = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 4, gold, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(gold);
			}
			int getGold = BitConverter.ToInt32(gold, 0);
			// Int silver
			byte[] silverHero = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 8, silverHero, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(silverHero);
			}
			int getSilverHero = BitConverter.ToInt32(silverHero, 0);
			// Int gem
			byte[] slaveModel = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 12, slaveModel, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(slaveModel);
			}
			int getSlaveModel = BitConverter.ToInt32(slaveModel, 0);
			// Int coin
			byte[] coin = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 16, coin, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(coin);
			}
			int getCoin = BitConverter.ToInt32(coin, 0);

			// silver and gem reach LobbyServer through the variables named getSilverHero and
			// getSlaveModel, in the order received.
			LobbyServer.Instance.ScDecompositionSurplusCardsConfirm(getCardCount, getGold, getSilverHero, getSlaveModel, getCoin);
		}

		#endregion

		#region 回應批量分卡卡片結果

		/// <summary>
		/// 回應批量分卡卡片結果（最後）
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScDecompositionSurplusCardsResult(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Bool result
				Int cardCount
				Int gold
				Int silver
				Int gem
				Int coin
				UShort cardInvIds的次陣列長度
				Int[] cardInvIds的次陣列
			*/

			// Bool result
			bool result = BitConverter.ToBoolean(ba, 0);
			// Int cardCount
			byte[] cardCount = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 1, cardCount, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(cardCount);
			}
			// The one-byte result at offset 0 pushes the five ints to 1, 5, 9, 13 and 17. The
			// cardInvIds prefix is at 21 and its ints start at 25.
			int getCardCount = BitConverter.ToInt32(cardCount, 0);
			// Int gold
			byte[] gold = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 5, gold, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(gold);
			}
			int getGold = BitConverter.ToInt32(gold, 0);
			// Int silver
			byte[] silverHero = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 9, silverHero, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(silverHero);
			}
			int getSilverHero = BitConverter.ToInt32(silverHero, 0);
			// Int gem
			byte[] slaveModel = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 13, slaveModel, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(slaveModel);
			}
			int getSlaveModel = BitConverter.ToInt32(slaveModel, 0);
			// Int coin
			byte[] coin = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 17, coin, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(coin);
			}
			// The five ints fill offsets 1 to 20, so the fixed part of this body is 21 bytes
			// before the list prefix.
			int getCoin = BitConverter.ToInt32(coin, 0);
			byte[] itemSubArrayLength = new byte[4];
			// UShort cardInvIds的次陣列長度
			Buffer.BlockCopy(ba, 21, itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			int cardInvIdsLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// Example: a 33-byte body leaves 8 bytes after offset 25, so at most two card ids pass
			// the check.
			CheckIntArrayLength(ba, 25, cardInvIdsLength);
			int[] cardInvIds = new int[cardInvIdsLength];
			byte[] cardInvIdsInt = new byte[4];
			// Int[] cardInvIds的次陣列
			for(int i = 0; i < cardInvIdsLength; i++)
			{
				Buffer.BlockCopy(ba, 25 + (i * 4), cardInvIdsInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
				{
					// 將字陣列順序反轉
					Array.Reverse(cardInvIdsInt);
				}
				cardInvIds[i] = BitConverter.ToInt32(cardInvIdsInt, 0);
			}

			LobbyServer.Instance.ScDecompositionSurplusCardsResult(result, getCardCount, getGold, getSilverHero, getSlaveModel, getCoin, cardInvIds);
		}

		#endregion

		#region 回應促銷代碼使用成功

		/// <summary>
		/// 回應促銷代碼使用成功
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScPromoCodeSuccess(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
			*/

			LobbyServer.Instance.ScPromoCodeSuccess();
		}

		#endregion

		#region 回應成就達成進度

		/// <summary>
		/// 回應成就達成進度
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScUpdateAchievementProgress(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int achievementInvId
				Byte resultCode
				Int invItemInvId
			*/

			// Int achievementInvId
			byte[] achievementInvIdArr = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, achievementInvIdArr, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(achievementInvIdArr);
			}
			// resultCode is the byte at offset 4, read unsigned (0 to 255). This pushes
			// invItemInvId to offsets 5 to 8, so the body is 9 bytes.
			int achievementInvId = BitConverter.ToInt32(achievementInvIdArr, 0);
			// Byte resultCode
			int resultCode = ba[4];
			// Int invItemInvId
			byte[] invItemInvIdArr = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 5, invItemInvIdArr, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(invItemInvIdArr);
			}
			int invItemInvId = BitConverter.ToInt32(invItemInvIdArr, 0);

			LobbyServer.Instance.ScUpdateAchievementProgress(achievementInvId, resultCode, invItemInvId);
		}

		#endregion

		#region 回應更新故事編號

		/// <summary>
		/// 回應更新故事編號
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScUpdateStoryNum(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int libId
				Byte num
			*/

			// Int libId
			byte[] libIdArr = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, libIdArr, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(libIdArr);
			}
			// num arrives as one unsigned byte, 0 to 255. CsGetStory and CsBuyStory send num as a
			// four-byte int.
			int libId = BitConverter.ToInt32(libIdArr, 0);
			// Byte num
			int num = ba[4];

			LobbyServer.Instance.ScUpdateStoryNum(libId, num);
		}

		#endregion

		#region 回應故事資訊

		/// <summary>
		/// 回應故事資訊
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScStoryContent(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort Title的次陣列長度
				Byte[] Title的次陣列
				UShort Text的次陣列長度
				Byte[] Text的次陣列
				UShort Chapter的次陣列長度
				Byte[] Chapter的次陣列
			*/

			ba = Decompress(ba);

			// Decompress runs before any field is read, so every offset below points into the
			// decompressed bytes, not into the body as received.
			byte[] itemSubArrayLength = new byte[4];

			// UShort Title的次陣列長度
			Buffer.BlockCopy(ba, 0, itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			// Example: a 5-byte Title puts the Text prefix at 9. A 20-byte Text then puts the
			// Chapter prefix at 33 and the Chapter text from 37.
			int titleLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// Byte[] Title的次陣列
			string title = UTF8.ByteArrayToString(ba, 4, titleLength);
			// UShort Text的次陣列長度
			Buffer.BlockCopy(ba, 4 + titleLength, itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			int textLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// Byte[] Text的次陣列
			string text = UTF8.ByteArrayToString(ba, 4 + titleLength + 4, textLength);
			// UShort Chapter的次陣列長度
			Buffer.BlockCopy(ba, 4 + titleLength + 4 + textLength, itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			int chapterLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// Byte[] Chapter的次陣列
			string chapter = UTF8.ByteArrayToString(ba, 4 + titleLength + 4 + textLength + 4, chapterLength);

			LobbyServer.Instance.ScStoryContent(title, text, chapter);
		}

		#endregion

		#region 回應更新紅寶石

		/// <summary>
		/// 回應更新紅寶石
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScUpdateRGem(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				Int RGem
			*/

			// Int rGem
			byte[] intGem = new byte[4];
			// 複製次陣列
			Buffer.BlockCopy(ba, 0, intGem, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian) 
			{
				// 將字陣列順序反轉
				Array.Reverse(intGem);
			}
			// Same four-byte layout as ScUpdateGem.
			int gem = BitConverter.ToInt32(intGem, 0);

			LobbyServer.Instance.ScUpdateRGem(gem);
		}

		#endregion

		#region 回應增加部品庫存量

		/// <summary>
		/// 回應增加部品庫存量
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		private void ScAddPartInventory(byte[] ba)
		{
			/* 伺服器教學：
			伺服器回傳前端
				Short 命令碼
				UShort Ids的次陣列長度
				Int[] Ids的次陣列
				UShort amounts的次陣列長度
				Int[] amounts的次陣列
			*/

			byte[] itemSubArrayLength = new byte[4];
			int idsLength;
			int[] ids;
			int itemAmountsLength;
			int[] itemAmounts;
			byte[] tempInt;

			// UShort Ids的次陣列長度
			Buffer.BlockCopy(ba, 0, itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			idsLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// The amounts list starts at 4 + idsLength × 4, and its count is not matched against
			// idsLength.
			CheckIntArrayLength(ba, 4, idsLength);
			ids = new int[idsLength];
			tempInt = new byte[4];
			// Int[] Ids的次陣列
			for(int i = 0; i < idsLength; i++)
			{
				Buffer.BlockCopy(ba, 4 + (i * 4), tempInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
				{
					// 將字陣列順序反轉
					Array.Reverse(tempInt);
				}
				ids[i] = BitConverter.ToInt32(tempInt, 0);
			}
			// UShort amounts的次陣列長度
			Buffer.BlockCopy(ba, 4 + (idsLength * 4), itemSubArrayLength, 0, 4);
			// 目前系統是否為LittleEndian
			if(BitConverter.IsLittleEndian)
			{
				// 將字陣列順序反轉
				Array.Reverse(itemSubArrayLength);
			}
			itemAmountsLength = (int)BitConverter.ToUInt32(itemSubArrayLength, 0);
			// The second list is checked from 8 + idsLength × 4, its own first int.
			CheckIntArrayLength(ba, 4 + (idsLength * 4) + 4, itemAmountsLength);
			itemAmounts = new int[itemAmountsLength];
			tempInt = new byte[4];
			// Int[] amounts的次陣列
			for(int i = 0; i < itemAmountsLength; i++)
			{
				Buffer.BlockCopy(ba, 4 + (idsLength * 4) + 4 + (i * 4), tempInt, 0, 4);
				// 目前系統是否為LittleEndian
				if(BitConverter.IsLittleEndian) 
				{
					// 將字陣列順序反轉
					Array.Reverse(tempInt);
				}
				itemAmounts[i] = BitConverter.ToInt32(tempInt, 0);
			}

			LobbyServer.Instance.ScAddPartInventory(ids, itemAmounts);
		}

		#endregion

		/// <summary>
		/// 檢查Int陣列長度是否在命令byte陣列範圍內
		/// </summary>
		/// <param name="ba">命令byte陣列</param>
		/// <param name="offset">Int陣列起始位置</param>
		/// <param name="count">Int陣列長度</param>
		private static void CheckIntArrayLength(byte[] ba, int offset, int count)
		{
			// The test never computes count * 4. It compares count with (ba.Length - offset) / 4
			// instead, so it cannot overflow even when a very large length arrives. Example:
			// ba.Length 20 and offset 4 leave 16 bytes, room for 4 ints, so a count of 5 is
			// rejected. A count of zero passes even when offset equals ba.Length, so an empty list
			// at the very end of the body is accepted.
			if(count < 0 || offset < 0 || offset > ba.Length || count > (ba.Length - offset) / 4)
			{
				// The throw leaves the calling handler before its int array is created and before
				// LobbyServer is called, so a malformed list never reaches the lobby state
				// half-read.
				throw new ArgumentOutOfRangeException("count");
			}
		}

		#endregion
	}
}
