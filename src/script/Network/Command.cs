/*
 * Base for network command handlers. Subclasses fill receiveCommands, which is indexed by command
 * ID. ReceiveCommand splits each incoming frame into a two-byte ID and a payload, then passes the
 * payload to the handler at that ID. Helpers join byte arrays and inflate zlib data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Ionic.Zlib;

namespace Unlight.Network
{
	/// <summary>
	/// 各コマンドクラスのベースになるクラス
	/// </summary>
	public class Command
	{
		/// <summary>
		/// サーバからの受信コマンド
		/// </summary>
		protected List<Action<byte[]>> receiveCommands = new List<Action<byte[]>>();
		
		public Command()
		{
		}
		
		/// <summary>
		/// サーバから送信されるコマンドを解析して実行する
		/// </summary>
		/// <param name='cmd'>
		/// Cmd.
		/// </param>
		public void ReceiveCommand(List<byte[]> cmd)
		{
			for(int i = 0; i < cmd.Count; i ++)
			{
				// コマンド先頭2バイトからコマンドIDを取得
				int cmdId;
				byte[] cmdIdArr = new byte[2];
				// The ID is big-endian, so on little-endian hosts the bytes are reversed: bytes
				// 0x01 0x02 give ID 258.
				Buffer.BlockCopy(cmd [i], 0, cmdIdArr, 0, 2);
				if(BitConverter.IsLittleEndian)
				{
					Array.Reverse(cmdIdArr);
				}
				cmdId = BitConverter.ToUInt16(cmdIdArr, 0);
				
				// コマンドの中身だけのバイト配列を生成
				byte[] cmdData = new byte[cmd[i].Length - 2];
				// The payload is everything after the ID, so a two-byte frame gives an empty
				// payload.
				Buffer.BlockCopy(cmd [i], 2, cmdData, 0, cmd [i].Length - 2);
				
				// cmdIdに対応したコマンド処理を呼び出し
				if(receiveCommands.Count > cmdId)
				{
					// Builds a short label from the handler's method description and reports it,
					// except keep-alive handlers.
					string ostr= this.GetType().FullName + ":"+ receiveCommands[cmdId].Method;
					ostr=ostr.Replace("Unlight.Network.","").Replace("Command","").Replace("Void ","").Replace("(System.Byte[])","");
					if(!ostr.Contains("ScKeepAlive"))
					{
						MainController.Instance.SetCommand(ostr);
					}
					receiveCommands [cmdId].Invoke(cmdData);
				}
				else
				{
					// IDs past the list's end are reported, not invoked.
					MainController.Instance.SetCommand("Command:Invalid cmd No"+cmdId.ToString());
				}
			}
		}
		
		/// <summary>
		/// バイト配列を結合する
		/// </summary>
		/// <returns>
		/// The combine.
		/// </returns>
		/// <param name='arrays'>
		/// Arrays.
		/// </param>
		protected byte[] Combine(params byte[][] arrays)
		{
			// Sums the lengths first so only one array is allocated, then copies the inputs in
			// argument order.
			int arraysLength = 0;
			foreach(var i in arrays)
				arraysLength += i.Length;
			
			byte[] combineArray = new byte[arraysLength];
			
			int offset = 0;
			foreach(var i in arrays)
			{
				Buffer.BlockCopy(i, 0, combineArray, offset, i.Length);
				offset += i.Length;
			}
			return combineArray;
		}
		
		public byte[] Decompress(byte[] d)
		{
			return ZlibStream.UncompressBuffer(d);
		}
		
		public override string ToString()
		{
			return "BaseCommand";
		}
	}
}
