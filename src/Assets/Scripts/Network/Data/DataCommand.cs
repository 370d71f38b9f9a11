/*
 * Builds outgoing byte messages for the data connection and decodes incoming ones, passing each
 * decoded set of fields to DataServer.Instance. Each Cs builder first gives its label to
 * MainController.Instance.SetCommand. It then fills a jagged array with a 16-bit message number
 * followed by its arguments and hands that array to Combine. Integers and length prefixes are made
 * big-endian by reversing them on little-endian hosts. The constructor registers the Sc handlers
 * in receiveCommands. Each handler reads its payload either at offsets built from earlier length
 * fields or through the ReadInt, ReadIntArray and ReadString helpers, which share a moving
 * position. Some payloads go through Decompress before any offset is applied.
 */
using System;
using System.Linq;
using System.Text;

namespace Unlight.Network
{
    // 커맨드 처리 클래스
    public class DataCommand : Command
    {
        /// <summary>
        /// Registers each Sc handler once in the inherited receiveCommands list, in a fixed
        /// sequence. No message id is stored with an entry here, so anything that finds a handler
        /// by its place in the list would see a different handler if an entry were inserted,
        /// removed or reordered.
        /// </summary>
        public DataCommand()
        {
            receiveCommands.Add(ScNegoCert);
            receiveCommands.Add(ScLoginCert);
            receiveCommands.Add(ScLoginFail);
            receiveCommands.Add(ScKeepAlive);
            receiveCommands.Add(ScErrorNo);
            receiveCommands.Add(ScAvatarInfo);
            receiveCommands.Add(ScAchievementInfo);
            receiveCommands.Add(ScRegisterInfo);
            receiveCommands.Add(ScOtherAvatarInfo);
            receiveCommands.Add(ScStoryInfo);
            receiveCommands.Add(ScFriendListInfo);
            receiveCommands.Add(ScExistPlayerInfo);
            receiveCommands.Add(ScChannelListInfo);
            receiveCommands.Add(ScUpdateRank);
            receiveCommands.Add(ScAchievementClear);
            receiveCommands.Add(ScAddNewAchievement);
            receiveCommands.Add(ScDeleteAchievement);
            receiveCommands.Add(ScUpdateAchievementInfo);
            receiveCommands.Add(ScResultAvatarsList);
            receiveCommands.Add(ScUpdateAchievementData);
            receiveCommands.Add(ScUpdateAchievementProgress);
            receiveCommands.Add(ScStoryContent);
            receiveCommands.Add(ScReloginOk);
        }

        #region Client To Server
        
        /// <summary> 
        /// Data:CsNegotiation
        /// </summary>
        public byte[] CsNegotiation(int uid)
        {
            // Every builder passes its label to the controller before building any bytes. The
            // label text and the message number written below are separate literals, so both must
            // be changed together.
            MainController.Instance.SetCommand("Data:CsNegotiation");

            // The slot count must equal the number of parts filled below. Here it is two: the
            // message number and the uid. A slot left unfilled would stay null when the array
            // reaches Combine.
            byte[][] bytes = new byte[2][];
            // BitConverter gives host byte order, which is little-endian on most hosts, so the
            // reverse below puts the high byte first. For 0 both orders read 00 00, but the same
            // pattern turns 13 from 0D 00 into 00 0D.
            bytes[0] = BitConverter.GetBytes((Int16)0);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            // The uid is written as 4 bytes, high byte first after the reversal, so uid 258
            // becomes 00 00 01 02.
            bytes[1] = BitConverter.GetBytes(uid);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[1]);

