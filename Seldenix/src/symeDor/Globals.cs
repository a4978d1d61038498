/*
 * Wraps WebUtility HTML encoding and decoding for element text in symeDor files.
 */
using System.Net;

namespace symeDor
{
    public class Globals
    {
        public static string HtmlEncode(string Value) { return WebUtility.HtmlEncode( Value); }
        public static string HtmlDecode(string elementstr) { return WebUtility.HtmlDecode( elementstr); }

    }
}
