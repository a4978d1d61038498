/*
 * Both overrides report through MSCService.log, and only the expiry hook can also write a mail.
 * That mail is built with Chilkat.Mime and written into an ndrqueue folder beside the running
 * assembly under a temporary file name. It is renamed from .tmp to .eml only after the writer is
 * closed, so the .eml name appears only on a complete file.
 */
using System;
using System.IO;

namespace MultiSendconService
{
    /// <summary>
    /// The service's licence: warnings go to the log, and an expired licence is also mailed to
    /// LicenseNotificationEmail through the NDR queue when NotifyOnLicenseExpired is set.
    /// </summary>
    public class MSC_Licensing : Seldenix.LicensingWithoutUI
    {
        public MSC_Licensing(string softwarename, Seldenix.Settings_with_Licensing inSettings)
            : base(softwarename, inSettings)
        {
        }

        public override void do_warn_about_5_days_trial_left()
        {
            MSCService.log(Resources.str.strTrialEndsIn5Days);
        }

        public override void do_warn_about_license_expired()
        {
            string text = String.Format(Resources.str.strLicenseExpiredMail, Environment.MachineName);
            MSCService.log(text);

            // The as cast yields null when Settings is another type; that case, notification off,
            // or an address failing IsValidEmail all end here, after the log entry.
            cMultiSendconSettings Config = Settings as cMultiSendconSettings;
            if (Config == null || !Config.NotifyOnLicenseExpired || !Seldenix.Email_Utilities.IsValidEmail(Config.LicenseNotificationEmail))
                return;

            Chilkat.Mime email = new Chilkat.Mime();
            email.AddHeaderField("MIME-Version", "1.0");
            email.AddHeaderField("From", "MultiSendcon <" + Config.NDR_Sender + ">");
            email.AddHeaderField("To", Config.LicenseNotificationEmail);
            // Path.GetRandomFileName supplies the unique part of the Message-Id.
            email.AddHeaderField("Message-Id", "<multisendcon" + Path.GetRandomFileName() + ">");
            email.AddHeaderField("Subject", Resources.str.strEvalExpired);
            email.SetBodyFromPlainText(text);

            string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + "ndrqueue";
            // CreateDirectory does nothing when the folder already exists, so it can run on every
            // call.
            Directory.CreateDirectory(path);
            StreamWriter sw;
            string tmp_filename;
            ccSMTP_Server.get_unique_message_filename(path, out sw, out tmp_filename);
            sw.Write(email.GetMime());
            sw.Close();
            File.Move(tmp_filename, tmp_filename.Replace(".tmp", ".eml"));
        }
    }
}
