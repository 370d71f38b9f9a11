/*
 * Builds the byte messages the client sends to the matching server and decodes the ones it
 * receives. Each Cs method writes a 16-bit command id followed by its arguments, with every number
 * in big-endian order. It hands the pieces to Combine and returns the result for the caller to
 * send. Each Sc method is registered in the constructor, reads fields from a message body with the
 * same byte order, and forwards the decoded values to MatchServer.Instance. Strings are a length
 * followed by UTF-8 bytes: the length takes two bytes on outgoing messages and four on incoming
 * ones.
 */
using System;
using UnityEngine;

namespace Unlight.Network
{
//ネットのクライアント対マッチング

//クライアント側メソッド
public class MatchCommand : Command
    {

        /// <summary>
        /// Registers each server-to-client handler in receiveCommands, one after another in this
        /// fixed order; a new handler has to fit however the base Command class looks entries up in
        /// that list.
        /// </summary>
        public MatchCommand() : base()
        {
            receiveCommands.Add(ScNegoCert);
            receiveCommands.Add(ScLoginCert);
            receiveCommands.Add(ScLoginFail);
            receiveCommands.Add(ScStageInfo);
            receiveCommands.Add(ScBattleServerInfo);
            receiveCommands.Add(ScMatchOk);
            receiveCommands.Add(ScRentoryInfo);
            receiveCommands.Add(ScOtherAvatarInfo);
            receiveCommands.Add(ScErrorNo);
            receiveCommands.Add(ScKeepAlive);
        }

        //ネゴシエーション
        public byte[] CsNegotiation(int uid)
        {
            // Every Cs method first passes a label naming itself to MainController, then builds
            // its message.
            MainController.Instance.SetCommand("Match:CsNegotiation");
            var args = new byte[2][];
            var cmdByte = BitConverter.GetBytes((Int16)CsCommandEnum.CsNegotiation);
            // GetBytes follows the host's byte order, so on little-endian machines the bytes are
            // reversed to put the most significant byte first; the same step comes before every
            // numeric field in this class.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cmdByte);
            args[0] = cmdByte;

            var uidByte = BitConverter.GetBytes(uid);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(uidByte);
            args[1] = uidByte;
            // For uid 1 the pieces are the two command-id bytes followed by 00 00 00 01, six bytes
            // in all.
            return Combine(args);
        }

        //ログイン
        public byte[] CsLogin(string ok, string cryptedSign)
        {
            MainController.Instance.SetCommand("Match:CsLogin");
            var args = new byte[3][];
            var cmdByte = BitConverter.GetBytes((Int16)CsCommandEnum.CsLogin);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cmdByte);
            args[0] = cmdByte;

            // Each string becomes a two-byte length followed by its UTF-8 bytes; the length counts
            // bytes, not characters, so "abc" gives 00 03 then three bytes.
            var bb = UTF8.StringToByteArray(ok);
            var bbLength = BitConverter.GetBytes((Int16)bb.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bbLength);
            args[1] = Combine(bbLength, bb);

            bb = UTF8.StringToByteArray(cryptedSign);
            bbLength = BitConverter.GetBytes((Int16)bb.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bbLength);
            args[2] = Combine(bbLength, bb);
            return Combine(args);
        }

