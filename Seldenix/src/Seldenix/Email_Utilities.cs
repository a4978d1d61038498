/*
 * Text helpers for mail and network strings: address validation, extraction and de-duplication,
 * display-name and domain extraction, IPv4 scanning and reversal, RFC 822 date formatting,
 * SMTP/POP3 log tails and "for" clauses of Received headers. The address functions share a scanner
 * built on char_ok_in_mailaddress. It skips to a character allowed at the start of an address,
 * collects the following run of allowed characters, trims disallowed characters off the end, and
 * then checks where the '@' sits and the shape of the local part and the domain. Addresses come
 * back lowercased.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Text.RegularExpressions;

namespace Seldenix
{
    public class Email_Utilities
    {

        public static bool IsValidEmail(string email)
        {

            Regex reg = new Regex(
            @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$",
            RegexOptions.IgnorePatternWhitespace);

            bool isValid = false;
            if (string.IsNullOrEmpty(email))
            {
                isValid = false;
            }
            else
            {
                isValid = reg.IsMatch(email);
            }
            return isValid;

        }

        public static string ExtractAddressfromEmailString(string instr)
        {
            ArrayList addresses;
            addresses = Parse_Mailaddresses(instr);
            // Returns only the first address the scanner accepts, or "" when it accepts none.
            if (addresses.Count == 0) return "";
            else return ((string)addresses[0]).ToLower();
        }

        public static string ExtractMultipleAddressesfromList(ArrayList adrs)
        {
            string tmpval;
            tmpval = "";

            // Each address is followed by a space, so two entries give "a b " (with a trailing
            // space), and an empty list gives "".
            foreach (string tmpadr in adrs)
                tmpval = tmpval + tmpadr + " ";

            return tmpval;
        }

        public static ArrayList Make_Emails_Unique_in_a_list(ArrayList adrs_in)
        {
            ArrayList saved;
            saved = new ArrayList();

            foreach (string curritem in adrs_in)
            {
                string itemtocheck;
                itemtocheck = curritem.ToLower();

                bool found;
                found = false;
                foreach (string adr in saved)
                    if (itemtocheck == adr)
                    {
                        found = true;
                        break;
                    }

                if (found == false) saved.Add(itemtocheck);
            }

            return saved;
        }

        public static string ExtractMultipleAddressesfromEmailString(string instr)
        {
            string tmpval;
            ArrayList addresses;
            addresses = Parse_Mailaddresses(instr);

            tmpval = "";
            foreach (string tmpadr in addresses)
                tmpval = tmpval + tmpadr + " ";
            return tmpval;
        }

        /// <summary>
        /// Checks a character that is not at the start of an address; that uses the looser rule.
        /// </summary>
        public static bool char_ok_in_mailaddress(char achar)
        {
            // according to RFC 822
            return char_ok_in_mailaddress(achar, false);
        }


        /// <summary>
        /// Only printable ASCII passes the first two tests: anything at or below space (control
        /// characters and space) and anything above '~' is rejected. The listed delimiters are then
        /// rejected in any position. When firstchar is true, symbols such as ! # $ % &amp; ' * + /
        /// = ~ are also refused. The parsers use this stricter rule for the last character of a
        /// token as well as for the first. Letters, digits, '.', '-', '_' and '@' pass in both
        /// modes.
        /// </summary>
        public static bool char_ok_in_mailaddress(char achar, bool firstchar)
        {
            if (achar <= ' ') return false;
            if (achar > '~') return false;
            switch (achar)
            {
                case ' ':
                case '"':
                case '(':
                case ')':
                case ',':
                case ':':
                case ';':
                case '<':
                case '>':
                case '?':
                case '[':
                case ']':
                case '\\':
                case '|':
                    {
                        return false;
                    }
                default:
                    {
                        if (firstchar == true)
                        {
                            switch (achar)
                            {
                                case '!':
                                case '#':
                                case '$':
                                case '%':
                                case '&':
                                case '\'':
                                case '*':
                                case '+':
                                case '/':
                                case '=':
                                case '?':
                                case '~':
                                    {
                                        return false;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }
                        }
                        break;
                    }
            }

            return true;
        }

        public static string ExtractDisplaynamefromEmailString(string instr)
        {
            // something like: "My name" <address>
            if (instr.IndexOf("\"") < 0) return "";
            string resultstr;

            resultstr = instr.Substring(instr.IndexOf("\"") + 1);
            if (resultstr.IndexOf("\"") < 0) return "";
            resultstr = resultstr.Substring(0, resultstr.IndexOf("\""));
            return resultstr;
        }

        public static List<string> Parse_Mailaddresses_to_List(string instr)
        {
            ArrayList address_listarray;
            List<string> rlist;

            address_listarray = Parse_Mailaddresses(instr);
            rlist = new List<string>();
            foreach (string tmpaddress in address_listarray)
            {
                rlist.Add(tmpaddress);
            }

            return rlist;
        }

        public static ArrayList Parse_Mailaddresses(string instr)
        {
            ArrayList rarr = new ArrayList();
            string tmpstr;
            string tmpaddress;

            tmpstr = instr;

            // we will not preserve the case here, letters will be lowercased.

            tmpstr = tmpstr.ToLower();

            while (tmpstr.Length > 0)
            {
                tmpaddress = "";

                // Skips characters that cannot begin an address, such as '<' or a quote before the
                // address.
                while (tmpstr.Length > 0)
                    if (char_ok_in_mailaddress(tmpstr[0], true)) break;
                    else tmpstr = tmpstr.Substring(1);

                while (tmpstr.Length > 0)
                    if (char_ok_in_mailaddress(tmpstr[0]))
                    {
                        tmpaddress = tmpaddress + tmpstr[0].ToString();
                        tmpstr = tmpstr.Substring(1);
                    }
                    else break;

                while (tmpaddress.Length > 0)
                    if (char_ok_in_mailaddress(tmpaddress.Substring(tmpaddress.Length - 1)[0], true)) break;
                    else tmpaddress = tmpaddress.Substring(0, tmpaddress.Length - 1);

                tmpaddress = tmpaddress.ToLower();

                // The '@' must be neither the first nor the last character, which guarantees a
                // non-empty local part and a non-empty domain.
                if (
                    (
                      tmpaddress.IndexOf("@", 0) > 0
                      )
                      &&
                      tmpaddress.IndexOf("@", 0) < tmpaddress.Length - 1
                      )
                {
                    string domain;
                    domain = tmpaddress.Substring(tmpaddress.IndexOf("@", 0) + 1);
                    // The domain must contain no second '@' and a dot that is not its first
                    // character, and it must not start or end with '_', '-' or '.'.
                    if (
                      domain.IndexOf("@", 0) < 0
                      &&
                       (domain.IndexOf(".", 0) > 0)

                       &&
                       (domain.Substring(0, 1) != "_")
                       &&
                       (domain.Substring(domain.Length - 1) != "_")
                       &&
                       (domain.Substring(0, 1) != "-")
                       &&
                       (domain.Substring(domain.Length - 1) != "-")
                       &&
                       (domain.Substring(0, 1) != ".")
                       &&
                       (domain.Substring(domain.Length - 1) != ".")
                      )
                    {
                        string user;
                        user = tmpaddress.Substring(0, tmpaddress.IndexOf("@", 0));
                        // The local part must not start with '-' or '.' and must not end with '.'.
                        if (
                            (user.Length >= 1)
                            &&
                            (user.Substring(0, 1) != "-")
                            &&
                            (user.Substring(0, 1) != ".")
                            &&
                            (user.Substring(user.Length - 1) != ".")
                            )
                        {
                            rarr.Add(tmpaddress);

                        }
                    };
                }
            }

            return rarr;
        }

        public static bool Parse_Mailaddress(string instr, out string fulladdress, out string localpart, out string domainpart)
        {
            string tmpstr;
            string tmpaddress;

            tmpstr = instr;

            // we will not preserve the case here, letters will be lowercased.

            tmpstr = tmpstr.ToLower();

            fulladdress = "";
            localpart = "";
            domainpart = "";
            tmpaddress = "";

            while (tmpstr.Length > 0)
                if (char_ok_in_mailaddress(tmpstr[0], true)) break;
                else tmpstr = tmpstr.Substring(1);

            while (tmpstr.Length > 0)
                if (char_ok_in_mailaddress(tmpstr[0]))
                {
                    tmpaddress = tmpaddress + tmpstr[0].ToString();
                    tmpstr = tmpstr.Substring(1);
                }
                else break;

            while (tmpaddress.Length > 0)
                if (char_ok_in_mailaddress(tmpaddress.Substring(tmpaddress.Length - 1)[0], true)) break;
                else tmpaddress = tmpaddress.Substring(0, tmpaddress.Length - 1);
            tmpaddress = tmpaddress.ToLower();

            if (
                (
                  tmpaddress.IndexOf("@", 0) > 0
                  )
                  &&
                  tmpaddress.IndexOf("@", 0) < tmpaddress.Length - 1
                  )
            {
                string domain;
                domain = tmpaddress.Substring(tmpaddress.IndexOf("@", 0) + 1);
                if (
                  domain.IndexOf("@", 0) >= 0
                  )
                    return false;

                if (domain.IndexOf(".", 0) <= 0)
                    return false;

                if (domain.Substring(0, 1) == "_") return false;
                if (domain.Substring(domain.Length - 1) == "_") return false;
                if (domain.Substring(0, 1) == "-") return false;
                if (domain.Substring(domain.Length - 1) == "-") return false;
                if (domain.Substring(0, 1) == ".") return false;
                if (domain.Substring(domain.Length - 1) == ".") return false;

                string user;
                user = tmpaddress.Substring(0, tmpaddress.IndexOf("@", 0));
                if (user.Length >= 1)
                {
                    if (user.Substring(user.Length - 1) == "_")
                        return false;

                    if (user.Substring(0, 1) == "-")
                        return false;

                    if (user.Substring(0, 1) == ".")
                        return false;

                    if (user.Substring(user.Length - 1) == ".")
                        return false;

                    fulladdress = tmpaddress;
                    localpart = user;
                    domainpart = domain;
                    return true;

                }
            }
            return false;
        }

        public static string ExtractDomain(string in_address)
        {
            string fulladdress;
            string localpart;
            string domainpart;

            // Returns the domain part, lowercased, of the first token, or "" when that token is
            // not a valid address.
            if ((Parse_Mailaddress(in_address, out fulladdress, out localpart, out domainpart)) == false)
                return "";

            return domainpart;
        }


        /// <summary>
        /// Takes the leading run of allowed characters without skipping anything first. For
        /// example, "mail.example.com&gt;rest" checks "mail.example.com" and returns true. An empty
        /// run fails the dot test before any Substring call. istr is only reassigned locally, so
        /// the caller's string is unchanged.
        /// </summary>
        public static bool is_a_domain(string istr)
        {
            // look whether the beginning of istr is a domain. this could be used to determine when the sender-address appears in the smtp conversation (if need be)

            string tmpaddress = "";

            while (istr.Length > 0)
                if (char_ok_in_mailaddress(istr[0]))
                {
                    tmpaddress = tmpaddress + istr[0].ToString();
                    istr = istr.Substring(1);
                }
                else break;

            if (tmpaddress.IndexOf("@", 0) >= 0) return false;

            string domain;
            domain = tmpaddress;

            if (domain.IndexOf(".", 0) <= 0) return false;
            if (domain.Substring(0, 1) == "_") return false;
            if (domain.Substring(domain.Length - 1) == "_") return false;
            if (domain.Substring(0, 1) == "-") return false;
            if (domain.Substring(domain.Length - 1) == "-") return false;
            if (domain.Substring(0, 1) == ".") return false;
            if (domain.Substring(domain.Length - 1) == ".") return false;

            return true;

        }


        /// <summary>
        /// Same last-line extraction as get_smtp_answer_from_mailman, but it takes plain strings.
        /// It returns the given LastSmtpStatus text unchanged when the log is too short, with no
        /// "[no connection]" mapping.
        /// </summary>
        public static string Chilkat_extract_Serverresponse_from_SMTP_Sessionlog(string Sessionlog, string LastSmtpStatus)
        {
            string tmpchars;
            tmpchars = Sessionlog.Trim();

            if (tmpchars.Length > 2)
            {
                tmpchars = tmpchars.Replace("<CRLF>", "\r\n");
                // cut off last CRLF
                if (tmpchars.Substring(tmpchars.Length - 2, 2) == "\r\n") tmpchars = tmpchars.Substring(0, tmpchars.Length - 2);
                while ((tmpchars.IndexOf("\r\n") >= 0) && (tmpchars.Length > 1))
                    tmpchars = tmpchars.Substring(1);
                if ((tmpchars.Length > 1) && (tmpchars.Substring(0, 1) == "\n")) tmpchars = tmpchars.Substring(1);
            }
            else tmpchars = LastSmtpStatus;

            return tmpchars;

        }

        /// <summary>
        /// Works on real CRLF line breaks, with no "&lt;CRLF&gt;" markers to replace, and keeps
        /// only the last line. One leading '&lt;' is also removed. A trimmed log of two characters
        /// or fewer is returned as it is.
        /// </summary>
        public static string Chilkat_extract_Serverresponse_from_POP3_Sessionlog(string Sessionlog)
        {
            string tmpchars;
            tmpchars = Sessionlog.Trim();

            if (tmpchars.Length > 2)
            {

                if (tmpchars.Substring(tmpchars.Length - 2, 2) == "\r\n") tmpchars = tmpchars.Substring(0, tmpchars.Length - 2);
                while ((tmpchars.IndexOf("\r\n") >= 0) && (tmpchars.Length > 1))
                    tmpchars = tmpchars.Substring(1);
                if ((tmpchars.Length > 1) && (tmpchars.Substring(0, 1) == "\n")) tmpchars = tmpchars.Substring(1);

                if (tmpchars.IndexOf("<") == 0) tmpchars = tmpchars.Substring(1);

            }

            return tmpchars;

        }


        public static ArrayList Parse_IPs(string instr)
        {
            ArrayList rarr = new ArrayList();
            string tmpstr;
            string tmpip;

            tmpstr = instr;

            tmpstr = tmpstr.ToLower();

            while (tmpstr.Length > 0)
            {
                tmpip = "";

                // Skips to the next digit or dot; each outer pass therefore consumes at least one
                // character, which ends the loop.
                while (tmpstr.Length > 0)
                    if (char_ok_in_ip(tmpstr[0])) break;
                    else tmpstr = tmpstr.Substring(1);

                while (tmpstr.Length > 0)
                    if (char_ok_in_ip(tmpstr[0]))
                    {
                        tmpip = tmpip + tmpstr[0].ToString();
                        tmpstr = tmpstr.Substring(1);
                    }
                    else break;

                tmpip = tmpip.ToLower();

                string rest = tmpip;
                string octet1;
                string octet2;
                string octet3;
                string octet4;
                if (rest.IndexOf(".") > 0)
                {
                    octet1 = rest.Substring(0, rest.IndexOf("."));
                    if (octet1.Length >= 1)
                    {
                        rest = rest.Substring(octet1.Length + 1);

                        if (rest.IndexOf(".") > 0)
                        {
                            octet2 = rest.Substring(0, rest.IndexOf("."));
                            if (octet2.Length >= 1)
                            {
                                rest = rest.Substring(octet2.Length + 1);

                                if (rest.IndexOf(".") > 0)
                                {
                                    octet3 = rest.Substring(0, rest.IndexOf("."));
                                    if (octet3.Length >= 1)
                                    {
                                        rest = rest.Substring(octet3.Length + 1);
                                        octet4 = rest;

                                        if ((octet4.IndexOf(".") < 0)
                                            && octet4.Length >= 1)
                                        {
                                            if (String_to_Int32_or_zero(octet1) >= 0 && String_to_Int32_or_zero(octet1) <= 255 &&
                                               String_to_Int32_or_zero(octet2) >= 0 && String_to_Int32_or_zero(octet2) <= 255 &&
                                               String_to_Int32_or_zero(octet3) >= 0 && String_to_Int32_or_zero(octet3) <= 255 &&
                                               String_to_Int32_or_zero(octet4) >= 0 && String_to_Int32_or_zero(octet4) <= 255)
                                                rarr.Add(tmpip);
                                        }
                                    }
                                }

                            }
                        }
                    }

                }
            }

            return rarr;
        }
        public static Int32 String_to_Int32_or_zero(string instr)
        {
            Int32 tmpinteger = 0;
            int.TryParse(instr, out tmpinteger);
            return tmpinteger;
        }
        public static bool char_ok_in_ip(char achar)
        {
            if (achar >= '0' && achar <= '9') return true;
            if (achar == '.') return true;
            return false;
        }

        public static string ExtractIP(string instr)
        {
            ArrayList addresses;
            addresses = Parse_IPs(instr);
            if (addresses.Count > 0) return (string)addresses[0];
            else return "";
        }

        /// <summary>
        /// The offset comes from the local time zone at dt, with the hours signed and zero-padded,
        /// and the minutes taken as an absolute value. For example, -5:30 gives "-0530" and +1:00
        /// gives "+0100". The invariant culture keeps the day and month names in English whatever
        /// the machine's locale is.
        /// </summary>
        public static string GetRFC822Date(DateTime dt)
        {
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(dt);
            int offsetHours = offset.Hours;
            string offsetHoursString = "+" + offsetHours.ToString().PadLeft(2, '0');
            if (offsetHours < 0)
            {
                int positive_offsetHours = offsetHours * -1;
                offsetHoursString = "-" + positive_offsetHours.ToString().PadLeft(2, '0');
            }
            return dt.ToString("ddd, dd MMM yyyy HH:mm:ss " + offsetHoursString + Math.Abs(offset.Minutes).ToString("00"), System.Globalization.CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// Splits on space, tab, parentheses, brackets and colon. After a token equal to "for", the
        /// addresses found in each following token are appended, until one of the sender-style
        /// keywords switches appending off. The keyword matches are exact and case-sensitive, so
        /// "FOR" does not turn appending on.
        /// </summary>
        public static string parse_received_for(string parsestr)
        {
            string resultstr;
            string tmps;
            resultstr = "";

            string tmp;
            tmp = "";

            tmps = parsestr;
            bool appenditems;
            appenditems = false;

            while (tmps.Length > 0)
            {
                tmp = "";

                while ((tmps.Length > 0) && ((tmps.Substring(0, 1) != " ") && (tmps.Substring(0, 1) != "\t") && (tmps.Substring(0, 1) != "(") && (tmps.Substring(0, 1) != ")") && (tmps.Substring(0, 1) != "[") && (tmps.Substring(0, 1) != "]") && (tmps.Substring(0, 1) != ":")))
                {
                    tmp = tmp + tmps.Substring(0, 1);
                    tmps = tmps.Substring(1);
                }

                if (tmp == "for") appenditems = true;

                if (tmp == "envelope-sender") appenditems = false;
                if (tmp == "envelope-from") appenditems = false;
                if (tmp == "sender") appenditems = false;
                if (tmp == "smtp-auth") appenditems = false;
                if (tmp == "env-from") appenditems = false;

                string tmpaddress;
                tmpaddress = "";
                // tmpaddress always ends with a space, so it is never "". Every token read while
                // appending therefore adds at least spaces, and the result is space-separated and
                // may contain runs of spaces.
                tmpaddress = tmpaddress + Email_Utilities.ExtractMultipleAddressesfromEmailString(tmp) + " ";
                if ((tmpaddress != "") && (appenditems == true))
                    resultstr = resultstr + tmpaddress + " ";

                while ((tmps.Length > 0) && ((tmps.Substring(0, 1) == " ") || (tmps.Substring(0, 1) == "\t") || (tmps.Substring(0, 1) == "(") || (tmps.Substring(0, 1) == ")") || (tmps.Substring(0, 1) == "[") || (tmps.Substring(0, 1) == "]") || (tmps.Substring(0, 1) == ":")))
                {
                    tmps = tmps.Substring(1);
                }

            }

            return resultstr;
        }


        public static string Reverse_IP(string ipstr)
        {

            string tmpstr;
            tmpstr = ipstr;

            if (tmpstr.IndexOf(".", 0) <= 0) return "";
            string octet1;
            octet1 = tmpstr.Substring(0, tmpstr.IndexOf(".", 0));
            if (octet1.Length < 1) return "";

            tmpstr = tmpstr.Substring(octet1.Length + 1);
            if (tmpstr.IndexOf(".", 0) <= 0) return "";
            string octet2;
            octet2 = tmpstr.Substring(0, tmpstr.IndexOf(".", 0));
            if (octet2.Length < 1) return "";

            tmpstr = tmpstr.Substring(octet2.Length + 1);
            if (tmpstr.IndexOf(".", 0) <= 0) return "";
            string octet3;
            octet3 = tmpstr.Substring(0, tmpstr.IndexOf(".", 0));
            if (octet3.Length < 1) return "";

            string octet4;
            octet4 = tmpstr.Substring(octet3.Length + 1);

            return octet4 + "." + octet3 + "." + octet2 + "." + octet1;


        }

    }
}
