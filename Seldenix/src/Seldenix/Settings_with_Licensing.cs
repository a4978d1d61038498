/*
 * Abstract holder for the license fields (string fields and two warning flags) that the licensing
 * code reads and writes. Subclasses supply persistence through SaveSettings and LoadSettings. The
 * constructor resets every field to "" or false, and copy_from copies all seven fields from
 * another instance.
 */
using System.Resources;
using System.Windows.Forms;
using System.Security.Cryptography;
using symeDor;

namespace Seldenix
{
    public abstract class Settings_with_Licensing
    {
        public string ID;
        public string Code;
        public string Init;
        public string Activationcode;
        /// <summary>
        /// The licensing code writes this as yyyyMMdd for time-limited codes, and as "" otherwise.
        /// </summary>
        public string LicensedUntil;

        public bool Warned_about_5_days_left;
        public bool Warned_about_license_expired;

        public abstract void SaveSettings();

        public abstract void LoadSettings(bool ignore_cache);

        public void Settings_with_Licensing_Init()
        {
            ID = "";
            Code = "";
            Init = "";
            Activationcode = "";
            LicensedUntil = "";

            Warned_about_5_days_left = false;
            Warned_about_license_expired = false;
        }

        public Settings_with_Licensing()
        {
            Settings_with_Licensing_Init();
        }

        public void copy_from(Settings_with_Licensing from)
        {
            ID = from.ID;
            Code = from.Code;
            Init = from.Init;
            Activationcode = from.Activationcode;
            LicensedUntil = from.LicensedUntil;

            Warned_about_5_days_left = from.Warned_about_5_days_left;
            Warned_about_license_expired = from.Warned_about_license_expired;
        }

    }

}
