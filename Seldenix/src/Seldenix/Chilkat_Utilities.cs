/*
 * Turns the SMTP session log of a Chilkat MailMan into a readable server reply: either the last
 * line of the log, or the first line carrying a 4xx or 5xx status code. When the trimmed log has
 * two characters or fewer, both methods fall back to LastSmtpStatus, shown as "[no connection]"
 * when it is 0. If no error line is found, the error finder falls back to the last-line
 * extraction.
 */
using System;

namespace Seldenix
{
    class Chilkat_Utilities
    {
        public static string get_smtp_answer_from_mailman(Chilkat.MailMan mailman)
        {
            string tmpchars;
            tmpchars = mailman.SmtpSessionLog.Trim();

            if (tmpchars.Length > 2)
            {
                tmpchars = tmpchars.Replace("<CRLF>", "\r\n");
                // cut off last CRLF
                if (tmpchars.Substring(tmpchars.Length - 2, 2) == "\r\n") tmpchars = tmpchars.Substring(0, tmpchars.Length - 2);
                // Drops one leading character at a time while a CRLF remains, so only the text
                // after the last line break is left. The loop stops once the '\r' is gone, which
                // leaves a stray '\n' for the next line to remove. Example: "220 hi\r\n250 ok"
                // becomes "\n250 ok" and then "250 ok".
                while ((tmpchars.IndexOf("\r\n") >= 0) && (tmpchars.Length > 1))
                    tmpchars = tmpchars.Substring(1);
                if ((tmpchars.Length > 1) && (tmpchars.Substring(0, 1) == "\n")) tmpchars = tmpchars.Substring(1);
            }
            else tmpchars = mailman.LastSmtpStatus.ToString();

            if (tmpchars == "0") tmpchars = "[no connection]";

            return tmpchars;
        }

        public static string get_smtp_first_error_in_answers_from_mailman(Chilkat.MailMan mailman)
        {
            string tmpchars;
            tmpchars = mailman.SmtpSessionLog.Trim();

            if (tmpchars.Length > 2)
            {
                tmpchars = tmpchars.Replace("<CRLF>", "\n");
                string[] lines = tmpchars.Split(new char[] { '\n' });
                foreach (string line in lines)
                {
                    string trimmed_line = line.Trim();

                    if (trimmed_line.IndexOf(" ") >= 0)
                    {
                        int errcode = 0;
                        // The first space-delimited token is read as the status code; a token that
                        // does not parse leaves errcode at 0, so that line is skipped. Example:
                        // "550 5.1.1 unknown" gives 550 and is returned.
                        int.TryParse(trimmed_line.Substring(0, trimmed_line.IndexOf(" ")), out errcode);

                        if ((errcode >= 400) && (errcode <= 599))
                        {
                            return trimmed_line;
                        }
                    }
                }

                // if we didn't find any error message, lets return something, anyway
                return get_smtp_answer_from_mailman(mailman);
            }
            else
            {
                tmpchars = mailman.LastSmtpStatus.ToString();
                if (tmpchars == "0") tmpchars = "[no connection]";
                return tmpchars;
            }

        }
    }
}
