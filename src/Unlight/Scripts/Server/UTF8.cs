/*
 * Converts between strings and UTF-8 bytes for messages; a null string becomes an empty array, and
 * ByteArrayToString decodes only count bytes from offset.
 */
using System.Text;

namespace Unlight.Network
{
    /// <summary>
    /// 通信用の文字列とバイト配列の変換
    /// </summary>
    public static class UTF8
    {
        public static byte[] StringToByteArray(string s)
        {
            return Encoding.UTF8.GetBytes(s ?? string.Empty);
        }

        public static string ByteArrayToString(byte[] data, int offset, int count)
        {
            return Encoding.UTF8.GetString(data, offset, count);
        }
    }
}
