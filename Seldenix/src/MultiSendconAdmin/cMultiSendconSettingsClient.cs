/*
 * Holds the admin tool's copy of the service configuration, with default values, and moves it to
 * and from the service through a WCF client. SaveSettings copies every field, including the
 * licensing fields inherited from Settings_with_Licensing, into the service's proxy settings type
 * and sends it with SaveConfig. LoadSettings fetches that type with LoadConfig and copies it back
 * field by field, rebuilding the relay account and IP range lists from proxy objects into local
 * ones. Both methods catch every exception and write it to AdminMain.log, so callers never see a
 * failure.
 */
namespace MultiSendconAdmin
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using Seldenix;

    using MultiSendcon;

    /// <summary>
    /// The DataMember fields are serializable. The client reference is not marked, so it is never
    /// serialized.
    /// </summary>
    [DataContract]
    public class cMultiSendconSettingsClient : Settings_with_Licensing
    {
        /// <summary>
        /// Uses the local SMTP_Relay_Account type. The proxy type of the same name exists only
        /// inside the save and load mappings.
        /// </summary>
        [DataMember]
        public List<SMTP_Relay_Account> SMTP_Relay_Accounts;

        [DataMember]
        public string LocalIPAddress;
        [DataMember]
        public int LocalIPport;
        [DataMember]
        public bool LimitAccessIPs;
        [DataMember]
        public List<cIPrange> LimitAccessIPranges;

        [DataMember]
        public string NDR_Servername;
        [DataMember]
        public int NDR_IPport;
        [DataMember]
        public string NDR_Username;
        [DataMember]
        public string NDR_Password;
        [DataMember]
        public int NDR_to;

        [DataMember]
        public string Postmaster;
        [DataMember]
        public string NDR_Sender;
        [DataMember]
        public int Retry_Scheme;

        [DataMember]
        public bool Use_FROM_not_MAIL_FROM;
        [DataMember]
        public bool Enable_Archiving;
        [DataMember]
        public string EmptySender_Sender;

        [DataMember]
        public bool NotifyOnLicenseExpired;
        [DataMember]
        public string LicenseNotificationEmail;

        [DataMember]
        public int Max_Threads;

        [DataMember]
        public bool Allow_Internals_log;

        [DataMember]
        public bool DailyLogfiles;

        [DataMember]
        public int MaxLogfileLines;
        [DataMember]
        public int DeleteLogfilesAfterNrDays;

        /// <summary>
        /// Set only by the constructor. If AdminMain later replaces its own static client, this
        /// field still points to the client passed in here.
        /// </summary>
        private MSC_WCF_Service.MultiSendconWCFServiceClient WCFservice;

        /// <summary>
        /// Every field gets a value here, so lists are never null before the first load. These
        /// defaults remain in effect only until a LoadSettings call succeeds.
        /// </summary>
        public cMultiSendconSettingsClient(MSC_WCF_Service.MultiSendconWCFServiceClient useWCFservice) { 
            // smtp_relay accounts
            SMTP_Relay_Accounts = new List<SMTP_Relay_Account>();

            LocalIPAddress = "";
            // Default listening port 2500. The NDR port below defaults to 25, the standard SMTP
            // port.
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
            EmptySender_Sender = "";

            NotifyOnLicenseExpired = true;
            LicenseNotificationEmail = "";

            Max_Threads = 10;

            // Every save and load goes through this client, so passing null makes both methods
            // fail and only log the error.
            WCFservice=useWCFservice;

            Enable_Archiving=false;
            Allow_Internals_log=true;
            DailyLogfiles=false;
            MaxLogfileLines=10000;
            DeleteLogfilesAfterNrDays=30;
        }

        /// <summary>
        /// A new field must be added to this mapping and to LoadSettings, or it never reaches the
        /// service or comes back from it.
        /// </summary>
        public override void SaveSettings()
        {
            try 
            {
            MSC_WCF_Service.cMultiSendconSettings settings = new MSC_WCF_Service.cMultiSendconSettings();

            // These licensing fields are inherited from the base class. They are saved along with
            // the rest so that the Licensing object's changes are kept on the service.
            settings.ID = this.ID;
            settings.Code = this.Code;
            settings.Init = this.Init;
            settings.Activationcode = this.Activationcode;
            settings.LicensedUntil = this.LicensedUntil;
            settings.Warned_about_5_days_left = this.Warned_about_5_days_left;

            // Builds fresh proxy lists so that the local objects are never handed to the client.
            // Each relay account is copied member by member into a new proxy object.
            settings.SMTP_Relay_Accounts = new List<MultiSendconAdmin.MSC_WCF_Service.SMTP_Relay_Account>();
            foreach (SMTP_Relay_Account cR in SMTP_Relay_Accounts)
            {
                MSC_WCF_Service.SMTP_Relay_Account newcR = new MSC_WCF_Service.SMTP_Relay_Account();

                newcR.Descriptive_Name = cR.Descriptive_Name;
                newcR.IP_port = cR.IP_port;
                newcR.SSLTLS = cR.SSLTLS;
                newcR.LocalIPAddress = cR.LocalIPAddress;
                newcR.Password = cR.Password;
                newcR.Sender_match = cR.Sender_match;
                newcR.Servername = cR.Servername;
                newcR.Username = cR.Username;
                newcR.type_relay = cR.type_relay;

                newcR.HELOdomain = cR.HELOdomain;

                newcR.Recipient_match = cR.Recipient_match;
                newcR.Sender_replacement = cR.Sender_replacement;

                newcR.Sender_name_replacement = cR.Sender_name_replacement;
                newcR.Sender_email_replacement = cR.Sender_email_replacement;
                newcR.Override_replacement_if_private = cR.Override_replacement_if_private;
                newcR.Only_replace_FROM_envelope = cR.Only_replace_FROM_envelope;

                newcR.Seconds_between_uses = cR.Seconds_between_uses;
                newcR.Timeout = cR.Timeout;

                settings.SMTP_Relay_Accounts.Add(newcR);
            }
            settings.LocalIPAddress = LocalIPAddress;
            settings.LocalIPport = LocalIPport;
            settings.LimitAccessIPs = LimitAccessIPs;
            // Copies each IP range as its start and end values, into new proxy objects.
            settings.LimitAccessIPranges = new List<MultiSendconAdmin.MSC_WCF_Service.cIPrange>();
            foreach (cIPrange cR in LimitAccessIPranges)
            {
                MSC_WCF_Service.cIPrange newcR = new MSC_WCF_Service.cIPrange();
                newcR.startIP = cR.startIP;
                newcR.endIP = cR.endIP;
                settings.LimitAccessIPranges.Add(newcR);
            }

            settings.NDR_Servername = NDR_Servername;
            settings.NDR_IPport = NDR_IPport;
            settings.NDR_Username = NDR_Username;
            settings.NDR_Password = NDR_Password;
            settings.NDR_to = NDR_to;

            settings.Postmaster = Postmaster;
            settings.NDR_Sender = NDR_Sender;
            settings.Retry_Scheme = Retry_Scheme;

            settings.Use_FROM_not_MAIL_FROM = Use_FROM_not_MAIL_FROM;
            settings.Enable_Archiving = Enable_Archiving;
            settings.EmptySender_Sender = EmptySender_Sender;

            settings.NotifyOnLicenseExpired = NotifyOnLicenseExpired;
            settings.LicenseNotificationEmail = LicenseNotificationEmail;

            settings.Max_Threads = Max_Threads;

            settings.Allow_Internals_log=Allow_Internals_log;
            settings.DailyLogfiles=DailyLogfiles;
            settings.MaxLogfileLines=MaxLogfileLines;
            settings.DeleteLogfilesAfterNrDays=DeleteLogfilesAfterNrDays;

            // Sends the whole configuration in one call. If this throws, the exception is logged
            // and the service keeps whatever it had stored.
            WCFservice.SaveConfig(settings);
            }
            catch (Exception ex)
            {
                // Save failures are logged only. The caller gets no signal, so the UI can't tell a
                // failed save from a successful one.
                AdminMain.log("Error in SaveSettings: "+ex.ToString());
            }
        }

        /// <summary>
        /// Overwrites every field with the values held by the service.
        /// </summary>
        public override void LoadSettings(bool ignore_cache)
        {
            try 
            {
            // If this call throws, no field has changed yet and the constructor defaults or the
            // previously loaded values remain.
            MSC_WCF_Service.cMultiSendconSettings settings = WCFservice.LoadConfig();

            // Fields are assigned in order, so an exception partway through leaves the earlier
            // ones updated and the later ones unchanged.
            ID = settings.ID;
            Code = settings.Code;
            Init = settings.Init;
            Activationcode = settings.Activationcode;
            LicensedUntil = settings.LicensedUntil;
            Warned_about_5_days_left = settings.Warned_about_5_days_left;

            // The list is replaced before it is filled. If the service returns a null list, the
            // foreach throws after this line and the list is left empty.
            SMTP_Relay_Accounts = new List<SMTP_Relay_Account>();
            foreach (MSC_WCF_Service.SMTP_Relay_Account cR in settings.SMTP_Relay_Accounts)
            {
                SMTP_Relay_Account newcR = new SMTP_Relay_Account();

                newcR.Descriptive_Name = cR.Descriptive_Name;
                newcR.IP_port = cR.IP_port;
                newcR.SSLTLS = cR.SSLTLS;
                newcR.LocalIPAddress = cR.LocalIPAddress;
                newcR.Password = cR.Password;
                newcR.Sender_match = cR.Sender_match;
                newcR.Servername = cR.Servername;
                newcR.Username = cR.Username;
                newcR.type_relay = cR.type_relay;

                newcR.HELOdomain = cR.HELOdomain;

                newcR.Recipient_match = cR.Recipient_match;
                newcR.Sender_replacement = cR.Sender_replacement;

                newcR.Sender_name_replacement = cR.Sender_name_replacement;
                newcR.Sender_email_replacement = cR.Sender_email_replacement;
                newcR.Override_replacement_if_private = cR.Override_replacement_if_private;
                newcR.Only_replace_FROM_envelope = cR.Only_replace_FROM_envelope;

                newcR.Seconds_between_uses = cR.Seconds_between_uses;
                newcR.Timeout = cR.Timeout;

                SMTP_Relay_Accounts.Add(newcR);
            }

            LocalIPAddress = settings.LocalIPAddress;
            LocalIPport = settings.LocalIPport;
            LimitAccessIPs = settings.LimitAccessIPs;
            LimitAccessIPranges = new List<cIPrange>();
            // Ranges are copied one by one into new local cIPrange objects, with the same start
            // and end values.
            foreach (MSC_WCF_Service.cIPrange cR in settings.LimitAccessIPranges)
            {
                cIPrange newcR = new cIPrange();
                newcR.startIP = cR.startIP;
                newcR.endIP = cR.endIP;
                LimitAccessIPranges.Add(newcR);
            }

            NDR_Servername = settings.NDR_Servername;
            NDR_IPport = settings.NDR_IPport;
            NDR_Username = settings.NDR_Username;
            NDR_Password = settings.NDR_Password;
            NDR_to = settings.NDR_to;

            Postmaster = settings.Postmaster;
            NDR_Sender = settings.NDR_Sender;
            Retry_Scheme = settings.Retry_Scheme;

            Use_FROM_not_MAIL_FROM = settings.Use_FROM_not_MAIL_FROM;
            Enable_Archiving = settings.Enable_Archiving;
            EmptySender_Sender = settings.EmptySender_Sender;

            NotifyOnLicenseExpired = settings.NotifyOnLicenseExpired;
            LicenseNotificationEmail = settings.LicenseNotificationEmail;

            Max_Threads = settings.Max_Threads;

            Allow_Internals_log=settings.Allow_Internals_log;
            DailyLogfiles=settings.DailyLogfiles;
            MaxLogfileLines=settings.MaxLogfileLines;
            DeleteLogfilesAfterNrDays=settings.DeleteLogfilesAfterNrDays;
            }
            catch (Exception ex)
            {
                // Load failures are logged and swallowed here. That is why AdminMain's own catch
                // around LoadSettings only sees errors thrown outside this method.
                AdminMain.log("Error in LoadSettings: "+ex.ToString());
            }
        }
    }
}
