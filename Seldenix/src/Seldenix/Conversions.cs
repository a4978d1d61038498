/*
 * Two wrappers around int.TryParse: one reports whether a string parses as a 32-bit integer, and
 * the other returns the parsed value or 0 when parsing fails.
 */
using System;

namespace Seldenix
{
    class Conversions
    {
        public static bool String_Int32_is_convertable(string instr)
        {
            int tmpinteger = 0;
            return int.TryParse(instr, out tmpinteger);
        }
        public static Int32 String_to_Int32_or_zero(string instr)
        {
            Int32 tmpinteger = 0;
            int.TryParse(instr, out tmpinteger);
            return tmpinteger;
        }
    }
}
