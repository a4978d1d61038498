/*
 * Holds the relay service's settings and license fields and moves them between memory and
 * multisendcon.cfg, which sits next to the executing assembly and is read and written through
 * symeDor_File in the "profile", "License", "Accounts" and "config" sections. Saving writes every
 * field plus a validation code built with Base26 from the license fields. Loading reads every
 * field back, rebuilds that code and compares it with the stored one. On a mismatch it resets the
 * license, drops the accounts and rewrites the file. The license ID is also kept per machine in
 * the current user's registry, so it can be restored after a reset or a missing file. The static
 * CFG_lock serializes whole loads and saves, and cfg_fileLock guards only the file reads and
 * writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.ServiceModel;
using MultiSendcon;
using System.Reflection;
using System.IO;
using Seldenix;

namespace MultiSendconService
{
    public class cMultiSendconSettings : Seldenix.Settings_with_Licensing
    {
        /// <summary>
        /// Written to profile/version on every save. LoadSettings treats files below 4 as older
        /// formats whose validation code also covers accounts and profile values.
        /// </summary>
        private const int Config_file_version = 4;


        /// <summary>
        /// Static, so it is shared by every instance. SaveSettings and the read part of
        /// LoadSettings both hold it for their whole work.
        /// </summary>
        public static object CFG_lock = new object();

        /// <summary>
        /// Starts a year in the past, so the first LoadSettings call is never skipped by the
        /// five-minute throttle.
        /// </summary>
        private static DateTime TimeLastCFGRead = DateTime.Now.AddYears(-1);

        /// <summary>
        /// Key passed to both AES helpers when account passwords are written and read. Changing it
        /// stops passwords in existing files from decrypting.
        /// </summary>
        private static string encryption_password = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        public List<SMTP_Relay_Account> SMTP_Relay_Accounts;
        public string LocalIPAddress;
        public int LocalIPport;
        public bool LimitAccessIPs;
        public List<cIPrange> LimitAccessIPranges;
        public string NDR_Servername;
        public int NDR_IPport;
        public string NDR_Username;
        public string NDR_Password;
        public int NDR_to;
        public string Postmaster;
        public string NDR_Sender;
        public int Retry_Scheme;
        public bool Use_FROM_not_MAIL_FROM;
        public bool Enable_Archiving;
        public string EmptySender_Sender;
        public bool NotifyOnLicenseExpired;
        public string LicenseNotificationEmail;
        public int Max_Threads;
        public bool Allow_Internals_log;
        public bool DailyLogfiles;
        public int MaxLogfileLines;
        public int DeleteLogfilesAfterNrDays;
        

        /// <summary>
        /// Defaults used until LoadSettings runs. Several of them match the fallbacks LoadSettings
        /// uses when a key is missing, for example port 2500, NDR port 25 and 10 threads.
        /// </summary>
        public cMultiSendconSettings()
        {
            SMTP_Relay_Accounts = new List<SMTP_Relay_Account>();
            LocalIPAddress = "";
            LocalIPport = 2500;
            LimitAccessIPs = false;
            LimitAccessIPranges = new List<cIPrange>();
            NDR_Servername = "";
            NDR_IPport = 25;
            NDR_Username = "";
            NDR_Password = "";
            NDR_to = 0;
            Postmaster = "";
            NDR_Sender = "";      
            Retry_Scheme = 1;
            Use_FROM_not_MAIL_FROM = false;
            Enable_Archiving = false;
            EmptySender_Sender = "";
            NotifyOnLicenseExpired = true;
            LicenseNotificationEmail = "";
            Max_Threads = 10;
            Allow_Internals_log = true;
            DailyLogfiles = false;
            MaxLogfileLines = 10000;
            DeleteLogfilesAfterNrDays = 30;          
        }

        /// <summary>
        /// Builds new account and IP-range lists, so adding or removing entries on one instance
        /// does not change the other's list. The entries themselves are added as they are. The base
        /// call copies the license fields.
        /// </summary>
        public void copy_from(cMultiSendconSettings from)
        {
            base.copy_from(from);

            SMTP_Relay_Accounts = new List<SMTP_Relay_Account>();
            foreach (SMTP_Relay_Account acc in from.SMTP_Relay_Accounts)
                SMTP_Relay_Accounts.Add(acc);
            LocalIPAddress = from.LocalIPAddress;
            LocalIPport = from.LocalIPport;
            LimitAccessIPs = from.LimitAccessIPs;
            LimitAccessIPranges = new List<cIPrange>();
            foreach (cIPrange r in from.LimitAccessIPranges)
                LimitAccessIPranges.Add(r);
            NDR_Servername = from.NDR_Servername;
            NDR_IPport = from.NDR_IPport;
            NDR_Username = from.NDR_Username;
            NDR_Password = from.NDR_Password;
            NDR_to = from.NDR_to;
            Postmaster = from.Postmaster;
            NDR_Sender = from.NDR_Sender;
            Retry_Scheme = from.Retry_Scheme;
            Use_FROM_not_MAIL_FROM = from.Use_FROM_not_MAIL_FROM;
            Enable_Archiving = from.Enable_Archiving;
            EmptySender_Sender = from.EmptySender_Sender;
            NotifyOnLicenseExpired = from.NotifyOnLicenseExpired;
            LicenseNotificationEmail = from.LicenseNotificationEmail;
            Max_Threads = from.Max_Threads;
            Allow_Internals_log = from.Allow_Internals_log;
            DailyLogfiles = from.DailyLogfiles;
            MaxLogfileLines = from.MaxLogfileLines;
            DeleteLogfilesAfterNrDays = from.DeleteLogfilesAfterNrDays;
        }

        /// <summary>
        /// Takes CFG_lock so a save cannot interleave with a load or another save.
        /// </summary>
        public override void SaveSettings()
        {
            lock (CFG_lock)
            {
                SaveSettings_without_lock();
            }
        }
        /// <summary>
        /// Static lock taken only around the file delete/write and each read attempt, so the file
        /// is never read halfway through being replaced within this process.
        /// </summary>
        private static object cfg_fileLock = new object();
        /// <summary>
        /// Does the save without taking CFG_lock. LoadSettings calls it while it already holds that
        /// lock.
        /// </summary>
        public void SaveSettings_without_lock()
        {
            System.GC.Collect();
            string cfgpath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\multisendcon.cfg";
            // The validation code covers only the license fields, in this order. Any change to ID,
            // Code, Init, Activationcode or LicensedUntil yields a different code.
            Base26Calculations.Base26 ob26 = new Base26Calculations.Base26(ID) + new Base26Calculations.Base26(Code) + new Base26Calculations.Base26(Init) +
                                            new Base26Calculations.Base26(Activationcode) + new Base26Calculations.Base26(LicensedUntil);
            // The extra term is added only while Warned_about_5_days_left is false, so flipping
            // that flag also changes the code. LoadSettings repeats this exact rule.
            if (!Warned_about_5_days_left) ob26 += new Base26Calculations.Base26("NOFIFE");

            symeDor.symeDor_File cfg = new symeDor.symeDor_File();
            // Always written as 4, so a file saved here is validated on the next load with the
            // license fields only.
            cfg.SetValue("profile", "version", Config_file_version);

            cfg.SetValue("License", "ID", ID);
            cfg.SetValue("License", "Code", Code);
            cfg.SetValue("License", "Init", Init);
            cfg.SetValue("License", "Activationcode", Activationcode);
            cfg.SetValue("License", "LicensedUntil", LicensedUntil);
            cfg.SetValue("License", "Warned_about_5_days_left", Warned_about_5_days_left);
            cfg.SetValue("License", "Warned_about_license_expired", Warned_about_license_expired);

            // Accounts are stored flat under numbered keys, for example Servername0 and
            // Servername1 for two accounts. nAccounts tells LoadSettings how many indexes to read.
            cfg.SetValue("Accounts", "nAccounts", SMTP_Relay_Accounts.Count);
            for (int i = 0; i < SMTP_Relay_Accounts.Count; i++)
            {
                cfg.SetValue("Accounts", "Descriptive_Name" + i.ToString(), SMTP_Relay_Accounts[i].Descriptive_Name);
                cfg.SetValue("Accounts", "Servername" + i.ToString(), SMTP_Relay_Accounts[i].Servername);
                cfg.SetValue("Accounts", "Username" + i.ToString(), SMTP_Relay_Accounts[i].Username);
                // Passwords are always written with the 2024 scheme, and both flags below are set.
                // That sends LoadSettings into its first decrypt branch for files saved here.
                cfg.SetValue("Accounts", "Password" + i.ToString(), Seldenix.AES_String_Encryption_2024.Encrypt(SMTP_Relay_Accounts[i].Password, encryption_password));
                cfg.SetValue("Accounts", "Password_is_encrypted" + i.ToString(), true);
                cfg.SetValue("Accounts", "EncryptionStandard2024" + i.ToString(), true);
                cfg.SetValue("Accounts", "Sender_match" + i.ToString(), SMTP_Relay_Accounts[i].Sender_match);
                cfg.SetValue("Accounts", "LocalIPAddress" + i.ToString(), SMTP_Relay_Accounts[i].LocalIPAddress);
                cfg.SetValue("Accounts", "SSLTLS" + i.ToString(), SMTP_Relay_Accounts[i].SSLTLS);
                cfg.SetValue("Accounts", "IP_port" + i.ToString(), SMTP_Relay_Accounts[i].IP_port);
                cfg.SetValue("Accounts", "type_relay" + i.ToString(), SMTP_Relay_Accounts[i].type_relay);
                cfg.SetValue("Accounts", "HELOdomain" + i.ToString(), SMTP_Relay_Accounts[i].HELOdomain);
                cfg.SetValue("Accounts", "Recipient_match" + i.ToString(), SMTP_Relay_Accounts[i].Recipient_match);
                cfg.SetValue("Accounts", "Sender_replacement" + i.ToString(), SMTP_Relay_Accounts[i].Sender_replacement);
                cfg.SetValue("Accounts", "Sender_name_replacement" + i.ToString(), SMTP_Relay_Accounts[i].Sender_name_replacement);
                cfg.SetValue("Accounts", "Sender_email_replacement" + i.ToString(), SMTP_Relay_Accounts[i].Sender_email_replacement);
                cfg.SetValue("Accounts", "Override_replacement_if_private" + i.ToString(), SMTP_Relay_Accounts[i].Override_replacement_if_private);
                cfg.SetValue("Accounts", "Only_replace_FROM_envelope" + i.ToString(), SMTP_Relay_Accounts[i].Only_replace_FROM_envelope);
                cfg.SetValue("Accounts", "Seconds_between_uses" + i.ToString(), SMTP_Relay_Accounts[i].Seconds_between_uses);
                cfg.SetValue("Accounts", "Timeout" + i.ToString(), SMTP_Relay_Accounts[i].Timeout);
            }

            cfg.SetValue("profile", "LocalIPAddress", LocalIPAddress);
            cfg.SetValue("profile", "LocalIPport", LocalIPport);
            cfg.SetValue("profile", "LimitAccessIPs", LimitAccessIPs);
            // The ranges go through the helper under the name "LimitAccessIPranges". LoadSettings
            // must load them with the same name.
            Seldenix.cIPrange.Save_IPranges_to_XML(cfg, LimitAccessIPranges, "LimitAccessIPranges");

            cfg.SetValue("profile", "NDR_Servername", NDR_Servername);
            cfg.SetValue("profile", "NDR_IPport", NDR_IPport);
            cfg.SetValue("profile", "NDR_Username", NDR_Username);
            cfg.SetValue("profile", "NDR_Password", NDR_Password);
            cfg.SetValue("profile", "NDR_to", NDR_to);
            cfg.SetValue("profile", "Postmaster", Postmaster);
            cfg.SetValue("profile", "NDR_Sender", NDR_Sender);
            cfg.SetValue("profile", "Retry_Scheme", Retry_Scheme);
            cfg.SetValue("profile", "Use_FROM_not_MAIL_FROM", Use_FROM_not_MAIL_FROM);
            cfg.SetValue("profile", "Enable_Archiving", Enable_Archiving);
            cfg.SetValue("profile", "EmptySender_Sender", EmptySender_Sender);
            cfg.SetValue("profile", "NotifyOnLicenseExpired", NotifyOnLicenseExpired);
            cfg.SetValue("profile", "LicenseNotificationEmail", LicenseNotificationEmail);
            cfg.SetValue("profile", "Max_Threads", Max_Threads);
            cfg.SetValue("profile", "Allow_Internals_log", Allow_Internals_log);
            cfg.SetValue("profile", "DailyLogfiles", DailyLogfiles);
            cfg.SetValue("profile", "MaxLogfileLines", MaxLogfileLines);
            cfg.SetValue("profile", "DeleteLogfilesAfterNrDays", DeleteLogfilesAfterNrDays);

            // Stored as a string. LoadSettings compares it with its own rebuilt code by exact
            // string equality.
            String validationcode = ob26.ToString();
            cfg.SetValue("config", "validationcode", validationcode);

            lock (cfg_fileLock)
            {
                // The old file is removed, then the new one is written, both under cfg_fileLock. A
                // read attempt in LoadSettings therefore waits instead of seeing a half-written
                // file.
                System.IO.File.Delete(cfgpath);
                cfg.Write_to_file(cfgpath);
            }



            
            // Records the ID under a value named after the machine. LoadSettings reads it back
            // when the file is missing or fails validation.
            Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true).
                                                 CreateSubKey("SeldenixMSC");
            rkey.SetValue(System.Environment.MachineName, ID);
            rkey.Close();
            
        }

        /// <summary>
        /// The file is read only when ignore_cache is true or at least five minutes have passed
        /// since the last read. For example, a call 3 minutes after the last read returns at once,
        /// and one after 6 minutes reads again.
        /// </summary>
        public override void LoadSettings(bool ignore_cache)
        {
            if (!ignore_cache)
            {
                TimeSpan ts = DateTime.Now - TimeLastCFGRead;
                if (ts.TotalMinutes < 5)
                    return; // avoid too rapid loading - filesystem delay race conditions
            }
            // Set before the file is touched, so a failed or partial read still starts a new
            // five-minute window.
            TimeLastCFGRead = DateTime.Now;

            string cfgpath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\multisendcon.cfg";
            // Missing file: first try to copy one from the 32-bit Program Files folder. Otherwise
            // reset to defaults and save, so the read below finds a file either way.
            if (System.IO.File.Exists(cfgpath) == false)
            {
                MSCService.debuglog("configuration file not found: " + cfgpath);
                //one more chance
                String x86path = Environment.GetEnvironmentVariable("PROGRAMFILES(X86)") + "\\Seldenix\\MultiSendcon\\multisendcon.cfg";
                if (File.Exists(x86path))
                {
                    MSCService.debuglog("But found old configuration file in x86: " + x86path);
                    // The copy runs under CFG_lock. Execution then falls through to the normal
                    // read of the copied file.
                    lock (CFG_lock)
                        File.Copy(x86path, cfgpath);
                }
                else
                {
                    // Resets the license fields and clears the accounts before saving a fresh file
                    // with the default profile values.
                    Settings_with_Licensing_Init();
                    SMTP_Relay_Accounts = new List<SMTP_Relay_Account>();
                    // The ID kept per machine in the registry survives a deleted file, so the trial does not start again.
                    Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey("SeldenixMSC");
                    ID = rkey.GetValue(System.Environment.MachineName, "") as String;
                    rkey.Close();
                    // Goes through SaveSettings, which takes CFG_lock, because this path runs
                    // before the lock below is taken.
                    SaveSettings();
                }
            }
            lock (CFG_lock)
            {
                //defensive programming - maybe it works again after a short while... documents can be locked for a short moment for various reasons. 
                symeDor.symeDor_File cfg = new symeDor.symeDor_File();
                // Up to 4 read attempts with a 100 ms pause after each failure, so at most about
                // 400 ms of sleeping. After the fourth failure the loop ends and reading continues
                // with whatever cfg holds.
                int cnt = 0;
                bool loaded_xml_file = false;
                while ((loaded_xml_file == false) && (cnt < 4))//must not take long, because the service checks if we're ready and if you are still busy "saving the settings" the service will not start (it will wait)
                {
                    cnt++;
                    lock (cfg_fileLock)
                    {
                        loaded_xml_file = cfg.Read_from_file(cfgpath);
                    }
                    if (loaded_xml_file == false)
                        System.Threading.Thread.Sleep(100);
                }

                // A file with no version key is treated as version 1, which puts it on the
                // older-format validation path below.
                int cfg_file_version = cfg.GetValue("profile", "version", 1);

                ID = cfg.GetValue("License", "ID", "");
                Code = cfg.GetValue("License", "Code", "");
                Init = cfg.GetValue("License", "Init", "");
                Activationcode = cfg.GetValue("License", "Activationcode", "");
                LicensedUntil = cfg.GetValue("License", "LicensedUntil", "");
                Warned_about_5_days_left = cfg.GetValue("License", "Warned_about_5_days_left", false);
                Warned_about_license_expired = cfg.GetValue("License", "Warned_about_license_expired", false);

                // The account list is rebuilt from scratch. If nAccounts is missing it falls back
                // to 0 and leaves the list empty.
                SMTP_Relay_Accounts = new List<SMTP_Relay_Account>();
                int nAccounts = cfg.GetValue("Accounts", "nAccounts", 0);
                for (int i = 0; i < nAccounts; i++)
                {
                    SMTP_Relay_Account acc = new SMTP_Relay_Account();
                    acc.Descriptive_Name = cfg.GetValue("Accounts", "Descriptive_Name" + i.ToString(), "");
                    acc.Servername = cfg.GetValue("Accounts", "Servername" + i.ToString(), "");
                    acc.Username = cfg.GetValue("Accounts", "Username" + i.ToString(), "");

                    bool password_is_encrypted = cfg.GetValue("Accounts", "Password_is_encrypted" + i.ToString(), false);
                    bool password_encrypted_with_new_standard = cfg.GetValue("Accounts", "EncryptionStandard2024" + i.ToString(), false);
                    String encrypted_password = cfg.GetValue("Accounts", "Password" + i.ToString(), "");

                    // Three cases: both flags set uses the 2024 decryptor, encrypted without the
                    // 2024 flag uses the older decryptor, and the password is otherwise taken as
                    // stored. Only the older decryptor is wrapped so that any exception leaves an
                    // empty password.
                    if (password_is_encrypted && password_encrypted_with_new_standard)
                    {
                        acc.Password = Seldenix.AES_String_Encryption_2024.Decrypt(encrypted_password, encryption_password);
                    }
                    else if (password_is_encrypted && !password_encrypted_with_new_standard)
                    { 
                        try
                        {
                            acc.Password = Seldenix.AES_String_Encryption.Decrypt(encrypted_password, encryption_password);
                        }
                        catch
                        {
                            acc.Password = "";
                        }
                    }
                    else
                    {
                        acc.Password = encrypted_password;
                    }
                    // A missing sender or recipient pattern falls back to "*", and a missing local
                    // address falls back to "default".
                    acc.Sender_match = cfg.GetValue("Accounts", "Sender_match" + i.ToString(), "*");
                    acc.LocalIPAddress = cfg.GetValue("Accounts", "LocalIPAddress" + i.ToString(), "default");
                    acc.SSLTLS = cfg.GetValue("Accounts", "SSLTLS" + i.ToString(), 0);
                    acc.IP_port = cfg.GetValue("Accounts", "IP_port" + i.ToString(), 25);
                    acc.type_relay = cfg.GetValue("Accounts", "type_relay" + i.ToString(), true);
                    acc.HELOdomain = cfg.GetValue("Accounts", "HELOdomain" + i.ToString(), "");
                    acc.Recipient_match = cfg.GetValue("Accounts", "Recipient_match" + i.ToString(), "*");
                    acc.Sender_replacement = cfg.GetValue("Accounts", "Sender_replacement" + i.ToString(), false);
                    acc.Sender_name_replacement = cfg.GetValue("Accounts", "Sender_name_replacement" + i.ToString(), "");
                    acc.Sender_email_replacement = cfg.GetValue("Accounts", "Sender_email_replacement" + i.ToString(), "");
                    acc.Override_replacement_if_private = cfg.GetValue("Accounts", "Override_replacement_if_private" + i.ToString(), false);
                    acc.Only_replace_FROM_envelope = cfg.GetValue("Accounts", "Only_replace_FROM_envelope" + i.ToString(), false);
                    acc.Seconds_between_uses = cfg.GetValue("Accounts", "Seconds_between_uses" + i.ToString(), 0);
                    acc.Timeout = cfg.GetValue("Accounts", "Timeout" + i.ToString(), 60);

                    SMTP_Relay_Accounts.Add(acc);
                }

                LocalIPAddress = cfg.GetValue("profile", "LocalIPAddress", "");
                LocalIPport = cfg.GetValue("profile", "LocalIPport", 2500);
                LimitAccessIPs = cfg.GetValue("profile", "LimitAccessIPs", false);
                // Loaded with the same name SaveSettings_without_lock uses, and this replaces the
                // whole range list.
                LimitAccessIPranges = Seldenix.cIPrange.Load_IPranges_from_XML(cfg, "LimitAccessIPranges");
                NDR_Servername = cfg.GetValue("profile", "NDR_Servername", "");
                NDR_IPport = cfg.GetValue("profile", "NDR_IPport", 25);
                NDR_Username = cfg.GetValue("profile", "NDR_Username", "");
                NDR_Password = cfg.GetValue("profile", "NDR_Password", "");
                NDR_to = cfg.GetValue("profile", "NDR_to", 0);
                Postmaster = cfg.GetValue("profile", "Postmaster", "");
                // The default is the Postmaster value read just above, so a file without
                // NDR_Sender uses the postmaster address. This line must stay after the Postmaster
                // read.
                NDR_Sender = cfg.GetValue("profile", "NDR_Sender", Postmaster);
                Retry_Scheme = cfg.GetValue("profile", "Retry_Scheme", 1);
                Use_FROM_not_MAIL_FROM = cfg.GetValue("profile", "Use_FROM_not_MAIL_FROM", false);
                Enable_Archiving = cfg.GetValue("profile", "Enable_Archiving", false);
                EmptySender_Sender = cfg.GetValue("profile", "EmptySender_Sender", "");
                NotifyOnLicenseExpired = cfg.GetValue("profile", "NotifyOnLicenseExpired", true);
                LicenseNotificationEmail = cfg.GetValue("profile", "LicenseNotificationEmail", "");
                Max_Threads = cfg.GetValue("profile", "Max_Threads", 10);
                // Clamps the thread count to 1..25. For example, 0 becomes 1 and 40 becomes 25.
                if (Max_Threads < 1) Max_Threads = 1;
                if (Max_Threads > 25) Max_Threads = 25;
                Allow_Internals_log = cfg.GetValue("profile", "Allow_Internals_log", true);
                DailyLogfiles = cfg.GetValue("profile", "DailyLogfiles", false);
                MaxLogfileLines = cfg.GetValue("profile", "MaxLogfileLines", 10000);
                DeleteLogfilesAfterNrDays = cfg.GetValue("profile", "DeleteLogfilesAfterNrDays", 30);
                String validationcode = cfg.GetValue("config", "validationcode", "");


                //START OF Validation
                Base26Calculations.Base26 ob26_license = new Base26Calculations.Base26(ID) + new Base26Calculations.Base26(Code) + new Base26Calculations.Base26(Init) +
                                                       new Base26Calculations.Base26(Activationcode) + new Base26Calculations.Base26(LicensedUntil);
                if (!Warned_about_5_days_left) ob26_license += new Base26Calculations.Base26("NOFIFE");

                // Version 4 files are checked against the license part alone. Older versions
                // extend the same value with account and profile data below.
                Base26Calculations.Base26 ob26 = ob26_license;
                // For older files the code also covers each account, the listener address and
                // port, each IP range and the NDR settings. The last three flags and values add a
                // term only when set or non-empty.
                if (cfg_file_version < 4)
                {
                    foreach (SMTP_Relay_Account acc in SMTP_Relay_Accounts)
                    {
                        // The version is passed on, so each account adds its terms the way that
                        // file version expects.
                        ob26 += acc.ToBase26(cfg_file_version);
                    }

                    ob26 += new Base26Calculations.Base26(LocalIPAddress);
                    ob26 += new Base26Calculations.Base26(LocalIPport.ToString());
                    foreach (cIPrange range in LimitAccessIPranges)
                    {
                        ob26 += range.ToBase26();
                    }

                    ob26 += new Base26Calculations.Base26(NDR_Servername);
                    ob26 += new Base26Calculations.Base26(NDR_IPport.ToString());
                    ob26 += new Base26Calculations.Base26(NDR_Username);
                    ob26 += new Base26Calculations.Base26(NDR_Password);
                    ob26 += new Base26Calculations.Base26(NDR_to.ToString());
                    ob26 += new Base26Calculations.Base26(Postmaster);
                    if (Use_FROM_not_MAIL_FROM) ob26 += new Base26Calculations.Base26("USEFROM");
                    if (Enable_Archiving) ob26 += new Base26Calculations.Base26("ENAARCHIVE");
                    if (EmptySender_Sender != "") ob26 += new Base26Calculations.Base26(EmptySender_Sender);
                }
                // Compared as a string with the value read from the config section.
                String str_validationcode = ob26.ToString();

                // The registry read is wrapped, so an exception only leaves previousID empty and
                // validation still goes ahead.
                String previousID = "";
                try
                {
                    Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true).
                                                         CreateSubKey("SeldenixMSC");
                    previousID = rkey.GetValue(System.Environment.MachineName, "") as String;
                    rkey.Close();
                }
                catch { previousID = ""; }

                // On a mismatch the license fields are reset, the registry ID is restored if one
                // exists, and the accounts are dropped. The other profile values keep what was
                // just read. The file is then rewritten as version 4 with a new matching code, so
                // the next load passes.
                if (str_validationcode != validationcode)
                {
                    MSCService.debuglog("validation failed: " + str_validationcode + "|" + validationcode + "|" + ID + "|" + previousID);
                    Settings_with_Licensing_Init();
                    if (previousID != "")
                        ID = previousID;

                    SMTP_Relay_Accounts = new List<SMTP_Relay_Account>();
                    // Uses the variant that skips CFG_lock because that lock is already held here.
                    SaveSettings_without_lock();
                }
                //END OF Validation
            }
        }
    }
}