        //ステージ情報要求
        public byte[] CsGetStageInfo()
        {
            MainController.Instance.SetCommand("Match:CsGetStageInfo");
            var args = new byte[1][];
            var cmdByte = BitConverter.GetBytes((Int16)CsCommandEnum.CsGetStageInfo);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cmdByte);
            args[0] = cmdByte;
            return Combine(args);
        }

        //マッチングスタート
        public byte[] CsMatchStart(int matchType, int supplyDeckId)
        {
            MainController.Instance.SetCommand("Match:CsMatchStart");
            var args = new byte[3][];
            var cmdByte = BitConverter.GetBytes((Int16)CsCommandEnum.CsMatchStart);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cmdByte);
            args[0] = cmdByte;

            // matchType is written as a single byte, so only its low 8 bits reach the server; for
            // example 257 is sent as 1.
            var matchByte = new byte[] { (byte)matchType };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(matchByte);
            args[1] = matchByte;

            // The deck id takes four bytes, so the whole message is 2 + 1 + 4 = 7 bytes.
            var deckByte = BitConverter.GetBytes(supplyDeckId);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(deckByte);
            args[2] = deckByte;
            return Combine(args);
        }

        //ログアウト
        public byte[] CsLogout()
        {
            MainController.Instance.SetCommand("Match:CsLogout");
            var args = new byte[1][];
            var cmdByte = BitConverter.GetBytes((Int16)CsCommandEnum.CsLogout);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cmdByte);
            args[0] = cmdByte;
            return Combine(args);
        }

        //サーバー死活確認
        public byte[] CsKeepAlive()
        {
            MainController.Instance.SetCommand("Match:CsKeepAlive");
            var args = new byte[1][];
            var cmdByte = BitConverter.GetBytes((Int16)CsCommandEnum.CsKeepAlive);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cmdByte);
            args[0] = cmdByte;
            return Combine(args);
        }


        //マッチングサーバーからの受信
        //ネゴシエーション成功
        private void ScNegoCert(byte[] ba)
        {
            // The body is a four-byte length, that many bytes of name, another four-byte length,
            // then the key. The second length sits at offset 4 + len; a 3-byte name puts it at 7
            // and the key at 11. A body shorter than these offsets makes Buffer.BlockCopy throw,
            // and nothing here catches it.
            var b = new byte[4];
            Buffer.BlockCopy(ba, 0, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int len = (int)BitConverter.ToUInt32(b, 0);
            string name = UTF8.ByteArrayToString(ba, 4, len);
            b = new byte[4];
            Buffer.BlockCopy(ba, 4 + len, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int len2 = (int)BitConverter.ToUInt32(b, 0);
            string randomKey = UTF8.ByteArrayToString(ba, 4 + len + 4, len2);
            MatchServer.Instance.ScNegoCert(name, randomKey);
        }


        //マッチングサーバーにログイン完了
        private void ScLoginCert(byte[] ba)
        {
            // Same two-string layout as ScNegoCert; the second string is passed on without being
            // read further.
            var b = new byte[4];
            Buffer.BlockCopy(ba, 0, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int len = (int)BitConverter.ToUInt32(b, 0);
            string name = UTF8.ByteArrayToString(ba, 4, len);
            b = new byte[4];
            Buffer.BlockCopy(ba, 4 + len, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int len2 = (int)BitConverter.ToUInt32(b, 0);
            string unknown = UTF8.ByteArrayToString(ba, 4 + len + 4, len2);
            MatchServer.Instance.ScLoginCert(name, unknown);
        }

        //ログイン失効
        private void ScLoginFail(byte[] ba)
        {
            // The body is not read; only the notification is forwarded.
            MatchServer.Instance.ScLoginFail();
        }

        //ステージ情報
        private void ScStageInfo(byte[] ba)
        {
            // Three four-byte signed ints at offsets 0, 4 and 8, read in the order they are passed
            // to ScStageInfo.
            var b = new byte[4];
            Buffer.BlockCopy(ba, 0, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int playerNum = BitConverter.ToInt32(b, 0);

            b = new byte[4];
            Buffer.BlockCopy(ba, 4, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int stageNum = BitConverter.ToInt32(b, 0);

            b = new byte[4];
            Buffer.BlockCopy(ba, 8, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int nowAvatarNum = BitConverter.ToInt32(b, 0);
            MatchServer.Instance.ScStageInfo(playerNum, stageNum, nowAvatarNum);
        }

        //対戦サーバーのアドレスをもらう
        private void ScBattleServerInfo(byte[] ba)
        {
            // The port is a four-byte int that follows the host string directly, at offset 4 +
            // len.
            var b = new byte[4];
            Buffer.BlockCopy(ba, 0, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int len = (int)BitConverter.ToUInt32(b, 0);
            string host = UTF8.ByteArrayToString(ba, 4, len);
            b = new byte[4];
            Buffer.BlockCopy(ba, 4 + len, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int port = BitConverter.ToInt32(b, 0);
            MatchServer.Instance.ScBattleServerInfo(host, port);
        }

        //マッチング完了
        private void ScMatchOk(byte[] ba)
        {
            // Only the first four bytes of the body are used.
            var b = new byte[4];
            Buffer.BlockCopy(ba, 0, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int battleTableId = BitConverter.ToInt32(b, 0);
            MatchServer.Instance.ScMatchOk(battleTableId);
        }

        /// <summary>
        /// Layout: four-byte name length, name, avatar id, deck id, a four-byte count, then that
        /// many four-byte ints.
        /// </summary>
        private void ScRentoryInfo(byte[] ba)
        {

            var b = new byte[4];
            Buffer.BlockCopy(ba, 0, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int len = (int)BitConverter.ToUInt32(b, 0);
            string name = UTF8.ByteArrayToString(ba, 4, len);
            b = new byte[4];
            Buffer.BlockCopy(ba, 4 + len, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int avatarId = BitConverter.ToInt32(b, 0);
            b = new byte[4];
            Buffer.BlockCopy(ba, 4 + len + 4, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int deckId = BitConverter.ToInt32(b, 0);
            b = new byte[4];
            Buffer.BlockCopy(ba, 4 + len + 4 + 4, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int num = (int)BitConverter.ToUInt32(b, 0);
            // The count is read as unsigned and cast to int, so values of 2^31 and up turn
            // negative and are rejected here. It also may not exceed the whole ints left after the
            // 4 + len + 12 header bytes. With len 5 the header is 21 bytes, so a 33-byte body
            // allows at most (33 - 21) / 4 = 3 entries.
            if (num < 0 || num > (ba.Length - (4 + len + 4 + 4 + 4)) / 4)
                throw new ArgumentOutOfRangeException("ba", "Rentory count exceeds packet length");
            var renArray = new int[num];
            // One buffer is reused for every entry, which works because BlockCopy overwrites all
            // four bytes before each reverse.
            b = new byte[4];
            for (int i = 0; i < num; ++i)
            {
                Buffer.BlockCopy(ba, 4 + len + 4 + 4 + 4 + i * 4, b, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(b);
                renArray[i] = (BitConverter.ToInt32(b, 0));
            }
            MatchServer.Instance.ScRentoryInfo(name, avatarId, deckId, renArray);
        }

        //対戦相手の情報をもらう
        private void ScOtherAvatarInfo(byte[] ba)
        {
            // The avatar id comes first, so the name length is at offset 4 and the name starts at
            // 8. The stage int follows at 8 + len, and the second string's length follows it at 8
            // + len + 4.
            var b = new byte[4];
            Buffer.BlockCopy(ba, 0, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int avatarId = BitConverter.ToInt32(b, 0);
            b = new byte[4];
            Buffer.BlockCopy(ba, 4, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int len = (int)BitConverter.ToUInt32(b, 0);
            string name = UTF8.ByteArrayToString(ba, 8, len);
            b = new byte[4];
            Buffer.BlockCopy(ba, 8 + len, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int stage = BitConverter.ToInt32(b, 0);
            b = new byte[4];
            Buffer.BlockCopy(ba, 8 + len + 4, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int len2 = (int)BitConverter.ToUInt32(b, 0);
            string hostLocation = UTF8.ByteArrayToString(ba, 8 + len + 4 + 4, len2);
            MatchServer.Instance.ScOtherAvatarInfo(avatarId, name, stage, hostLocation);
        }
        //エラー通知
        private void ScErrorNo(byte[] ba)
        {
            // The body is a single four-byte error number.
            var b = new byte[4];
            Buffer.BlockCopy(ba, 0, b, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            int errorNo = BitConverter.ToInt32(b, 0);
            MatchServer.Instance.ScErrorNo(errorNo);
        }

        //キープアライブ
        private void ScKeepAlive(byte[] ba)
        {
            // The body is not read; receiving it is the whole signal.
            MatchServer.Instance.ScKeepAlive();
        }
    }
}
