/*
 * Exercises the MultiSendcon service end to end on loopback, with the admin client reached through
 * a second extern alias. Each test writes multisendcon.cfg through
 * cMultiSendconSettings.SaveSettings. It then either starts the static SMTP listener and talks to
 * it through Smtp, or drops .eml files into queue and calls Execute_Distribution with Sink as the
 * upstream server. Results come from the files in queue, retry, ndrqueue and archive, from the
 * mails Sink stored, and from private service fields. Clean runs around every test, because xUnit
 * builds and disposes a new instance per test.
 */
extern alias service;
extern alias admin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Xunit;
using service::MultiSendconService;
using Account = service::MultiSendcon.SMTP_Relay_Account;
using IPrange = service::Seldenix.cIPrange;
using AdminClient = admin::MultiSendconAdmin.MSC_WCF_Service.MultiSendconWCFServiceClient;

namespace MultiSendcon.Tests
{
    // The service keeps its files beside its assembly and its SMTP listener in static fields,
    // so all its tests sit in this one class and run one after another.
    public class ServiceTests : IDisposable
    {
        static readonly string Dir = Path.GetDirectoryName(typeof(MSCService).Assembly.Location);
        /// <summary>
        /// The listener lives in static fields, so this flag keeps StartListening to one call per
        /// process.
        /// </summary>
        static bool listening;

        public ServiceTests() { Clean(); }
        public void Dispose() { Clean(); }

        static void Clean()
        {
            foreach (string d in new[] { "queue", "retry", "ndrqueue", "archive", "archive-out", "badmail" })
                if (Directory.Exists(Path.Combine(Dir, d))) Directory.Delete(Path.Combine(Dir, d), true);
            // File.Delete does not throw when the file is missing.
            File.Delete(Path.Combine(Dir, "multisendcon.cfg"));
        }

        static string[] Files(string folder)
        {
            string d = Path.Combine(Dir, folder);
            // A missing folder counts as empty, and only .eml files are counted.
            return Directory.Exists(d) ? Directory.GetFiles(d, "*.eml") : new string[0];
        }