            // Combine receives the parts in slot order: the number first, then the uid.
            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsLogin
        /// </summary>
        public byte[] CsLogin(String ok, String cryptedSign)
        {
            // Labels the login message. Its number is 1, and it carries two strings, each behind
            // its own length prefix.
            MainController.Instance.SetCommand("Data:CsLogin");

            // Three slots: the number and one merged prefix-plus-text part for each of the two
            // strings.
            byte[][] bytes = new byte[3][];
            bytes[0] = BitConverter.GetBytes((Int16)1);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            byte[] array; byte[] lengthBytes;
            // The string is turned into bytes by the UTF8 helper. The prefix carries the byte
            // count of that result, not the character count of the string.
            array = UTF8.StringToByteArray(ok);
            // This prefix is two bytes wide, while every string the Sc handlers read has a
            // four-byte prefix. The Int16 cast keeps only the low 16 bits, so the prefix equals
            // the true length only up to 32767 bytes.
            lengthBytes = BitConverter.GetBytes((Int16)array.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(lengthBytes);
            // The prefix and the text are merged into one part so that the slot count stays at
            // three. A 5-byte result goes in as 00 05 followed by those 5 bytes.
            bytes[1] = Combine(new byte[][] { lengthBytes, array });

            // array and lengthBytes now point to new arrays from the helper and from GetBytes, so
            // the arrays they pointed to before are not overwritten.
            array = UTF8.StringToByteArray(cryptedSign);
            lengthBytes = BitConverter.GetBytes((Int16)array.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(lengthBytes);
            bytes[2] = Combine(new byte[][] { lengthBytes, array });

            // The final order is number 00 01, then the first string, then the second string.
            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsLogout
        /// </summary>
        public byte[] CsLogout()
        {
            // The logout message has no arguments, so its body is only the number.
            MainController.Instance.SetCommand("Data:CsLogout");

            // A message with no arguments has a single slot holding its number.
            byte[][] bytes = new byte[1][];
            // Number 2 is sent as 00 02 after the reversal.
            bytes[0] = BitConverter.GetBytes((Int16)2);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsKeepAlive
        /// </summary>
        public byte[] CsKeepAlive()
        {
            // The keep-alive message has no arguments.
            MainController.Instance.SetCommand("Data:CsKeepAlive");

            byte[][] bytes = new byte[1][];
            // Number 3 is sent as 00 03.
            bytes[0] = BitConverter.GetBytes((Int16)3);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsCreateAvatarSuccess
        /// </summary>
        public byte[] CsCreateAvatarSuccess()
        {
            // The avatar-created message has no arguments.
            MainController.Instance.SetCommand("Data:CsCreateAvatarSuccess");

            byte[][] bytes = new byte[1][];
            // Number 4 is sent as 00 04.
            bytes[0] = BitConverter.GetBytes((Int16)4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsRequestAvatarInfo
        /// </summary>
        public byte[] CsRequestAvatarInfo()
        {
            // The own-avatar-info request has no arguments.
            MainController.Instance.SetCommand("Data:CsRequestAvatarInfo");

            byte[][] bytes = new byte[1][];
            // Number 5 is sent as 00 05.
            bytes[0] = BitConverter.GetBytes((Int16)5);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsRequestOtherAvatarInfo
        /// </summary>
        public byte[] CsRequestOtherAvatarInfo(Int32 id)
        {
            // Asks about another avatar by a 4-byte id under number 6.
            MainController.Instance.SetCommand("Data:CsRequestOtherAvatarInfo");

            byte[][] bytes = new byte[2][];
            bytes[0] = BitConverter.GetBytes((Int16)6);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            // The id is written big-endian. A negative id keeps its two's-complement bytes, so -1
            // becomes FF FF FF FF.
            bytes[1] = BitConverter.GetBytes(id);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[1]);

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsRequestStoryInfo
        /// </summary>
        public byte[] CsRequestStoryInfo(String ok, Int32 id, String cryptedSign)
        {
            // Carries a string, an int and a string under number 7. The receiver has to read them
            // in that same order.
            MainController.Instance.SetCommand("Data:CsRequestStoryInfo");

            byte[][] bytes = new byte[4][];
            bytes[0] = BitConverter.GetBytes((Int16)7);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            // The first string gets a two-byte length prefix, the same way CsLogin builds its
            // strings.
            byte[] array; byte[] lengthBytes;
            array = UTF8.StringToByteArray(ok);
            lengthBytes = BitConverter.GetBytes((Int16)array.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(lengthBytes);
            bytes[1] = Combine(new byte[][] { lengthBytes, array });

            // The id sits between the two strings as 4 plain big-endian bytes with no prefix.
            bytes[2] = BitConverter.GetBytes(id);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[2]);

            // The second string is prefixed with its byte count in the same two-byte form.
            array = UTF8.StringToByteArray(cryptedSign);
            lengthBytes = BitConverter.GetBytes((Int16)array.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(lengthBytes);
            // The parts go in this order: 00 07, the first string, the id, then the second string.
            bytes[3] = Combine(new byte[][] { lengthBytes, array });

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsRequestFriendsInfo
        /// </summary>
        public byte[] CsRequestFriendsInfo()
        {
            // The friends-info request has no arguments.
            MainController.Instance.SetCommand("Data:CsRequestFriendsInfo");

            byte[][] bytes = new byte[1][];
            // Number 8 is sent as 00 08.
            bytes[0] = BitConverter.GetBytes((Int16)8);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsFriendInvite
        /// </summary>
        public byte[] CsFriendInvite(String uid)
        {
            // In this message uid is a string, while CsNegotiation sends uid as a 4-byte int. Here
            // it goes out with a two-byte prefix under number 9.
            MainController.Instance.SetCommand("Data:CsFriendInvite");

            byte[][] bytes = new byte[2][];
            bytes[0] = BitConverter.GetBytes((Int16)9);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            byte[] array; byte[] lengthBytes;
            // An empty uid string gives an empty array, so the part is just the prefix 00 00.
            array = UTF8.StringToByteArray(uid);
            lengthBytes = BitConverter.GetBytes((Int16)array.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(lengthBytes);
            bytes[1] = Combine(new byte[][] { lengthBytes, array });

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsSendComebackFriend
        /// </summary>
        public byte[] CsSendComebackFriend(String uid)
        {
            // Same layout as CsFriendInvite, but under number 10 (00 0A).
            MainController.Instance.SetCommand("Data:CsSendComebackFriend");

            byte[][] bytes = new byte[2][];
            bytes[0] = BitConverter.GetBytes((Int16)10);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            byte[] array; byte[] lengthBytes;
            // The string is prefixed with its byte count, limited to what a 16-bit prefix can
            // hold.
            array = UTF8.StringToByteArray(uid);
            lengthBytes = BitConverter.GetBytes((Int16)array.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(lengthBytes);
            bytes[1] = Combine(new byte[][] { lengthBytes, array });

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsCheckExistPlayer
        /// </summary>
        public byte[] CsCheckExistPlayer(String uid)
        {
            // Same layout as CsFriendInvite, but under number 11 (00 0B).
            MainController.Instance.SetCommand("Data:CsCheckExistPlayer");

            byte[][] bytes = new byte[2][];
            bytes[0] = BitConverter.GetBytes((Int16)11);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            byte[] array; byte[] lengthBytes;
            // The two-byte prefix is followed by the string bytes.
            array = UTF8.StringToByteArray(uid);
            lengthBytes = BitConverter.GetBytes((Int16)array.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(lengthBytes);
            bytes[1] = Combine(new byte[][] { lengthBytes, array });

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsRequestChannelListInfo
        /// </summary>
        public byte[] CsRequestChannelListInfo()
        {
            // The channel-list request has no arguments.
            MainController.Instance.SetCommand("Data:CsRequestChannelListInfo");

            byte[][] bytes = new byte[1][];
            // Number 12 is sent as 00 0C.
            bytes[0] = BitConverter.GetBytes((Int16)12);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsRequestRankInfo
        /// </summary>
        public byte[] CsRequestRankInfo(Int32 kind)
        {
            // Number 13 with a single-byte kind.
            MainController.Instance.SetCommand("Data:CsRequestRankInfo");

            byte[][] bytes = new byte[2][];
            bytes[0] = BitConverter.GetBytes((Int16)13);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            // kind is cut to one byte. The sbyte cast keeps the low 8 bits in the default
            // unchecked context, so 3 gives 03, -1 gives FF and 300 gives 2C.
            bytes[1] = new byte[1] { (byte)(sbyte)kind };
            // A single byte has no order to fix, so the byte sent is the same on every host.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[1]);

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsRequestRankingList
        /// </summary>
        public byte[] CsRequestRankingList(Int32 kind, Int32 offset, Int32 count)
        {
            // Number 14 followed by three single-byte fields: kind, offset and count.
            MainController.Instance.SetCommand("Data:CsRequestRankingList");

            byte[][] bytes = new byte[4][];
            bytes[0] = BitConverter.GetBytes((Int16)14);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            // Each value keeps only its low 8 bits, so the values 0 to 255 come through as their
            // own byte.
            bytes[1] = new byte[1] { (byte)(sbyte)kind };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[1]);

            // offset 200 goes out as C8, but 256 goes out as 00, so a larger offset cannot be
            // expressed in this field.
            bytes[2] = new byte[1] { (byte)(sbyte)offset };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[2]);

            // count is cut to one byte in the same way.
            bytes[3] = new byte[1] { (byte)(sbyte)count };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[3]);

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsFindAvatar
        /// </summary>
        public byte[] CsFindAvatar(String avatarName)
        {
            // Number 15 followed by the avatar name, behind a two-byte length prefix.
            MainController.Instance.SetCommand("Data:CsFindAvatar");

            byte[][] bytes = new byte[2][];
            bytes[0] = BitConverter.GetBytes((Int16)15);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            byte[] array; byte[] lengthBytes;
            // The name bytes come from the UTF8 helper. The prefix counts those bytes.
            array = UTF8.StringToByteArray(avatarName);
            lengthBytes = BitConverter.GetBytes((Int16)array.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(lengthBytes);
            bytes[1] = Combine(new byte[][] { lengthBytes, array });

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsGetStory
        /// </summary>
        public byte[] CsGetStory(Int32 libId, Int32 num, Int32 lang)
        {
            // Number 16 (00 10) with two 4-byte ints and one single-byte field.
            MainController.Instance.SetCommand("Data:CsGetStory");

            byte[][] bytes = new byte[4][];
            bytes[0] = BitConverter.GetBytes((Int16)16);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            // libId is written as 4 big-endian bytes.
            bytes[1] = BitConverter.GetBytes(libId);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[1]);

            // num is written as 4 big-endian bytes.
            bytes[2] = BitConverter.GetBytes(num);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[2]);

            // lang is cut to its low 8 bits like the rank fields, so only 0 to 255 pass through
            // unchanged.
            bytes[3] = new byte[1] { (byte)(sbyte)lang };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[3]);

            return Combine(bytes);
        }

        /// <summary> 
        /// Data:CsRelogin
        /// </summary>
        public byte[] CsRelogin(Int32 uid, String sessionKey)
        {
            // Number 17 (00 11) with a 4-byte uid and then a prefixed session key.
            MainController.Instance.SetCommand("Data:CsRelogin");

            byte[][] bytes = new byte[3][];
            bytes[0] = BitConverter.GetBytes((Int16)17);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[0]);

            // The uid here is an int, written the same way as in CsNegotiation.
            bytes[1] = BitConverter.GetBytes(uid);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes[1]);

            byte[] array; byte[] lengthBytes;
            // The session key gets a two-byte byte-count prefix.
            array = UTF8.StringToByteArray(sessionKey);
            lengthBytes = BitConverter.GetBytes((Int16)array.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(lengthBytes);
            bytes[2] = Combine(new byte[][] { lengthBytes, array });

            return Combine(bytes);
        }

        #endregion

        #region Server To Client

        /// <summary> 
        /// Data:ScNegoCert
        /// </summary>
        /// <returns>None</returns>
        private void ScNegoCert(Byte[] ba)
        {
            // The payload holds two strings, each behind a 4-byte big-endian length. If ba is
            // shorter than the offset plus the bytes being copied, Buffer.BlockCopy throws
            // ArgumentException, and nothing here catches it.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            // The length is read as unsigned and then cast to int, so a value of 2^31 or more
            // comes out negative.
            int _negotiationCertificateLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _negotiationCertificate = UTF8.ByteArrayToString(ba, 4, _negotiationCertificateLength);
            byteArray = new byte[4];
            // The second length starts right after the first string. With a 5-byte certificate it
            // sits at bytes 9 to 12, and the second string starts at byte 13.
            Buffer.BlockCopy(ba, 4 + _negotiationCertificateLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _sOKLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _sOK = UTF8.ByteArrayToString(ba, 4 + _negotiationCertificateLength + 4, _sOKLength);

            // Both strings go to DataServer in wire order. Nothing is checked or kept in this
            // class.
            DataServer.Instance.ScNegoCert(_negotiationCertificate, _sOK); // Server
        }

        /// <summary> 
        /// Data:ScLoginCert
        /// </summary>
        /// <returns>None</returns>
        private void ScLoginCert(Byte[] ba)
        {
            // The layout matches ScNegoCert: a 4-byte length and its string, then a second 4-byte
            // length and its string.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _loginCertificateLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _loginCertificate = UTF8.ByteArrayToString(ba, 4, _loginCertificateLength);
            byteArray = new byte[4];
            // The second prefix follows the first string, at offset 4 plus its length.
            Buffer.BlockCopy(ba, 4 + _loginCertificateLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _cOKLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _cOK = UTF8.ByteArrayToString(ba, 4 + _loginCertificateLength + 4, _cOKLength);

            // Both decoded strings go to DataServer in wire order.
            DataServer.Instance.ScLoginCert(_loginCertificate, _cOK); // Server
        }

        /// <summary> 
        /// Data:ScLoginFail
        /// </summary>
        /// <returns>None</returns>
        private void ScLoginFail(Byte[] ba)
        {

            // The payload is not read. The arrival of this message is the whole signal.
            DataServer.Instance.ScLoginFail(); // Server
        }

        /// <summary> 
        /// Data:ScKeepAlive
        /// </summary>
        /// <returns>None</returns>
        private void ScKeepAlive(Byte[] ba)
        {

            // The payload is not read here either. DataServer is only notified.
            DataServer.Instance.ScKeepAlive(); // Server
        }

        /// <summary> 
        /// Data:ScErrorNo
        /// </summary>
        /// <returns>None</returns>
        private void ScErrorNo(Byte[] ba)
        {
            // The error number fills the first 4 bytes.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            // It is read as a signed Int32, not through the unsigned path used for lengths, so a
            // negative error number keeps its sign.
            int _errorNo = BitConverter.ToInt32(byteArray, 0);

            // The decoded number is passed on as is.
            DataServer.Instance.ScErrorNo(_errorNo); // Server
        }

        /// <summary> 
        /// Data:ScAvatarInfo
        /// </summary>
        /// <returns>None</returns>
        private void ScAvatarInfo(Byte[] b)
        {
            // The compressed payload is expanded first. pos counts bytes in the expanded array,
            // starting at 0.
            byte[] ba = Decompress(b);
            int pos = 0;

            // Each read advances pos, so the sequence of calls below is the wire layout. Moving,
            // adding or removing one read shifts every later field.
            int _parentAvatarServerGroupId = ReadInt(ba, ref pos);
            // A string takes 4 bytes of length plus its bytes. A 6-byte name moves pos from 4 to
            // 14.
            String _avatarName = ReadString(ba, ref pos);
            int _basicDataDexterity = ReadInt(ba, ref pos);
            int _basicDataIntelligence = ReadInt(ba, ref pos);
            int _basicDataPower = ReadInt(ba, ref pos);
            int _basicDataVitality = ReadInt(ba, ref pos);
            int _currTitle = ReadInt(ba, ref pos);
            int _titleHonorPoint = ReadInt(ba, ref pos);
            int _winCount = ReadInt(ba, ref pos);
            int _loseCount = ReadInt(ba, ref pos);
            int _drawCount = ReadInt(ba, ref pos);
            int _statusValue = ReadInt(ba, ref pos);
            // An int list is a 4-byte count followed by that many 4-byte values. An empty list is
            // just 00 00 00 00.
            int[] _serverGroupIds = ReadIntArray(ba, ref pos);
            int[] _currAchievements = ReadIntArray(ba, ref pos);
            int[] _enableDuelAchievements = ReadIntArray(ba, ref pos);
            int[] _enableEventPlayAchievements = ReadIntArray(ba, ref pos);
            int _achievementCount = ReadInt(ba, ref pos);
            int _receivedHonorPointsPerDayAchievementId = ReadInt(ba, ref pos);
            int[] _receivedHonorPointsPerDay = ReadIntArray(ba, ref pos);
            String _infoText1 = ReadString(ba, ref pos);
            String _infoText2 = ReadString(ba, ref pos);
            int[] _infoList1 = ReadIntArray(ba, ref pos);
            int[] _infoList2 = ReadIntArray(ba, ref pos);
            int[] _infoList3 = ReadIntArray(ba, ref pos);
            int[] _infoList4 = ReadIntArray(ba, ref pos);
            int[] _infoList5 = ReadIntArray(ba, ref pos);
            int[] _infoList6 = ReadIntArray(ba, ref pos);
            int[] _infoList7 = ReadIntArray(ba, ref pos);
            int[] _infoList8 = ReadIntArray(ba, ref pos);
            int[] _infoList9 = ReadIntArray(ba, ref pos);
            int[] _infoList10 = ReadIntArray(ba, ref pos);
            int[] _infoList11 = ReadIntArray(ba, ref pos);
            int[] _infoList12 = ReadIntArray(ba, ref pos);
            int[] _infoList13 = ReadIntArray(ba, ref pos);
            int[] _infoList14 = ReadIntArray(ba, ref pos);
            int[] _infoList15 = ReadIntArray(ba, ref pos);
            int[] _infoList16 = ReadIntArray(ba, ref pos);
            int[] _infoList17 = ReadIntArray(ba, ref pos);
            int[] _infoList18 = ReadIntArray(ba, ref pos);
            int[] _infoList19 = ReadIntArray(ba, ref pos);
            int[] _infoList20 = ReadIntArray(ba, ref pos);
            int[] _infoList21 = ReadIntArray(ba, ref pos);
            int[] _infoList22 = ReadIntArray(ba, ref pos);
            int[] _infoList23 = ReadIntArray(ba, ref pos);
            int[] _infoList24 = ReadIntArray(ba, ref pos);
            int[] _infoList25 = ReadIntArray(ba, ref pos);
            int[] _infoList26 = ReadIntArray(ba, ref pos);
            // A single int sits between _infoList26 and _infoList27. Reading it as a list would
            // treat its value as a count and misread every later field.
            int _infoValue = ReadInt(ba, ref pos);
            int[] _infoList27 = ReadIntArray(ba, ref pos);
            int[] _infoList28 = ReadIntArray(ba, ref pos);
            int[] _infoList29 = ReadIntArray(ba, ref pos);
            int[] _infoList30 = ReadIntArray(ba, ref pos);
            int[] _infoList31 = ReadIntArray(ba, ref pos);
            // A string sits inside the run of lists. Like the other strings, it takes 4 bytes plus
            // its length.
            String _infoText3 = ReadString(ba, ref pos);
            int[] _infoList32 = ReadIntArray(ba, ref pos);
            int[] _infoList33 = ReadIntArray(ba, ref pos);
            int[] _infoList34 = ReadIntArray(ba, ref pos);
            int[] _infoList35 = ReadIntArray(ba, ref pos);
            int[] _infoList36 = ReadIntArray(ba, ref pos);
            int[] _infoList37 = ReadIntArray(ba, ref pos);
            int[] _infoList38 = ReadIntArray(ba, ref pos);
            int[] _infoList39 = ReadIntArray(ba, ref pos);
            // The last string comes just before the final list.
            String _infoText4 = ReadString(ba, ref pos);
            // pos is not compared with the array length afterward, so any bytes after this list
            // are left unread.
            int[] _infoList40 = ReadIntArray(ba, ref pos);

            // The 64 values go to DataServer in the order they were read.
            DataServer.Instance.ScAvatarInfo(_parentAvatarServerGroupId,
                                             _avatarName,
                                             _basicDataDexterity,
                                             _basicDataIntelligence,
                                             _basicDataPower,
                                             _basicDataVitality,
                                             _currTitle,
                                             _titleHonorPoint,
                                             _winCount,
                                             _loseCount,
                                             _drawCount,
                                             _statusValue,
                                             _serverGroupIds,
                                             _currAchievements,
                                             _enableDuelAchievements,
                                             _enableEventPlayAchievements,
                                             _achievementCount,
                                             _receivedHonorPointsPerDayAchievementId,
                                             _receivedHonorPointsPerDay,
                                             _infoText1,
                                             _infoText2,
                                             _infoList1,
                                             _infoList2,
                                             _infoList3,
                                             _infoList4,
                                             _infoList5,
                                             _infoList6,
                                             _infoList7,
                                             _infoList8,
                                             _infoList9,
                                             _infoList10,
                                             _infoList11,
                                             _infoList12,
                                             _infoList13,
                                             _infoList14,
                                             _infoList15,
                                             _infoList16,
                                             _infoList17,
                                             _infoList18,
                                             _infoList19,
                                             _infoList20,
                                             _infoList21,
                                             _infoList22,
                                             _infoList23,
                                             _infoList24,
                                             _infoList25,
                                             _infoList26,
                                             _infoValue,
                                             _infoList27,
                                             _infoList28,
                                             _infoList29,
                                             _infoList30,
                                             _infoList31,
                                             _infoText3,
                                             _infoList32,
                                             _infoList33,
                                             _infoList34,
                                             _infoList35,
                                             _infoList36,
                                             _infoList37,
                                             _infoList38,
                                             _infoList39,
                                             _infoText4,
                                             _infoList40
                                             ); // Server
        }

        /// <summary> 
        /// Data:ScAchievementInfo
        /// </summary>
        /// <returns>None</returns>
        private void ScAchievementInfo(Byte[] ba)
        {
            // The parameter is replaced by the expanded bytes, so every offset below refers to the
            // decompressed data.
            ba = Decompress(ba);
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            // Five strings follow one another, each behind a 4-byte unsigned length.
            int _idLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _id = UTF8.ByteArrayToString(ba, 4, _idLength);
            byteArray = new byte[4];
            // Each offset adds up every earlier prefix and string. With a 3-byte id, the name
            // length starts at 7.
            Buffer.BlockCopy(ba, 4 + _idLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _nameLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _name = UTF8.ByteArrayToString(ba, 4 + _idLength + 4, _nameLength);
            byteArray = new byte[4];
            // With a 3-byte id and a 4-byte name, the need length sits at 4+3+4+4 = 15.
            Buffer.BlockCopy(ba, 4 + _idLength + 4 + _nameLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _needLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _need = UTF8.ByteArrayToString(ba, 4 + _idLength + 4 + _nameLength + 4, _needLength);
            byteArray = new byte[4];
            // The description prefix comes after the three earlier strings and their three
            // prefixes.
            Buffer.BlockCopy(ba, 4 + _idLength + 4 + _nameLength + 4 + _needLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _descriptionLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _description = UTF8.ByteArrayToString(ba, 4 + _idLength + 4 + _nameLength + 4 + _needLength + 4, _descriptionLength);
            byteArray = new byte[4];
            // The last prefix is found by adding four prefixes and four string lengths.
            Buffer.BlockCopy(ba, 4 + _idLength + 4 + _nameLength + 4 + _needLength + 4 + _descriptionLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _imageUrlLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _imageUrl = UTF8.ByteArrayToString(ba, 4 + _idLength + 4 + _nameLength + 4 + _needLength + 4 + _descriptionLength + 4, _imageUrlLength);

            // The five strings go to DataServer in wire order.
            DataServer.Instance.ScAchievementInfo(_id,
													_name,
													_need,
													_description,
													_imageUrl
                                                    ); // Server
        }

        /// <summary> 
        /// Data:ScRegisterInfo
        /// </summary>
        /// <returns>None</returns>
        private void ScRegisterInfo(Byte[] ba)
        {
            // The payload is one string behind a 4-byte length.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _valueLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _value = UTF8.ByteArrayToString(ba, 4, _valueLength);

            // The string is passed on without parsing.
            DataServer.Instance.ScRegisterInfo(_value); // Server
        }

        /// <summary> 
        /// Data:ScOtherAvatarInfo
        /// </summary>
        /// <returns>None</returns>
        private void ScOtherAvatarInfo(Byte[] ba)
        {
            // A signed int comes first, then a string, an int and another string.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _parentAvatarServerGroupId = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            Buffer.BlockCopy(ba, 4, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _avatarNameLength = (int)BitConverter.ToUInt32(byteArray, 0);
            // The name starts at 8: 4 bytes of group id plus 4 bytes of length.
            String _avatarName = UTF8.ByteArrayToString(ba, 8, _avatarNameLength);
            byteArray = new byte[4];
            // With a 6-byte name, the title int is read from byte 14.
            Buffer.BlockCopy(ba, 8 + _avatarNameLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _currTitle = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            // The invention length follows the title. With a 6-byte name it is at byte 18, and the
            // text starts at 22.
            Buffer.BlockCopy(ba, 8 + _avatarNameLength + 4, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _inventionLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _invention = UTF8.ByteArrayToString(ba, 8 + _avatarNameLength + 4 + 4, _inventionLength);

            // The four fields are passed on in wire order.
            DataServer.Instance.ScOtherAvatarInfo(_parentAvatarServerGroupId,
                                                    _avatarName,
                                                    _currTitle,
                                                    _invention
                                                    ); // Server
        }

        /// <summary> 
        /// Data:ScStoryInfo
        /// </summary>
        /// <returns>None</returns>
        private void ScStoryInfo(Byte[] b)
        {
            // The payload is expanded before reading, and offsets refer to the expanded array.
            byte[] ba = Decompress(b);
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            // Two signed ints take bytes 0 to 7.
            int _librariesStoryId = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            Buffer.BlockCopy(ba, 4, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _contentId = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            Buffer.BlockCopy(ba, 8, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            // The first string length is at byte 8, and its text starts at 12.
            int _returnDateLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _returnDate = UTF8.ByteArrayToString(ba, 12, _returnDateLength);
            byteArray = new byte[4];
            // With a 10-byte date, the badge URL length sits at bytes 22 to 25.
            Buffer.BlockCopy(ba, 12 + _returnDateLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _eventBadgeUrlLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _eventBadgeUrl = UTF8.ByteArrayToString(ba, 12 + _returnDateLength + 4, _eventBadgeUrlLength);
            byteArray = new byte[4];
            // Each later offset adds the previous string length plus another 4-byte prefix.
            Buffer.BlockCopy(ba, 12 + _returnDateLength + 4 + _eventBadgeUrlLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _eventBadgeLinkUrlLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _eventBadgeLinkUrl = UTF8.ByteArrayToString(ba, 12 + _returnDateLength + 4 + _eventBadgeUrlLength + 4, _eventBadgeLinkUrlLength);
            byteArray = new byte[4];
            // The badge text prefix comes after three strings.
            Buffer.BlockCopy(ba, 12 + _returnDateLength + 4 + _eventBadgeUrlLength + 4 + _eventBadgeLinkUrlLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _eventBadgeTextLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _eventBadgeText = UTF8.ByteArrayToString(ba, 12 + _returnDateLength + 4 + _eventBadgeUrlLength + 4 + _eventBadgeLinkUrlLength + 4, _eventBadgeTextLength);
            byteArray = new byte[4];
            // A final signed int follows the fourth string, with no length before it.
            Buffer.BlockCopy(ba, 12 + _returnDateLength + 4 + _eventBadgeUrlLength + 4 + _eventBadgeLinkUrlLength + 4 + _eventBadgeTextLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _eventBadgeLinkUrlWindow = BitConverter.ToInt32(byteArray, 0);

            // The seven fields are passed on in wire order.
            DataServer.Instance.ScStoryInfo(_librariesStoryId,
                                            _contentId,
                                            _returnDate,
                                            _eventBadgeUrl,
                                            _eventBadgeLinkUrl,
                                            _eventBadgeText,
                                            _eventBadgeLinkUrlWindow
                                            ); // Server
        }

        /// <summary> 
        /// Data:ScFriendListInfo
        /// </summary>
        /// <returns>None</returns>
        private void ScFriendListInfo(Byte[] ba)
        {
            // Four strings follow, each behind a 4-byte unsigned length. Their contents are not
            // parsed here.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _summonFriendListLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _summonFriendList = UTF8.ByteArrayToString(ba, 4, _summonFriendListLength);
            byteArray = new byte[4];
            // The second prefix sits right after the first string.
            Buffer.BlockCopy(ba, 4 + _summonFriendListLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _deleteFriendListLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _deleteFriendList = UTF8.ByteArrayToString(ba, 4 + _summonFriendListLength + 4, _deleteFriendListLength);
            byteArray = new byte[4];
            // The third prefix comes after two strings and two prefixes.
            Buffer.BlockCopy(ba, 4 + _summonFriendListLength + 4 + _deleteFriendListLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _comeBackFriendListLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _comeBackFriendList = UTF8.ByteArrayToString(ba, 4 + _summonFriendListLength + 4 + _deleteFriendListLength + 4, _comeBackFriendListLength);
            byteArray = new byte[4];
            // The fourth prefix is located the same way.
            Buffer.BlockCopy(ba, 4 + _summonFriendListLength + 4 + _deleteFriendListLength + 4 + _comeBackFriendListLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _friendListLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _friendList = UTF8.ByteArrayToString(ba, 4 + _summonFriendListLength + 4 + _deleteFriendListLength + 4 + _comeBackFriendListLength + 4, _friendListLength);

            // The four strings are passed on in wire order.
            DataServer.Instance.ScFriendListInfo(_summonFriendList,
                                                    _deleteFriendList,
                                                    _comeBackFriendList,
                                                    _friendList
                                                    ); // Server
        }

        /// <summary> 
        /// Data:ScExistPlayerInfo
        /// </summary>
        /// <returns>None</returns>
        private void ScExistPlayerInfo(Byte[] ba)
        {
            // A string comes first, then two signed ints.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _avatarNameLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _avatarName = UTF8.ByteArrayToString(ba, 4, _avatarNameLength);
            byteArray = new byte[4];
            // With a 6-byte name, the flag int is at bytes 10 to 13.
            Buffer.BlockCopy(ba, 4 + _avatarNameLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _existFlg = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            // The group id follows directly at bytes 14 to 17 for that 6-byte name.
            Buffer.BlockCopy(ba, 4 + _avatarNameLength + 4, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _avatarServerGroupId = BitConverter.ToInt32(byteArray, 0);

            // The three fields are passed on in wire order.
            DataServer.Instance.ScExistPlayerInfo(_avatarName,
                                                    _existFlg,
                                                    _avatarServerGroupId
                                                    ); // Server
        }

        /// <summary> 
        /// Data:ScChannelListInfo
        /// </summary>
        /// <returns>None</returns>
        private void ScChannelListInfo(Byte[] b)
        {
            // The payload is expanded first, then read with the shared-position helpers.
            byte[] ba = Decompress(b);
            int pos = 0;

            // Exactly 19 strings are read. The count is fixed here, not read from the payload.
            // With fewer strings, ReadString runs past the end and Buffer.BlockCopy throws. Extra
            // strings are left unread.
            String[] _channelInfo = new String[19];
            for (int i = 0; i < _channelInfo.Length; i++)
            {
                // Each call moves pos past one prefix and its text.
                _channelInfo[i] = ReadString(ba, ref pos);
            }

            // The array entries go to DataServer as 19 separate arguments in index order.
            DataServer.Instance.ScChannelListInfo(_channelInfo[0],
                                                    _channelInfo[1],
                                                    _channelInfo[2],
                                                    _channelInfo[3],
                                                    _channelInfo[4],
                                                    _channelInfo[5],
                                                    _channelInfo[6],
                                                    _channelInfo[7],
                                                    _channelInfo[8],
                                                    _channelInfo[9],
                                                    _channelInfo[10],
                                                    _channelInfo[11],
                                                    _channelInfo[12],
                                                    _channelInfo[13],
                                                    _channelInfo[14],
                                                    _channelInfo[15],
                                                    _channelInfo[16],
                                                    _channelInfo[17],
                                                    _channelInfo[18]
                                                    ); // Server
        }

        /// <summary> 
        /// Data:ScUpdateRank
        /// </summary>
        /// <returns>None</returns>
        private void ScUpdateRank(Byte[] ba)
        {
            // Unlike most handlers, this one starts with a single byte.
            byte[] byteArray;
            // The kind is read as an unsigned byte, so its range is 0 to 255. A kind sent from -1
            // through the sbyte cast would arrive as 255.
            Int32 _rankKind = (Int32)ba[0];
            byteArray = new byte[4];
            // The rate starts at byte 1, right after the kind byte, with no padding.
            Buffer.BlockCopy(ba, 1, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _rankRate = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            // The point value fills bytes 5 to 8, so the handler reads 9 bytes in all.
            Buffer.BlockCopy(ba, 5, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _rankPoint = BitConverter.ToInt32(byteArray, 0);

            // The three values are passed on in wire order.
            DataServer.Instance.ScUpdateRank(_rankKind,
                                                _rankRate,
                                                _rankPoint
                                                ); // Server
        }

        /// <summary> 
        /// Data:ScAchievementClear
        /// </summary>
        /// <returns>None</returns>
        private void ScAchievementClear(Byte[] ba)
        {
            // Five signed ints sit at offsets 0, 4, 8, 12 and 16, 20 bytes in all.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _result = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            // The second int is at bytes 4 to 7.
            Buffer.BlockCopy(ba, 4, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _parentAchievementServerGroupId = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            // The third int is at bytes 8 to 11.
            Buffer.BlockCopy(ba, 8, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _currAchievement = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            // The fourth int is at bytes 12 to 15.
            Buffer.BlockCopy(ba, 12, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _currenDuelAchievement = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            // The fifth int is at bytes 16 to 19.
            Buffer.BlockCopy(ba, 16, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _currenEventPlayAchievement = BitConverter.ToInt32(byteArray, 0);

            // The five values are passed on in wire order.
            DataServer.Instance.ScAchievementClear(_result,
                                                    _parentAchievementServerGroupId,
                                                    _currAchievement,
                                                    _currenDuelAchievement,
                                                    _currenEventPlayAchievement
                                                    ); // Server
        }

        /// <summary> 
        /// Data:ScAddNewAchievement
        /// </summary>
        /// <returns>None</returns>
        private void ScAddNewAchievement(Byte[] ba)
        {
            // Two signed ints, at bytes 0 and 4.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _parentAchievementServerGroupId = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            // The count is read signed here, not through the unsigned length path.
            Buffer.BlockCopy(ba, 4, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _achievementCnt = BitConverter.ToInt32(byteArray, 0);

            // Both values are passed on in wire order.
            DataServer.Instance.ScAddNewAchievement(_parentAchievementServerGroupId,
                                                    _achievementCnt
                                                    ); // Server
        }

        /// <summary> 
        /// Data:ScDeleteAchievement
        /// </summary>
        /// <returns>None</returns>
        private void ScDeleteAchievement(Byte[] ba)
        {
            // Two signed ints, at bytes 0 and 4.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _result = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            Buffer.BlockCopy(ba, 4, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _parentAchievementServerGroupId = BitConverter.ToInt32(byteArray, 0);

            // Both values are passed on in wire order.
            DataServer.Instance.ScDeleteAchievement(_result,
                                                    _parentAchievementServerGroupId
                                                    ); // Server
        }

        /// <summary> 
        /// Data:ScUpdateAchievementInfo
        /// </summary>
        /// <returns>None</returns>
        private void ScUpdateAchievementInfo(Byte[] ba)
        {
            // Three signed ints, at bytes 0, 4 and 8.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _radioGroup = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            Buffer.BlockCopy(ba, 4, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            // The id sits in the middle, at bytes 4 to 7.
            int _id = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            Buffer.BlockCopy(ba, 8, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _result = BitConverter.ToInt32(byteArray, 0);

            // The three values are passed on in wire order.
            DataServer.Instance.ScUpdateAchievementInfo(_radioGroup,
                                                            _id,
                                                            _result
                                                         ); // Server
        }

        /// <summary> 
        /// Data:ScResultAvatarsList
        /// </summary>
        /// <returns>None</returns>
        private void ScResultAvatarsList(Byte[] ba)
        {
            // The payload is one string behind a 4-byte length.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _avatarsStatusLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _avatarsStatus = UTF8.ByteArrayToString(ba, 4, _avatarsStatusLength);

            // The status string is passed on without parsing.
            DataServer.Instance.ScResultAvatarsList(_avatarsStatus); // Server
        }

        /// <summary> 
        /// Data:ScUpdateAchievementData
        /// </summary>
        /// <returns>None</returns>
        private void ScUpdateAchievementData(Byte[] ba)
        {
            // Three int lists, each a 4-byte count followed by its values, then a prefixed string.
            // With counts 2, 1 and 0, the items sit at 4 and 8, 16, and none. The string length is
            // then at 24 and the text at 28.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _achievementsCompleteLength = (int)BitConverter.ToUInt32(byteArray, 0);
            // The count sizes the array directly. A count of 2^31 or more turns negative through
            // the cast, and creating an array with a negative size throws OverflowException.
            int[] _achievementsComplete = new int[_achievementsCompleteLength];
            // One 4-byte buffer is reused for every item. Each BlockCopy overwrites all four bytes
            // before the reverse, so no bytes carry over from the previous item.
            byteArray = new byte[4];
            for (int i = 0; i < _achievementsCompleteLength; i++)
            {
                // Item i of the first list is at 4 + i*4.
                Buffer.BlockCopy(ba, 4 + i * 4, byteArray, 0, 4);
                if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
                _achievementsComplete[i] = BitConverter.ToInt32(byteArray, 0);
            }
            byteArray = new byte[4];
            // The second count comes after the first count and its items.
            Buffer.BlockCopy(ba, 4 + _achievementsCompleteLength * 4, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _achievementsCurrentDuelLength = (int)BitConverter.ToUInt32(byteArray, 0);
            int[] _achievementsCurrentDuel = new int[_achievementsCurrentDuelLength];
            byteArray = new byte[4];
            for (int i = 0; i < _achievementsCurrentDuelLength; i++)
            {
                // Item offsets skip the first block plus this list's 4-byte count.
                Buffer.BlockCopy(ba, 4 + _achievementsCompleteLength * 4 + 4 + i * 4, byteArray, 0, 4);
                if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
                _achievementsCurrentDuel[i] = BitConverter.ToInt32(byteArray, 0);
            }
            byteArray = new byte[4];
            // The third count follows the second list.
            Buffer.BlockCopy(ba, 4 + _achievementsCompleteLength * 4 + 4 + _achievementsCurrentDuelLength * 4, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _achievementsCurrentEventPlayLength = (int)BitConverter.ToUInt32(byteArray, 0);
            int[] _achievementsCurrentEventPlay = new int[_achievementsCurrentEventPlayLength];
            byteArray = new byte[4];
            for (int i = 0; i < _achievementsCurrentEventPlayLength; i++)
            {
                // Each item offset adds up both earlier blocks and the third list's count.
                Buffer.BlockCopy(ba, 4 + _achievementsCompleteLength * 4 + 4 + _achievementsCurrentDuelLength * 4 + 4 + i * 4, byteArray, 0, 4);
                if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
                _achievementsCurrentEventPlay[i] = BitConverter.ToInt32(byteArray, 0);
            }
            byteArray = new byte[4];
            // The string prefix comes after all three lists and their counts.
            Buffer.BlockCopy(ba, 4 + _achievementsCompleteLength * 4 + 4 + _achievementsCurrentDuelLength * 4 + 4 + _achievementsCurrentEventPlayLength * 4, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _achievementDataLength = (int)BitConverter.ToUInt32(byteArray, 0);
            // The text follows its prefix and is handed over undecoded beyond the UTF8 helper.
            String _achievementData = UTF8.ByteArrayToString(ba, 4 + _achievementsCompleteLength * 4 + 4 + _achievementsCurrentDuelLength * 4 + 4 + _achievementsCurrentEventPlayLength * 4 + 4, _achievementDataLength);

            // The three arrays and the string are passed on in wire order.
            DataServer.Instance.ScUpdateAchievementData(_achievementsComplete,
                                                        _achievementsCurrentDuel,
                                                        _achievementsCurrentEventPlay,
                                                        _achievementData); // Server
        }

        /// <summary> 
        /// Data:ScUpdateAchievementProgress
        /// </summary>
        /// <returns>None</returns>
        private void ScUpdateAchievementProgress(Byte[] ba)
        {
            // A signed int comes first, then one byte, then another int.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _reward_point = BitConverter.ToInt32(byteArray, 0);
            // The mark is a single unsigned byte at offset 4, so its value is 0 to 255.
            int _displayMark = (int)ba[4];
            byteArray = new byte[4];
            // The percent int starts at byte 5, right after the mark. The fields are packed with
            // no alignment.
            Buffer.BlockCopy(ba, 5, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _getPercent = BitConverter.ToInt32(byteArray, 0);

            // The three values are passed on in wire order.
            DataServer.Instance.ScUpdateAchievementProgress(_reward_point,
                                                            _displayMark,
                                                            _getPercent
                                                            ); // Server
        }

        /// <summary> 
        /// Data:ScStoryContent
        /// </summary>
        /// <returns>None</returns>
        private void ScStoryContent(Byte[] b)
        {
            // The payload is expanded before reading, and offsets refer to the expanded array.
            byte[] ba = Decompress(b);
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, 0, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            // A signed id fills bytes 0 to 3.
            int _librariesStoryId = BitConverter.ToInt32(byteArray, 0);
            byteArray = new byte[4];
            Buffer.BlockCopy(ba, 4, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _beforeDetailLength = (int)BitConverter.ToUInt32(byteArray, 0);
            // The first string starts at 8, after the id and its own 4-byte length.
            String _beforeDetail = UTF8.ByteArrayToString(ba, 8, _beforeDetailLength);
            byteArray = new byte[4];
            // With a 20-byte detail, the path length sits at bytes 28 to 31.
            Buffer.BlockCopy(ba, 8 + _beforeDetailLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _returnPathLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _returnPath = UTF8.ByteArrayToString(ba, 8 + _beforeDetailLength + 4, _returnPathLength);
            byteArray = new byte[4];
            // The last prefix comes after two strings and their prefixes.
            Buffer.BlockCopy(ba, 8 + _beforeDetailLength + 4 + _returnPathLength, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            int _afterDetailLength = (int)BitConverter.ToUInt32(byteArray, 0);
            String _afterDetail = UTF8.ByteArrayToString(ba, 8 + _beforeDetailLength + 4 + _returnPathLength + 4, _afterDetailLength);

            // The id and the three strings are passed on in wire order.
            DataServer.Instance.ScStoryContent(_librariesStoryId,
                                                _beforeDetail,
                                                _returnPath,
                                                _afterDetail
                                                ); // Server
        }

        /// <summary> 
        /// Data:ScReloginOk
        /// </summary>
        /// <returns>None</returns>
        private void ScReloginOk(Byte[] ba)
        {

            // The payload is not read. DataServer is only notified.
            DataServer.Instance.ScReloginOk(); // Server
        }
        #endregion

        #region Read Helpers

        // Reads a big-endian 32-bit value and advances the position.
        private static int ReadInt(byte[] ba, ref int pos)
        {
            // Copies 4 bytes starting at pos. If fewer than 4 remain, Buffer.BlockCopy throws
            // ArgumentException and pos is left unchanged.
            byte[] byteArray = new byte[4];
            Buffer.BlockCopy(ba, pos, byteArray, 0, 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(byteArray);
            // pos moves by 4 only after a successful copy, so it always points at the next unread
            // byte.
            pos += 4;
            return BitConverter.ToInt32(byteArray, 0);
        }

        // Reads a length-prefixed list of big-endian 32-bit values.
        private static int[] ReadIntArray(byte[] ba, ref int pos)
        {
            // The count is read through ReadInt, so the values start right after it.
            int length = ReadInt(ba, ref pos);
            // A count of 0 gives an empty array and consumes only 4 bytes. A negative count throws
            // OverflowException when the array is created.
            int[] values = new int[length];
            for (int i = 0; i < length; i++)
            {
                // Each value advances pos by 4, so a list of n values consumes 4 + 4n bytes.
                values[i] = ReadInt(ba, ref pos);
            }
            return values;
        }

        // Reads a length-prefixed UTF-8 string.
        private static String ReadString(byte[] ba, ref int pos)
        {
            // The length is signed, so no unsigned cast is needed, unlike in the inline handlers.
            int length = ReadInt(ba, ref pos);
            // The bytes from pos to pos + length are handed to the UTF8 helper.
            String value = UTF8.ByteArrayToString(ba, pos, length);
            // Starting at 0 with length 3, pos ends at 7: 4 bytes of prefix plus 3 bytes of text.
            pos += length;
            return value;
        }

        #endregion
    }
}
