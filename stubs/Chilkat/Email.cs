// Stand-in for Chilkat's Email (the Chilkat component is not served here): reads a message file
// with MimeKit and answers the sender, headers and To addresses.
using System.Collections.Generic;
using System.Linq;
using MimeKit;

namespace Chilkat
{
    public class Email
    {
        private MimeMessage message = new MimeMessage();
        private List<MailboxAddress> to = new List<MailboxAddress>();

        public bool LoadEml(string path)
        {
            try
            {
                message = MimeMessage.Load(path);
                to = To_mailboxes();
                return true;
            }
            catch
            {
                message = new MimeMessage();
                to = new List<MailboxAddress>();
                return false;
            }
        }

        public string FromAddress
        {
            get
            {
                MailboxAddress from = message.From.Mailboxes.FirstOrDefault();
                return from == null ? "" : from.Address;
            }
        }

        /// <summary>The header's value, or null when the message has no such header.</summary>
        public string GetHeaderField(string name)
        {
            return message.Headers[name];
        }

        public int NumTo
        {
            get { return to.Count; }
        }

        public string GetToAddr(int index)
        {
            return (index < 0 || index >= to.Count) ? "" : to[index].Address;
        }

        // The To header may also separate its addresses with ';'. Read once, when the file is loaded.
        private List<MailboxAddress> To_mailboxes()
        {
            string raw = message.Headers[HeaderId.To];
            InternetAddressList list;
            if (raw != null && InternetAddressList.TryParse(raw.Replace(';', ','), out list))
                return list.Mailboxes.ToList();
            return message.To.Mailboxes.ToList();
        }
    }
}