        internal static int FreePort()
        {
            // Port 0 makes the system pick a free port, and stopping right away releases it for
            // the caller to bind.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static void Wait(Func<bool> done)
        {
            // Polls up to 150 times, 100 ms apart, about 15 seconds. The final assert calls done
            // once more, and a callback with side effects, such as Execute_Distribution, runs on
            // every poll.
            for (int i = 0; i < 150 && !done(); i++) Thread.Sleep(100);
            Assert.True(done());
        }

        // The licence ID begins with the first start's date, its digits written as the letters A..J.
        static string IdStartedDaysAgo(int days)
        {
            // Each digit maps to one letter, '0' to 'A' up to '9' to 'J'. The fixed tail KLMNOPQR
            // brings the ID to 16 characters, and days sets how far back the start lies.
            return new string(DateTime.Today.AddDays(-days).ToString("yyyyMMdd").Select(ch => (char)('A' + ch - '0')).ToArray()) + "KLMNOPQR";
        }

        static Account Acc(string name, int port, string rcpt)
        {
            // Empty replacement strings leave the sender alone unless a test sets them.
            return new Account { Descriptive_Name = name, Servername = "127.0.0.1", IP_port = port, Recipient_match = rcpt, Sender_name_replacement = "", Sender_email_replacement = "" };
        }

        /// <summary>
        /// Both accounts and the NDR server point at sinkPort, so every outgoing mail, NDRs
        /// included, ends up at one Sink; tests without a Sink pass 25.
        /// </summary>
        static cMultiSendconSettings Config(int smtpPort, int sinkPort, int trialDaysAgo = 0)
        {
            var c = new cMultiSendconSettings();
            c.ID = IdStartedDaysAgo(trialDaysAgo);
            c.LocalIPAddress = "127.0.0.1";
            c.LocalIPport = smtpPort;
            c.NDR_Servername = "127.0.0.1";
            c.NDR_IPport = sinkPort;
            c.NDR_Sender = "daemon@relay.example";
            c.SMTP_Relay_Accounts.Add(Acc("A", sinkPort, "*@a.example"));
            c.SMTP_Relay_Accounts.Add(Acc("B", sinkPort, "*@b.example"));
            c.SMTP_Relay_Accounts[0].Sender_replacement = true;
            c.SMTP_Relay_Accounts[0].Sender_name_replacement = "Co";
            c.SMTP_Relay_Accounts[0].Sender_email_replacement = "noreply@a.example";
            c.SaveSettings();
            return c;
        }

        // Starts the listener once; later it rereads multisendcon.cfg the way SaveConfig makes it.
        static void Listen()
        {
            if (!listening) ccSMTP_Server.StartListening();
            listening = true;
            // The flag is set before the event is signalled, so whatever wakes on the event
            // already sees the request to reread the file.
            ccSMTP_Server.Reread_Settings = true;
            ccSMTP_Server.new_connection_accepted.Set();
        }

        static MSCService Service(cMultiSendconSettings c)
        {
            var svc = new MSCService();
            // Config is private, so it is set by reflection to hand the service the saved settings
            // directly.
            typeof(MSCService).GetField("Config", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(svc, c);
            return svc;
        }

        // A file as the listener queues it.
        static void Queue(string rcpt)
        {
            Directory.CreateDirectory(Path.Combine(Dir, "queue"));
            // The X-MultiSendcon lines carry the HELO name, envelope sender and recipient ahead of
            // the headers. The file is named after the recipient, so several files can sit side by
            // side.
            File.WriteAllText(Path.Combine(Dir, "queue", rcpt + ".eml"),
                "X-MultiSendcon-HeloDomain: client.example\r\nX-MultiSendcon-Sender: <alice@local.example>\r\nX-MultiSendcon-Recipient: <" + rcpt + ">\r\n" +
                "From: Alice <alice@local.example>\r\nTo: " + rcpt + "\r\nSubject: hi\r\n\r\nHello.\r\n");
        }

        sealed class Smtp : IDisposable
        {
            readonly TcpClient tcp;
            readonly StreamReader reader;
            public readonly string Greeting;

            public Smtp(int port)
            {
                // Retries every 100 ms, giving up after about 100 failures, because the listener
                // may not be bound yet after Listen. Each failure closes the client, and the next
                // try makes a new one.
                for (int i = 0; ; i++)
                {
                    try { tcp = new TcpClient(); tcp.Connect(IPAddress.Loopback, port); break; }
                    catch (SocketException) { tcp.Close(); if (i > 100) throw; Thread.Sleep(100); }
                }
                // A 5-second read timeout turns a silent server into an exception instead of a
                // hang.
                tcp.ReceiveTimeout = 5000;
                reader = new StreamReader(tcp.GetStream(), Encoding.ASCII);
                // The server speaks first, so the greeting is read on connect; it holds the 550
                // when access is refused.
                Greeting = reader.ReadLine();
            }

            public string Say(string line)
            {
                // Sends UTF-8 ending in CRLF and reads a single reply line, which is all these
                // servers give per command.
                byte[] b = Encoding.UTF8.GetBytes(line + "\r\n");
                tcp.GetStream().Write(b, 0, b.Length);
                return reader.ReadLine();
            }

            public string ReadLine() { return reader.ReadLine(); }

            public void Dispose() { tcp.Close(); }
        }

        // Stands for the upstream SMTP server: a recipient starting with 4 or 5 gets 451 or 550.
        sealed class Sink : IDisposable
        {
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly List<string> Mails = new List<string>();
            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

            public Sink()
            {
                listener.Start();
                // Each client gets its own background thread. Dispose stops the listener,
                // AcceptTcpClient then throws, and the empty catch ends the loop.
                new Thread(() => { try { while (true) { var c = listener.AcceptTcpClient(); new Thread(() => Serve(c)) { IsBackground = true }.Start(); } } catch { } }) { IsBackground = true }.Start();
            }

            void Serve(TcpClient c)
            {
                using (c)
                {
                    var r = new StreamReader(c.GetStream());
                    var w = new StreamWriter(c.GetStream()) { NewLine = "\r\n", AutoFlush = true };
                    w.WriteLine("220 sink");
                    // env gathers the accepted MAIL and RCPT lines joined by "|", which is the
                    // prefix the relay tests match.
                    string env = "", line;
                    while ((line = r.ReadLine()) != null)
                    {
                        string u = line.ToUpperInvariant();
                        if (u.StartsWith("RCPT") && line.Contains("<4")) w.WriteLine("451 try later");
                        else if (u.StartsWith("RCPT") && line.Contains("<5")) w.WriteLine("550 no such user");
                        else if (u.StartsWith("MAIL") || u.StartsWith("RCPT")) { env += line + "|"; w.WriteLine("250 ok"); }
                        else if (u == "DATA")
                        {
                            w.WriteLine("354 go");
                            // A stored mail is the envelope line, a line break, then each data
                            // line up to the lone dot.
                            var sb = new StringBuilder(env).AppendLine();
                            while ((line = r.ReadLine()) != null && line != ".") sb.AppendLine(line);
                            // Serve threads add mails while the test reads them, hence the lock.
                            lock (Mails) Mails.Add(sb.ToString());
                            w.WriteLine("250 stored");
                        }
                        else if (u == "QUIT") { w.WriteLine("221 bye"); break; }
                        else { if (u == "RSET") env = ""; w.WriteLine("250 ok"); }
                    }
                }
            }

            public void Dispose() { listener.Stop(); }
        }

        [Fact]
        public void Smtp_in_answers_splits_the_message_per_account_archives_it_and_refuses_other_addresses()
        {
            var c = Config(FreePort(), 25);
            c.Enable_Archiving = true;
            c.LimitAccessIPs = true;
            // Only loopback is allowed, so this client passes the access check.
            c.LimitAccessIPranges.Add(new IPrange { startIP = IPAddress.Loopback, endIP = IPAddress.Loopback });
            c.SaveSettings();
            Listen();
            using (var s = new Smtp(c.LocalIPport))
            {
                Assert.StartsWith("220 ", s.Greeting);
                // MAIL before HELO gets 503, and the empty recipient <> below gets 500.
                Assert.StartsWith("503 ", s.Say("MAIL FROM:<alice@local.example>"));
                Assert.StartsWith("250 ", s.Say("HELO client.example"));
                Assert.StartsWith("250 ", s.Say("MAIL FROM:<alice@local.example>"));
                Assert.StartsWith("500 ", s.Say("RCPT TO:<>"));
                Assert.StartsWith("250 ", s.Say("RCPT TO:<bob@a.example>"));
                Assert.StartsWith("250 ", s.Say("RCPT TO:<carol@b.example>"));
                Assert.StartsWith("354 ", s.Say("DATA"));
                // 15 bytes before the 2-byte letters: the first 1024-byte read ends inside one of them
                Assert.StartsWith("250 ", s.Say("Subject: hi\r\n\r\n" + new string('é', 600) + "\r\n."));
                Assert.StartsWith("221 ", s.Say("QUIT"));
            }
            var queued = Files("queue").Select(File.ReadAllText).ToList();
            // One message with a recipient for A and one for B becomes two queue files, each
            // naming only its own recipient, while the archive keeps a single copy.
            Assert.Equal(2, queued.Count);
            Assert.Single(queued, q => q.Contains("X-MultiSendcon-Recipient: <bob@a.example>") && !q.Contains("carol"));
            Assert.All(queued, q => Assert.Contains(new string('é', 600), q));
            Assert.Single(Files("archive"));

            c.LimitAccessIPranges[0] = new IPrange { startIP = IPAddress.Parse("10.0.0.1"), endIP = IPAddress.Parse("10.0.0.9") };
            c.LocalIPport = FreePort();
            c.SaveSettings();
            Listen();
            using (var s = new Smtp(c.LocalIPport))
                Assert.StartsWith("550 ", s.Greeting);
        }

        [Fact]
        public void Relay_sends_through_the_matching_account_with_the_sender_replaced()
        {
            using (var sink = new Sink())
            {
                var svc = Service(Config(FreePort(), sink.Port));
                Queue("bob@a.example");
                // the receiver still holds the file at the first try to read it
                using (File.Open(Path.Combine(Dir, "queue", "bob@a.example.eml"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    svc.Execute_Distribution();
                // Delivery still happens once the lock is released, and the queue ends up empty.
                Wait(() => sink.Mails.Count == 1 && Files("queue").Length == 0);
                // The envelope sender and the From header both carry account A's replacement
                // address.
                Assert.StartsWith("MAIL FROM:<noreply@a.example>|RCPT TO:<bob@a.example>|", sink.Mails[0]);
                Assert.Contains("<noreply@a.example>", sink.Mails[0].Split('\n').Single(l => l.StartsWith("From:")));
            }
        }

        [Fact]
        public void Relay_moves_a_4xx_to_retry_and_turns_a_5xx_into_an_NDR_sent_through_the_NDR_server()
        {
            using (var sink = new Sink())
            {
                var svc = Service(Config(FreePort(), sink.Port));
                Queue("451@a.example");
                Queue("550@b.example");
                // Execute_Distribution reruns on every poll until the NDR reaches Sink and the 451
                // mail sits in retry.
                Wait(() => { svc.Execute_Distribution(); return sink.Mails.Count == 1 && Files("retry").Length == 1; });
                Assert.StartsWith("MAIL FROM:<daemon@relay.example>|RCPT TO:<alice@local.example>|", sink.Mails[0]);
                Assert.Contains("550 no such user", sink.Mails[0]);
                Assert.Empty(Files("queue"));
                // the distribution loop finds the entry the sending thread made for the retry file
                var retries = (List<Retry_Queue_Entry>)typeof(MSCService).GetField("Retry_Queue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(svc);
                // The first retry is set 5 minutes ahead, and ndrqueue is empty once the NDR has
                // been sent.
                Assert.Equal(5, Assert.Single(retries).minutes_to_next_retry);
                Assert.Empty(Files("ndrqueue"));
            }
        }

        [Fact]
        public void Config_round_trips_with_encrypted_passwords_clamps_threads_and_resets_on_a_tampered_licence()
        {
            // The fixed port 2600 is never bound, since no listener is started here.
            var c = Config(2600, 25);
            c.SMTP_Relay_Accounts[0].Password = "s3cret!";
            c.Max_Threads = 40;
            c.Code = "TAMPERME42";
            c.SaveSettings();
            string path = Path.Combine(Dir, "multisendcon.cfg"), text = File.ReadAllText(path);
            // The password is not in the file as plain text, yet LoadSettings gives it back.
            Assert.DoesNotContain("s3cret!", text);

            var r = new cMultiSendconSettings();
            r.LoadSettings(true);
            Assert.Equal("s3cret!", r.SMTP_Relay_Accounts[0].Password);
            // 40 comes back as 25, so loading caps Max_Threads at 25.
            Assert.Equal(25, r.Max_Threads);
            Assert.Equal("TAMPERME42", r.Code);

            // Changing one character of Code, 42 to 43, makes the load reset Code to "" and drop
            // the accounts, while ID and LocalIPport survive.
            File.WriteAllText(path, text.Replace("TAMPERME42", "TAMPERME43"));
            r.LoadSettings(true);
            Assert.Equal("", r.Code);
            Assert.Empty(r.SMTP_Relay_Accounts);
            Assert.Equal(c.ID, r.ID);
            Assert.Equal(2600, r.LocalIPport);
        }

        [Fact]
        public void After_the_trial_each_connection_gets_550_and_is_closed_and_the_expiry_is_mailed()
        {
            // 40 days back puts the ID's start date past the trial.
            var c = Config(FreePort(), 25, 40);
            c.LicenseNotificationEmail = "admin@local.example";
            c.SaveSettings();
            Listen();
            // Both connections are greeted with 550 and closed, so ReadLine gives null. Yet
            // ndrqueue holds a single notice to LicenseNotificationEmail.
            for (int i = 0; i < 2; i++)
                using (var s = new Smtp(c.LocalIPport))
                {
                    Assert.StartsWith("550 MultiSendcon trial expired", s.Greeting);
                    Assert.Null(s.ReadLine());
                }
            Assert.Contains("To: admin@local.example", File.ReadAllText(Assert.Single(Files("ndrqueue"))));
        }

        [Fact]
        public void Admin_client_loads_and_saves_the_config_and_reads_the_log_over_WCF()
        {
            var c = Config(FreePort(), 25);
            c.LimitAccessIPranges.Add(new IPrange { startIP = IPAddress.Parse("10.0.0.1"), endIP = IPAddress.Parse("10.0.0.9") });
            c.SaveSettings();
            var uri = new Uri("http://127.0.0.1:" + FreePort() + "/MultiSendconService/");
            // Built from the type, so WCF creates the MSCService instances itself, and they serve
            // the settings saved above.
            var host = new ServiceHost(typeof(MSCService), uri);
            host.AddServiceEndpoint(typeof(IMultiSendconWCFService), new BasicHttpBinding(), "");
            host.Open();
            try
            {
                var client = new AdminClient(new BasicHttpBinding(), new EndpointAddress(uri));
                var got = client.LoadConfig();
                Assert.Equal("B", got.SMTP_Relay_Accounts[1].Descriptive_Name);
                // The address range crosses WCF intact, which is checked through its text form.
                Assert.Equal("10.0.0.9", got.LimitAccessIPranges[0].endIP.ToString());
                got.SMTP_Relay_Accounts[0].Password = "pw";
                got.Max_Threads = 3;
                // SaveConfig writes multisendcon.cfg, as the fresh LoadSettings shows with the new
                // password and 3 threads, which is under the cap of 25.
                client.SaveConfig(got);
                var r = new cMultiSendconSettings();
                r.LoadSettings(true);
                Assert.Equal("pw", r.SMTP_Relay_Accounts[0].Password);
                Assert.Equal(3, r.Max_Threads);

                // After Reconnect_to_log, getNextLogLine is called until it returns "". The logged
                // text must end one of the lines, which may carry a prefix.
                MSCService.log("wcf test line");
                client.Reconnect_to_log();
                var lines = new List<string>();
                for (string l; (l = client.getNextLogLine()) != "";) lines.Add(l);
                Assert.Contains(lines, l => l.EndsWith("wcf test line"));
            }
            finally
            {
                // Closing in finally frees the port even when an assertion fails.
                host.Close();
            }
        }
    }
}
