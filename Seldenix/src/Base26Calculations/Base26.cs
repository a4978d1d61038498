/*
 * Keeps a signed whole number as a string of base-26 letters, with A standing for 0 up to Z for
 * 25, plus a separate sign flag, and supplies arithmetic, ordering and equality on it. Every
 * constructor and every digit-level result passes through Normalize, which keeps the digit string
 * uppercase, letter-only and free of leading A's. The comparison operator depends on that to rank
 * values by length first. Addition and subtraction first reduce negative or mixed signs to
 * operations on magnitudes, calling each other and the comparison operator. Only then do they run
 * a right-to-left digit loop with carry or borrow.
 */
using System;

namespace Base26Calculations
    {
    public class Base26
        {
        /// <summary>
        /// After Normalize it has no leading A unless it is just "A", the zero value.
        /// </summary>
        private string value;            // digits A..Z, A = 0
        /// <summary>
        /// True means the number is the negation of value; keeping it apart from the digits lets
        /// the digit loops work on magnitudes.
        /// </summary>
        private bool sign_negative;
        /// <summary>
        /// Shared by all instances and created on the first call to Random, so successive calls
        /// draw from one sequence.
        /// </summary>
        private static System.Random autoRand;

        /// <summary>
        /// Zero: the single digit A with a positive sign.
        /// </summary>
        public Base26()
            {
            value = "A";
            sign_negative = false;
            Normalize();
            }

        /// <summary>
        /// A leading minus is removed and recorded as the sign only when more text follows it; for
        /// example "-cb" gives a negative sign and, after Normalize, digits CB.
        /// </summary>
        public Base26( string newval)
            {
            if ( newval == null)
                {
                value = "NULL";
                sign_negative = false;
                }
            else if ( newval.Length > 1 && newval.Substring( 0, 1) == "-")
                {
                value = newval.Substring( 1);
                sign_negative = true;
                }
            else
                {
                value = newval;
                sign_negative = false;
                }

            Normalize();
            }

        /// <summary>
        /// Operands are never changed: each sign-flipping branch works on copies made through
        /// ToString and the string constructor, which rebuilds both sign and digits. Mixed signs
        /// become a subtraction of magnitudes, two negatives become a negated sum, and two
        /// non-negatives reach the digit loop.
        /// </summary>
        public static Base26 operator +( Base26 first, Base26 second)
            {
            Base26 result;

            if ( first.sign_negative && second.sign_negative)
                {
                // -a + -b = -(a + b)
                Base26 first_abs = new Base26( first.ToString());
                first_abs.changesign();
                Base26 second_abs = new Base26( second.ToString());
                second_abs.changesign();
                result = first_abs + second_abs;
                result.changesign();
                }
            else if ( first.sign_negative && !second.sign_negative)
                {
                // -a + b = b - a
                Base26 first_abs = new Base26( first.ToString());
                first_abs.changesign();
                result = second - first_abs;
                }
            else if ( !first.sign_negative && second.sign_negative)
                {
                // a + -b = a - b
                Base26 second_abs = new Base26( second.ToString());
                second_abs.changesign();
                result = first - second_abs;
                }
            else
                {
                string digits = "";
                int carry = 0;
                int length = first.value.Length;
                if ( second.value.Length > length) length = second.value.Length;

                // Digits are taken from the right end of each string, and a string that has run
                // out supplies 0. Example "BC" + "BBB": C+B = 3 gives D, B+B = 2 gives C, then 0+B
                // gives B, so the result is "BCD".
                for ( int pos = 0; pos < length; pos++)
                    {
                    int first_digit = 0;
                    if ( pos < first.value.Length) first_digit = first.value[ first.value.Length - 1 - pos] - 'A';
                    int second_digit = 0;
                    if ( pos < second.value.Length) second_digit = second.value[ second.value.Length - 1 - pos] - 'A';

                    int sum = first_digit + second_digit + carry;
                    carry = 0;
                    // A column sum is at most 25 + 25 + 1 = 51, so one subtraction of 26 and a
                    // carry of 1 are enough.
                    if ( sum > 25)
                        {
                        carry = 1;
                        sum -= 26;
                        }
                    digits = ((char)( 'A' + sum)).ToString() + digits;
                    }

                // A carry out of the top column adds a new digit B (value 1): "Z" + "B" is 26,
                // written "BA".
                if ( carry > 0) digits = ((char)( 'A' + carry)).ToString() + digits;

                result = new Base26( digits);
                result.Normalize();
                }

            return result;
            }

        /// <summary>
        /// As with addition, operands are copied before any sign change. Cases with a negative
        /// operand are rewritten as sums or negated differences of magnitudes. When both are
        /// non-negative and second is larger, the operands are swapped and the result negated, so
        /// the digit loop only runs with first &gt;= second.
        /// </summary>
        public static Base26 operator -( Base26 first, Base26 second)
            {
            Base26 result;

            if ( first.sign_negative && second.sign_negative)
                {
                // -a - -b = -(a - b)
                Base26 first_abs = new Base26( first.ToString());
                first_abs.changesign();
                Base26 second_abs = new Base26( second.ToString());
                second_abs.changesign();
                result = first_abs - second_abs;
                // Equal numbers give zero, which stays positive.
                if ( result.value != "A") result.changesign();
                }
            else if ( first.sign_negative && !second.sign_negative)
                {
                // -a - b = -(a + b)
                Base26 first_abs = new Base26( first.ToString());
                first_abs.changesign();
                result = first_abs + second;
                result.changesign();
                }
            else if ( !first.sign_negative && second.sign_negative)
                {
                // a - -b = a + b
                Base26 second_abs = new Base26( second.ToString());
                second_abs.changesign();
                result = first + second_abs;
                }
            else if ( second > first)
                {
                result = second - first;
                result.changesign();
                }
            else
                {
                string digits = "";
                int borrow = 0;
                int length = first.value.Length;
                if ( second.value.Length > length) length = second.value.Length;

                // Borrow subtraction from the rightmost digit. Example "BA" (26) minus "B" (1): 0
                // - 1 borrows and gives Z, then 1 - 0 - 1 = 0 gives A, so digits "AZ" normalize to
                // "Z" (25).
                for ( int pos = 0; pos < length; pos++)
                    {
                    int first_digit = 0;
                    if ( pos < first.value.Length) first_digit = first.value[ first.value.Length - 1 - pos] - 'A';
                    int second_digit = 0;
                    if ( pos < second.value.Length) second_digit = second.value[ second.value.Length - 1 - pos] - 'A';

                    int difference = first_digit - second_digit - borrow;
                    borrow = 0;
                    if ( difference < 0)
                        {
                        borrow = 1;
                        difference += 26;
                        }
                    digits = ((char)( 'A' + difference)).ToString() + digits;
                    }

                if ( borrow > 0) digits = ((char)( 'A' + borrow)).ToString() + digits;

                // The constructor strips the leading A's that appear when higher digits cancel.
                result = new Base26( digits);
                result.Normalize();
                }

            return result;
            }

        // Uppercase, digits 0..9 become A..J, anything else becomes A, strip leading zeroes (A)
        public void Normalize()
            {
            // Uppercasing first lets lowercase letters pass the A..Z test below, so "abc" is read
            // as ABC.
            value = value.ToUpper();
            value = value.Trim();

            string normalized = "";
            for ( int pos = 0; pos < value.Length; pos++)
                {
                char digit = value[ pos];
                // Each character maps to exactly one digit, so this loop never changes the length;
                // for example "2x5" becomes C, X, F = "CXF".
                if (( digit == '-' && pos == 0) || ( digit >= 'A' && digit <= 'Z'))
                    normalized += digit.ToString();
                else if ( digit >= '0' && digit <= '9')
                    normalized += ((char)( digit - '0' + 'A')).ToString();
                else
                    normalized += "A";
                }
            value = normalized;

            // The Length > 1 test keeps a lone "A", so zero stays one digit: "AAB" becomes "B" and
            // "AAA" becomes "A".
            while ( value.Length > 1 && value.Substring( 0, 1) == "A")
                value = value.Substring( 1);

            // Empty input, including the result of Random(0), ends here as zero.
            if ( value == "") value = "A";
            }

        /// <summary>
        /// Defined through &gt; with the operands swapped, so both share one ordering; equal values
        /// give false either way.
        /// </summary>
        public static bool operator <( Base26 first, Base26 second)
            {
            return second > first;
            }

        /// <summary>
        /// Signs decide first. For two non-negatives the normalized form means a longer digit
        /// string is the larger number. Equal lengths are settled by the first differing letter,
        /// because A..Z are consecutive character codes. Equal values return false.
        /// </summary>
        public static bool operator >( Base26 first, Base26 second)
            {
            if ( !first.sign_negative && second.sign_negative) return true;
            if ( first.sign_negative && !second.sign_negative) return false;
            // Between two negatives the one with the smaller magnitude is the greater.
            if ( first.sign_negative && second.sign_negative) return new Base26( second.value) > new Base26( first.value);

            if ( first.value.Length > second.value.Length) return true;
            if ( first.value.Length < second.value.Length) return false;

            // Lengths are equal at this point, so comparing letters compares the values.
            for ( int pos = 0; pos < first.value.Length; pos++)
                {
                if ( first.value[ pos] > second.value[ pos]) return true;
                if ( first.value[ pos] < second.value[ pos]) return false;
                }

            return false;
            }

        /// <summary>
        /// Flips the sign in place without touching the digits; on zero this gives "-A", which ==
        /// treats as different from "A".
        /// </summary>
        public void changesign()
            {
            sign_negative = !sign_negative;
            }

        public bool is_negative()
            {
            return sign_negative;
            }

        /// <summary>
        /// Builds nr_of_digits random letters and clears the sign. Normalize then drops leading
        /// A's, so the result can be shorter than requested.
        /// </summary>
        public void Random( int nr_of_digits)
            {
            if ( autoRand == null) autoRand = new System.Random();

            sign_negative = false;
            value = "";
            for ( int pos = 0; pos < nr_of_digits; pos++)
                value += ((char)( 'A' + (int)( autoRand.NextDouble() * 26d))).ToString();

            Normalize();
            }

        /// <summary>
        /// Gives the same text as ToString, minus sign included.
        /// </summary>
        public static explicit operator string( Base26 from)
            {
            return from.ToString();
            }

        public override string ToString()
            {
            if ( sign_negative) return "-" + value;
            return value;
            }

        /// <summary>
        /// Compares the stored digit string and sign directly. Because both sides are normalized,
        /// values built from "0a3" and "D" both hold "D" and compare equal.
        /// </summary>
        public static bool operator ==( Base26 first, Base26 second)
            {
            return first.value == second.value && first.sign_negative == second.sign_negative;
            }

        public static bool operator !=( Base26 first, Base26 second)
            {
            return !( first == second);
            }

        /// <summary>
        /// Returns false for null or for any object that is not a Base26; otherwise it uses ==.
        /// </summary>
        public override bool Equals( object other)
            {
            return other is Base26 && this == ( other as Base26);
            }

        /// <summary>
        /// Sums the character codes of the digits and negates the total for a negative sign, so
        /// values that == calls equal get equal hashes. Example "BC": 66 + 67 = 133, the same as
        /// "CB".
        /// </summary>
        public override int GetHashCode()
            {
            int hash = 0;
            for ( int pos = 0; pos < value.Length; pos++)
                hash += value[ pos];

            if ( sign_negative) hash = -hash;
            return hash;
            }

        /// <summary>
        /// Runs addition on fixed inputs and then on random ones; the sums are kept only in locals.
        /// </summary>
        public void Testcode()
            {
            Base26 first = new Base26( "abc");
            Base26 second = new Base26( "bbb");
            Base26 sum = first + second;

            first = new Base26( "UCXVDBNG");
            second = new Base26( "BZCYXUY");
            sum = first + second;

            first.Random( 8);
            second.Random( 7);
            sum = first + second;
            }
        }
    }
