// Stand-in for Chilkat's MailMan (the Chilkat component is not served here): sends MIME text
// over SMTP with MailKit and looks up MX hosts with DnsClient. The session log holds the
// client's commands and the server's replies, each line ended by "<CRLF>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using DnsClient;
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace Chilkat
{
    public class MailMan
    {
        public string SmtpHost = "";
        public int SmtpPort = 25;
        public bool SmtpSsl = false;
        public bool StartTLS = false;
        public string HeloHostname = "";
        public string SmtpUsername = "";
        public string SmtpPassword = "";
        public string ClientIpAddress = "";
        /// <summary>Seconds to wait for the server.</summary>
        public int ReadTimeout = 30;
        /// <summary>Picks implicit SSL for port 465 and STARTTLS for port 587.</summary>
        public bool AutoFix = true;

        public string LastErrorText { get; private set; } = "";

        private SmtpClient client;
        private SessionLogger logger = new SessionLogger();

        /// <summary>
        /// This stub ignores the code and always returns true, whereas Chilkat's UnlockComponent
        /// checks the code and returns false when it does not unlock the component.
        /// </summary>
        public bool UnlockComponent(string unlockCode)
        {
            // MailKit needs no unlocking.
            return true;
        }

        public string SmtpSessionLog
        {
            get { return logger.Text; }
        }

        /// <summary>The last SMTP reply code; 0 when no connection was made.</summary>
        public int LastSmtpStatus
        {
            get { return logger.LastStatus; }
        }

        public bool SendMime(string fromAddr, string recipients, string mimeText)
        {
            CloseSmtpConnection();
            LastErrorText = "";
            logger = new SessionLogger();

            MimeMessage message;
            List<MailboxAddress> to = new List<MailboxAddress>();
            try
            {
                message = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(mimeText)));
                foreach (string rcpt in recipients.Split(','))
                    if (rcpt.Trim() != "")
                        to.Add(Envelope_address(rcpt));
                if (to.Count == 0) throw new ArgumentException("No recipients.");
            }
            catch (Exception ex)
            {
                LastErrorText = "SendMime: " + ex.Message;
                return false;
            }

            SecureSocketOptions security = SecureSocketOptions.None;
            if (StartTLS) security = SecureSocketOptions.StartTls;
            if (SmtpSsl) security = SecureSocketOptions.SslOnConnect;
            if (AutoFix && SmtpPort == 465) security = SecureSocketOptions.SslOnConnect;
            if (AutoFix && SmtpPort == 587) security = SecureSocketOptions.StartTls;

            client = new SmtpClient(logger);
            try
            {
                client.Timeout = ReadTimeout * 1000;
                if (HeloHostname != "") client.LocalDomain = HeloHostname;
                if (ClientIpAddress != "" && ClientIpAddress != "default")
                    client.LocalEndPoint = new IPEndPoint(IPAddress.Parse(ClientIpAddress), 0);
                client.CheckCertificateRevocation = false;
                client.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;

                client.Connect(SmtpHost, SmtpPort, security);
                if (SmtpUsername != "" && (client.Capabilities & SmtpCapabilities.Authentication) != 0)
                    client.Authenticate(SmtpUsername, SmtpPassword);
                client.Send(message, Envelope_address(fromAddr), to);
                return true;
            }
            catch (Exception ex)
            {
                SocketException sex = ex as SocketException;
                if (sex != null && (sex.SocketErrorCode == SocketError.HostNotFound || sex.SocketErrorCode == SocketError.NoData || sex.SocketErrorCode == SocketError.TryAgain))
                    LastErrorText = "SendMime to " + SmtpHost + ": Cannot get host by name (" + ex.Message + ")";
                else
                    LastErrorText = "SendMime to " + SmtpHost + ":" + SmtpPort + ": " + ex.Message;
                if (logger.LastReply != "")
                    LastErrorText += "\r\nLast reply: " + logger.LastReply;
                CloseSmtpConnection();
                return false;
            }
        }

        public bool CloseSmtpConnection()
        {
            if (client == null) return true;
            bool clean = true;
            try
            {
                // The QUIT exchange stays out of the session log and LastSmtpStatus.
                logger.Paused = true;
                if (client.IsConnected) client.Disconnect(true);
            }
            catch
            {
                clean = false;
            }
            finally
            {
                logger.Paused = false;
                client.Dispose();
                client = null;
            }
            return clean;
        }

        /// <summary>MX hosts of the address's domain, by preference; empty when the look-up fails.</summary>
        public StringArray MxLookupAll(string emailAddress)
        {
            StringArray hosts = new StringArray();
            try
            {
                string domain = emailAddress.Trim().Trim('<', '>');
                if (domain.IndexOf("@") >= 0) domain = domain.Substring(domain.LastIndexOf("@") + 1);

                LookupClient lookup = new LookupClient();
                IDnsQueryResponse response = lookup.Query(domain, QueryType.MX);
                foreach (DnsClient.Protocol.MxRecord mx in response.Answers.MxRecords().OrderBy(r => r.Preference))
                    hosts.Append(mx.Exchange.Value.TrimEnd('.'));
                if (response.HasError) LastErrorText = "MxLookupAll " + domain + ": " + response.ErrorMessage;
            }
            catch (Exception ex)
            {
                LastErrorText = "MxLookupAll: " + ex.Message;
            }
            return hosts;
        }

        private static MailboxAddress Envelope_address(string address)
        {
            string trimmed = (address ?? "").Trim();
            MailboxAddress mailbox;
            if (trimmed != "" && MailboxAddress.TryParse(trimmed, out mailbox)) return mailbox;
            return new MailboxAddress("", trimmed.Trim('<', '>'));
        }

        /// <summary>Collects the session's lines for SmtpSessionLog; message data is left out.</summary>
        private class SessionLogger : IProtocolLogger
        {
            private readonly StringBuilder log = new StringBuilder();
            private string client_partial = "";
            private string server_partial = "";
            private bool in_data = false;
            private bool skip_reply = false;

            public bool Paused;
            public int LastStatus;
            public string LastReply = "";

            public IAuthenticationSecretDetector AuthenticationSecretDetector { get; set; }

            public string Text
            {
                get { lock (log) return log.ToString(); }
            }

            public void LogConnect(Uri uri)
            {
            }

            public void LogClient(byte[] buffer, int offset, int count)
            {
                if (Paused || in_data) return;
                byte[] copy = new byte[count];
                Array.Copy(buffer, offset, copy, 0, count);
                if (AuthenticationSecretDetector != null)
                    foreach (AuthenticationSecret secret in AuthenticationSecretDetector.DetectSecrets(buffer, offset, count))
                        for (int i = 0; i < secret.Length; i++)
                            copy[secret.StartIndex - offset + i] = (byte)'*';

                client_partial += Encoding.UTF8.GetString(copy);
                int end;
                while (!in_data && (end = client_partial.IndexOf("\r\n")) >= 0)
                {
                    string line = client_partial.Substring(0, end);
                    client_partial = client_partial.Substring(end + 2);
                    // A RSET after a refusal and its reply stay out, so the refusal stays the last reply.
                    if (line.Equals("RSET", StringComparison.OrdinalIgnoreCase))
                    {
                        skip_reply = true;
                        continue;
                    }
                    Add_line(line);
                    // BDAT is followed by the message data at once.
                    if (line.StartsWith("BDAT ", StringComparison.OrdinalIgnoreCase)) in_data = true;
                }
                if (in_data) client_partial = "";
            }

            public void LogServer(byte[] buffer, int offset, int count)
            {
                if (Paused) return;
                in_data = false;
                server_partial += Encoding.UTF8.GetString(buffer, offset, count);
                int end;
                while ((end = server_partial.IndexOf("\n")) >= 0)
                {
                    string line = server_partial.Substring(0, end).TrimEnd('\r');
                    server_partial = server_partial.Substring(end + 1);
                    if (skip_reply)
                    {
                        if (line.Length < 4 || line[3] != '-') skip_reply = false;
                        continue;
                    }
                    Add_line(line);
                    int status;
                    if (line.Length >= 3 && int.TryParse(line.Substring(0, 3), out status) && (line.Length == 3 || line[3] == ' ' || line[3] == '-'))
                    {
                        LastStatus = status;
                        LastReply = line;
                        // After "354" the client sends the message data.
                        if (status == 354) in_data = true;
                    }
                }
            }

            private void Add_line(string line)
            {
                lock (log) log.Append(line).Append("<CRLF>");
            }

            public void Dispose()
            {
            }
        }
    }
}
