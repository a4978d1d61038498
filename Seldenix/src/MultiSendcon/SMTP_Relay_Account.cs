using System;
using System.ServiceModel;
using System.Threading;

namespace MultiSendcon
    {
    public class SMTP_Relay_Account
        {
        private Object lock_LastUsed = new Object();

        // Account 
        public string Descriptive_Name;            // Descriptive name for identification within user interface

        // Relay information
        public bool type_relay;                    // default = true : relay, false: outgoing
        public string Servername;               //    Servername or IP address of SMTP server
        public string Username;
        public string Password;
        public int IP_port;                       //    Port nr to use at SMTP server (Default = 25)
        public int SSLTLS;
        public string LocalIPAddress;
        public string Sender_match;             // Email address in FROM, if matches this field, use this Relay account. Matching also possible with * and ? wildcards. Multiple entries separated with ; , space or enter if needed.
        public string Recipient_match;          // Email address in rcpt. Matching also possible with *, ? and comma ; or space or enter.
        public bool Sender_replacement;            // Replace sender email address or sender name with other values?
        public string Sender_email_replacement;       //   if true: Replace with this address when using this account
        public string Sender_name_replacement;
        public bool Override_replacement_if_private;   //    Even if Sender_replacement is set, leave social addresses or names untouched to be replaced by private ones afterwards.
        public bool Only_replace_FROM_envelope;        // If sender address is replaced: true = only for envelope/FROM. false = RFC822 email address like To, From and Cc (==normally replaced)
        public string HELOdomain;

        // Seconds_between_uses. Before a send, the software waits until this many seconds have passed since the last use. 0 = No waiting
        public int Seconds_between_uses;
        public int Timeout;

        public DateTime LastUsed;

        public SMTP_Relay_Account()
            {
            type_relay = true;                             // Defaults to a Relay server account
            Servername = "";
            Username = "";
            Password = "";
            LocalIPAddress = "default";
            IP_port = 25;                           // SMTP port
            SSLTLS = 0;
            Sender_match = "";
            HELOdomain = "";

            Sender_match = "*";
            Recipient_match = "*";
            Sender_replacement = false;                   //    Default: don't replace by other email address and given display names
            Override_replacement_if_private = false;
            Only_replace_FROM_envelope = false;           // If Sender_replacement: default = also replace RFC822 FROM/To/Cc with other email address (not just the mailsending command FROM)
            Seconds_between_uses = 0;                  // 0 = send immediately
            // LastUsed starts at now, so a new account with a nonzero interval waits a full
            // interval before its first send.
            LastUsed = DateTime.Now;
            Timeout = 60;
            }

        public SMTP_Relay_Account( SMTP_Relay_Account from_account) 
            {
            Descriptive_Name = from_account.Descriptive_Name;

            type_relay = from_account.type_relay;
            Servername = from_account.Servername;
            Username = from_account.Username;
            Password = from_account.Password;
            IP_port = from_account.IP_port;        // SMTP port
            SSLTLS = from_account.SSLTLS;
            LocalIPAddress = from_account.LocalIPAddress;
            Sender_match = from_account.Sender_match;
            Recipient_match = from_account.Recipient_match;

            Sender_replacement = from_account.Sender_replacement;
            Sender_email_replacement = from_account.Sender_email_replacement;
            Sender_name_replacement = from_account.Sender_name_replacement;
            HELOdomain = from_account.HELOdomain;

            Override_replacement_if_private = from_account.Override_replacement_if_private;
            Only_replace_FROM_envelope = from_account.Only_replace_FROM_envelope;

            Seconds_between_uses = from_account.Seconds_between_uses;
            LastUsed = from_account.LastUsed;
            Timeout = from_account.Timeout;
            }

        public override string ToString()
            {
            return Descriptive_Name;
            }

        /// <summary>
        /// Sums the fields as base-26 numbers, so the result is one number, not a concatenation;
        /// the field order and which fields take part decide the value.
        /// </summary>
        public Base26Calculations.Base26 ToBase26( int Version)
            {
            Base26Calculations.Base26 result;

            result = new Base26Calculations.Base26( this.Descriptive_Name);

            result += new Base26Calculations.Base26( this.Servername);
            result += new Base26Calculations.Base26( this.Username);
            result += new Base26Calculations.Base26( this.Password);
            result += new Base26Calculations.Base26( this.Sender_match);
            // Any character that is not a letter or digit becomes the zero digit in Normalize, so
            // an address like "1.2" counts as "BAC".
            result += new Base26Calculations.Base26( this.LocalIPAddress);
            result += new Base26Calculations.Base26( this.IP_port.ToString());
            result += new Base26Calculations.Base26( this.type_relay.ToString());
            result += new Base26Calculations.Base26( this.HELOdomain);
            // Version 1 leaves SSLTLS out, so the same account gives a different number for
            // version 1 and version 2.
            if ( Version > 1) result += new Base26Calculations.Base26( this.SSLTLS.ToString());

            return result;
            }

// -------------------------------------------------------------
// ---- Matching, replacements -------------------------------------
// -------------------------------------------------------------

        public string[] Split_match_string( string matchstr)
            {
            // Separators include '/' and '\', so a pattern can never contain those characters.
            char[] delimiters = {',',';',' ','\n','\r','/','\\'};

            return  matchstr.Split( delimiters, StringSplitOptions.RemoveEmptyEntries);
            }

        public bool Sender_match_matches( string emailaddress)
            {
            System.Text.RegularExpressions.Regex mymatch;

            // An empty or all-separator pattern yields no entries and matches nothing, even though
            // the default "*" matches everything.
            foreach ( string matchstr in this.Split_match_string( this.Sender_match))
                {
                // The pattern must cover the whole address, because WildcardToRegex anchors it
                // with ^ and $; "a*" matches "abc@x" but "b*" does not.
                mymatch = new System.Text.RegularExpressions.Regex( WildcardToRegex( matchstr), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if ( mymatch.IsMatch( emailaddress)) 
                    return true;
                }

            return false;
            }

        public bool Recipient_match_matches( string emailaddress)
            {
            System.Text.RegularExpressions.Regex mymatch;

            foreach ( string matchstr in this.Split_match_string( this.Recipient_match))
                {
                mymatch = new System.Text.RegularExpressions.Regex( WildcardToRegex( matchstr), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if ( mymatch.IsMatch( emailaddress)) 
                    return true;
                }

            return false;
            }

        /// <summary>
        /// Only * and ? are wildcards; Escape first neutralises every other regex character, so
        /// "a.b" matches only a literal dot.
        /// </summary>
        public static String WildcardToRegex(String pattern)
            {
            // Escape turns '*' into "\*", and that escaped form is what gets replaced; for example
            // "*@x?.com" becomes "^.*@x.\.com$".
            return "^" + System.Text.RegularExpressions.Regex.Escape(pattern).
                                      Replace("\\*", ".*").
                                      Replace("\\?", ".") + "$";
            }

        /// <summary>
        /// Blocks the calling thread until Seconds_between_uses have passed since LastUsed, then
        /// claims the slot by setting LastUsed.
        /// </summary>
        public void Waitfor_send_slot()
            {
            while ( true)
                {
                    // The check and the update of LastUsed must happen under the same lock, so
                    // that two threads cannot both claim one slot.
                    lock( lock_LastUsed)
                        {
                        if ( DateTime.Now.Subtract( this.LastUsed).TotalSeconds >= this.Seconds_between_uses)
                            {
                            this.LastUsed = DateTime.Now;
                            break;
                            }
                        }

                    // Sleeps outside the lock and polls every 5 seconds, so the wait can run up to
                    // about 5 seconds past the interval.
                    Thread.Sleep( 5000);
                }
            }


        }
    }
