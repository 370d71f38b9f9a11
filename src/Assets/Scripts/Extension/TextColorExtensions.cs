/*
 * Adds a string extension that wraps text in a rich-text red color tag, e.g. "a" becomes
 * <color=red>a</color>.
 */
namespace TextColor.Extensions
{
    /// <summary>
    /// リッチテキストの色付け
    /// </summary>
    public static class StringColorExtensions
    {
        public static string Red(this string s)
        {
            return "<color=red>" + s + "</color>";
        }
    }
}
