/*
 * Represents an inclusive IPv4 address range and converts addresses to and from 32-bit numbers so
 * ranges can be compared. Lists of ranges can be checked for membership and stored in a symeDor
 * profile section as a count plus numbered start and end keys, which Load_IPranges_from_XML reads
 * back in the same layout.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Base26Calculations;
namespace Seldenix
{
    public class cIPrange
    {
        public IPAddress startIP;
        public IPAddress endIP;

        public cIPrange()
        {
            startIP = IPAddress.Parse("0.0.0.0");
            endIP = IPAddress.Parse("0.0.0.0");
        }
        /// <summary>
        /// Parses text of the form "from - to", split at the first '-', with each side trimmed.
        /// Without a '-' after the first character, both ends stay 0.0.0.0. IPAddress.Parse throws
        /// FormatException on unparsable text.
        /// </summary>
        public cIPrange(string fromtostr)
        {
            startIP = IPAddress.Parse("0.0.0.0");
            endIP = IPAddress.Parse("0.0.0.0");

            if (fromtostr.IndexOf("-") > 0)
            {
                startIP = IPAddress.Parse(fromtostr.Substring(0, fromtostr.IndexOf("-")).Trim());
                endIP = IPAddress.Parse(fromtostr.Substring(fromtostr.IndexOf("-") + 1).Trim());
            }

        }


        public long IP_to_long(IPAddress ip)
        {
            byte[] bytes = ip.GetAddressBytes();

            // flip big-endian(network order) to little-endian
            long i0 = bytes[0];
            long i1 = bytes[1];
            long i2 = bytes[2];
            long i3 = bytes[3];

            return (((i0 * 256) + i1) * 256 + i2) * 256 + i3;
        }

        public static string long_to_IPstr(long longIP)
        {
            string ip = string.Empty;
            for (int i = 0; i < 4; i++)
            {
                int octet = (int)(longIP / Math.Pow(256, (3 - i)));
                longIP = longIP - (long)(octet * Math.Pow(256, (3 - i)));
                if (i == 0)
                    ip = octet.ToString();
                else
                    ip = ip + "." + octet.ToString();
            }
            return ip;
        }

        public static long IPstr_to_long(string ip)
        {
            string[] arrayIP;
            double intIP = 0;
            try
            {
                if (!string.IsNullOrEmpty(ip))
                {
                    arrayIP = ip.Split('.');
                    for (int i = arrayIP.Length - 1; i >= 0; i--)
                        intIP += int.Parse(arrayIP[i]) % 256 * Math.Pow(256, (3 - i));
                }
            }
            catch
            {
                intIP = 0;
            }
            return (long)intIP;
        }
   
        public bool includes(IPAddress ip)
        {
            UInt32 ipl;
            UInt32 sipl;
            UInt32 eipl;

            ipl = (UInt32)IP_to_long(ip);
            sipl = (UInt32)IP_to_long(startIP);
            eipl = (UInt32)IP_to_long(endIP);

            if (ipl >= sipl && ipl <= eipl) return true;
            else return false;
        }

        /// <summary>
        /// Builds a Base26 value from each address's text and combines the two with Base26's +
        /// operator.
        /// </summary>
        public Base26 ToBase26()
        {
            Base26 base26Value;
            Base26 base26_startIP;
            Base26 base26_endIP;

            base26_startIP = new Base26(startIP.ToString());
            base26_endIP = new Base26(endIP.ToString());

            base26Value = base26_startIP + base26_endIP;

            return base26Value;
        }

        public override string ToString()
        {
            string tmpstr = "";
            tmpstr = startIP.ToString();
            tmpstr = tmpstr + " - ";
            tmpstr = tmpstr + endIP.ToString();
            return tmpstr;
        }

        /// <summary>
        /// Returns true on the first range that contains the address; an empty list gives false.
        /// </summary>
        public static bool ranges_include(List<cIPrange> ranges, IPAddress ip)
        {
            foreach (cIPrange tmprange in ranges)

                if (tmprange.includes(ip)) return true;

            return false;
        }

        public static void Save_IPranges_to_XML(symeDor.symeDor_File profile, List<cIPrange> ranges, string section)
        {
            profile.SetValue(section, "nIPranges", ranges.Count);
            for (int x = 0; x < ranges.Count; x++)
            {
                profile.SetValue(section, "startIP" + x.ToString(), ranges[x].startIP.ToString());
                profile.SetValue(section, "endIP" + x.ToString(), ranges[x].endIP.ToString());
            }
        }

        public static List<cIPrange> Load_IPranges_from_XML(symeDor.symeDor_File profile, string section)
        {
            List<cIPrange> rlist = new List<cIPrange>();
            int nIPranges = profile.GetValue(section, "nIPranges", 0);
            for (int x = 0; x < nIPranges; x++)
            {
                cIPrange tmpRange = new cIPrange();

                tmpRange.startIP = System.Net.IPAddress.Parse(profile.GetValue(section, "startIP" + x.ToString(), "0.0.0.0"));
                tmpRange.endIP = System.Net.IPAddress.Parse(profile.GetValue(section, "endIP" + x.ToString(), "0.0.0.0"));

                rlist.Add(tmpRange);
            }

            return rlist;
        }
    }
}
