/*
 * Decides whether the program may run from values kept in a Settings_with_Licensing object: a
 * trial counted from a start date held in the ID, or an activation code checked against an HMAC of
 * product name, Code and Init. At_Program_Start should run first, since it creates the ID and Init
 * that the later checks read, and saves them. Licensestate combines activation, licence end date
 * and trial days, and Is_valid and the two warning methods build on it. Each warning sets a saved
 * flag so it is not repeated while that flag stays set.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Seldenix
{
    /// <summary>
    /// Trial and licence logic without any window; Licensing (admin) and MSC_Licensing (service)
    /// add the warnings on top of it.
    /// States: 0 = trial over, 1 = trial running, 2 = licensed, 3 = licence period over.
    /// </summary>
    public class LicensingWithoutUI
    {
        // The vendor's activation secret; the source holds only this placeholder.
        private const string ACTIVATION_SECRET = "ACTIVATION-SECRET-PLACEHOLDER";
        private const int Trial_days = 30;
        private const int Warn_days_before_trial_end = 5;

        public Settings_with_Licensing Settings;
        public string swname_standard;
        public string swname_pro;

        public LicensingWithoutUI(string softwarename, Settings_with_Licensing inSettings)
            : this(softwarename, "", inSettings)
        {
        }

        /// <summary>
        /// With the one-name constructor the PRO name is "", and Licensed_for("") is false, so
        /// Licensed_as_PRO then always gives false.
        /// </summary>
        public LicensingWithoutUI(string softwarename_standard, string softwarename_pro, Settings_with_Licensing inSettings)
        {
            swname_standard = softwarename_standard;
            swname_pro = softwarename_pro;
            Settings = inSettings;
        }

        public static string AdjustStringForHTTP(string instr)
        {
            if (instr == null) return "";
            // Percent-escapes reserved characters, so "a b&c" becomes "a%20b%26c"; null gives "".
            return Uri.EscapeDataString(instr);
        }

        /// <summary>
        /// The activation code the vendor's server issues for Code and Init under the given product name.
        /// </summary>
        private static string Expected_activationcode(string product, string code, string init)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(ACTIVATION_SECRET)))
            {
                // Code is trimmed and upper-cased before hashing but Init is not, so " abc " and
                // "ABC" give the same code, while any change to Init gives a different one.
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(product + "|" + code.Trim().ToUpper() + "|" + init));
                StringBuilder sb = new StringBuilder();
                // Each of the first 16 hash bytes becomes one letter A..Z; a byte of 200 gives 200
                // % 26 = 18, which is 'S'.
                for (int i = 0; i < 16; i++)
                    sb.Append((char)('A' + hash[i] % 26));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Needs Code, Init and Activationcode all set; the entered code is trimmed, but the
        /// comparison is case-sensitive, so a lower-case entry fails.
        /// </summary>
        private bool Licensed_for(string product)
        {
            if (product == null || product == "") return false;
            if (Settings.Code == null || Settings.Code.Trim() == "") return false;
            if (Settings.Init == null || Settings.Init == "") return false;
            if (Settings.Activationcode == null || Settings.Activationcode == "") return false;
            return Settings.Activationcode.Trim() == Expected_activationcode(product, Settings.Code, Settings.Init);
        }

        private bool Licensed()
        {
            // Activation for either product name counts as licensed.
            return Licensed_for(swname_standard) || Licensed_for(swname_pro);
        }

        public bool Licensed_as_PRO()
        {
            return Licensed_for(swname_pro);
        }

        /// <summary>
        /// The ID starts with the first start's date (yyyyMMdd, digits written as letters A..J) and
        /// ends with a random part. Returns false when the ID holds no readable date.
        /// </summary>
        private static bool Trial_start_from_ID(string id, out DateTime start)
        {
            start = DateTime.MinValue;
            if (id == null || id.Length < 8) return false;
            string digits = "";
            for (int i = 0; i < 8; i++)
            {
                char c = id[i];
                // Each letter A..J stands for a digit 0..9, so 'C' gives '2'; any other character
                // makes the ID unreadable, which leaves zero trial days.
                if (c < 'A' || c > 'J') return false;
                digits += (char)('0' + (c - 'A'));
            }
            // Digits that form no real date, such as month 13, also give false.
            return DateTime.TryParseExact(digits, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start);
        }

        private static string Make_ID(DateTime firststart)
        {
            Base26Calculations.Base26 randompart = new Base26Calculations.Base26();
            randompart.Random(8);
            return new Base26Calculations.Base26(firststart.ToString("yyyyMMdd", CultureInfo.InvariantCulture)).ToString() + randompart.ToString();
        }

        /// <summary>
        /// Days left in the trial; 0 or less when it is over, the ID holds no start date or its
        /// date lies after today.
        /// </summary>
        private int Trial_days_left()
        {
            DateTime start;
            if (!Trial_start_from_ID(Settings.ID, out start)) return 0;
            // A start date after today ends the trial, so setting the clock back does not extend
            // it.
            if (start.Date > DateTime.Today) return 0;
            // Started 25 days ago gives 30 - 25 = 5 days left; after more than 30 days the result
            // goes negative.
            return Trial_days - (int)(DateTime.Today - start.Date).TotalDays;
        }

        public int Licensestate()
        {
            if (Licensed())
            {
                // Licensed with no end date counts as licensed without limit.
                if (Settings.LicensedUntil == null || Settings.LicensedUntil == "") return 2;
                DateTime until;
                // An end date that cannot be read counts as an expired licence.
                if (!DateTime.TryParseExact(Settings.LicensedUntil, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out until))
                    return 3;
                // Today and the end date both have no time part, so the end day itself is still
                // licensed.
                if (DateTime.Today > until) return 3;
                return 2;
            }
            if (Trial_days_left() > 0) return 1;
            return 0;
        }

        public bool At_Program_Start()
        {
            bool changed = false;
            // The ID is only made when empty, so it keeps the first start date across later runs.
            if (Settings.ID == null || Settings.ID == "")
            {
                Settings.ID = Make_ID(DateTime.Today);
                changed = true;
            }
            // The activation code is computed over Init, so making a new Init makes an existing
            // activation code fail.
            if (Settings.Init == null || Settings.Init == "")
            {
                Base26Calculations.Base26 init = new Base26Calculations.Base26();
                init.Random(10);
                Settings.Init = init.ToString();
                changed = true;
            }
            // Saves only when this run created something.
            if (changed) Settings.SaveSettings();

            int state = Licensestate();
            // Licensestate gives only 0..3, so this result equals Is_valid's.
            return (state != 0) && (state != 3);
        }

        public bool Is_valid()
        {
            int state = Licensestate();
            return (state == 1) || (state == 2);
        }

        public void Maybe_warn_about_5_days_trial_left()
        {
            if (Licensestate() != 1) return;
            // With 6 days left nothing happens; with 5 or fewer it warns. Zero or fewer cannot
            // reach here, since state 1 needs more than 0.
            if (Trial_days_left() > Warn_days_before_trial_end) return;
            if (Settings.Warned_about_5_days_left) return;

            do_warn_about_5_days_trial_left();
            // The flag is set after the hook, so if the hook throws, the flag stays clear and the
            // warning is tried again on the next call.
            Settings.Warned_about_5_days_left = true;
            Settings.SaveSettings();
        }

        public void Maybe_warn_about_license_expired()
        {
            int state = Licensestate();
            // Warns for both trial over (0) and licence period over (3).
            if ((state != 0) && (state != 3)) return;
            if (Settings.Warned_about_license_expired) return;

            do_warn_about_license_expired();
            Settings.Warned_about_license_expired = true;
            Settings.SaveSettings();
        }

        /// <summary>
        /// Empty in this class, so the Maybe_ methods only set and save their flags unless a
        /// subclass overrides these hooks.
        /// </summary>
        public virtual void do_warn_about_5_days_trial_left()
        {
        }

        public virtual void do_warn_about_license_expired()
        {
        }
    }
}
