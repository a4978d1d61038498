/*
 * Tests for the aliased service assembly: trial licensing with its warnings, web fetches through
 * an HTTP proxy to a Python stub, password encryption, Base26 arithmetic, the mail date header and
 * IP range text. Each licensing test builds its settings in memory through the subclasses below
 * and backdates the trial start by rewriting the start of the ID. These tests change the
 * process-wide http_proxy variable and the thread culture, and each restores the old value in a
 * finally block.
 */
extern alias service;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

using Seldenix = service::Seldenix;

// The tests share ports, files beside the programs and static service state: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiSendcon.Tests
{
    public class SharedTests
    {
        /// <summary>
        /// Counts saves instead of writing them, and loads nothing, so no test touches disk and
        /// each can assert how often the licensing code persisted state.
        /// </summary>
        class TestSettings : Seldenix.Settings_with_Licensing
        {
            public int Saves;
            public override void SaveSettings() { Saves++; }
            public override void LoadSettings(bool ignore_cache) { }
        }

        /// <summary>
        /// Counts warnings instead of showing them, so the tests can check that each warning fires
        /// at most once.
        /// </summary>
        class CountingLicensing : Seldenix.LicensingWithoutUI
        {
            public int Warned5, WarnedExpired;
            public CountingLicensing(Seldenix.Settings_with_Licensing s) : base("MLTSNDCN", s) { }
            public override void do_warn_about_5_days_trial_left() { Warned5++; }
            public override void do_warn_about_license_expired() { WarnedExpired++; }
        }

        // A settings object whose trial started the given number of days ago (the ID starts with that date).
        static (TestSettings settings, CountingLicensing license) Trial_started_days_ago(int days)
        {
            var s = new TestSettings();
            var l = new CountingLicensing(s);
            Assert.True(l.At_Program_Start());
            // At_Program_Start has already created an ID, so the first eight characters are
            // replaced with the Base26 form of the backdated yyyyMMdd date, and the rest of the ID
            // is kept.
            s.ID = new service::Base26Calculations.Base26(DateTime.Today.AddDays(-days).ToString("yyyyMMdd")).ToString() + s.ID.Substring(8);
            return (s, l);
        }

        [Fact]
        public void Fresh_settings_start_the_trial_with_ID_and_Init()
        {
            var s = new TestSettings();
            var l = new CountingLicensing(s);
            Assert.True(l.At_Program_Start());
            Assert.Equal(1, l.Licensestate());
            Assert.True(l.Is_valid());
            Assert.NotEqual("", s.ID);
            Assert.NotEqual("", s.Init);
            // The first start saves exactly once, which persists the new ID and Init.
            Assert.Equal(1, s.Saves);

            // A second start keeps ID and Init.
            string id = s.ID, init = s.Init;
            Assert.True(l.At_Program_Start());
            Assert.Equal(id, s.ID);
            Assert.Equal(init, s.Init);
        }

        // -1: a start date after today (an ID written through SaveConfig, or a clock set back).
        [Theory]
        [InlineData(31)]
        [InlineData(-1)]
        public void Trial_started_31_days_ago_or_after_today_is_over_and_warns_once(int days)
        {
            // By these tests, day 31 is past the trial, and a start date one day in the future
            // also counts as over rather than as a long trial.
            var (s, l) = Trial_started_days_ago(days);
            Assert.Equal(0, l.Licensestate());
            Assert.False(l.At_Program_Start());
            Assert.False(l.Is_valid());

            // The baseline is taken after the helper, so only saves made by the warning calls are
            // counted.
            int saves = s.Saves;
            // Two expired calls give one warning. The 5-day call is silent once the trial is over.
            // The remembered flag costs exactly one extra save.
            l.Maybe_warn_about_license_expired();
            l.Maybe_warn_about_license_expired();
            l.Maybe_warn_about_5_days_trial_left();
            Assert.Equal(1, l.WarnedExpired);
            Assert.Equal(0, l.Warned5);
            Assert.True(s.Warned_about_license_expired);
            Assert.Equal(saves + 1, s.Saves);
        }

        [Fact]
        public void Five_day_warning_comes_once_in_the_last_five_days_only()
        {
            // At day 20 neither warning fires. At day 27 the trial is still running (state 1) and
            // inside the 5-day window, and two calls warn only once.
            var (s20, l20) = Trial_started_days_ago(20);
            l20.Maybe_warn_about_5_days_trial_left();
            l20.Maybe_warn_about_license_expired();
            Assert.Equal(0, l20.Warned5 + l20.WarnedExpired);

            var (s, l) = Trial_started_days_ago(27);
            Assert.Equal(1, l.Licensestate());
            l.Maybe_warn_about_5_days_trial_left();
            l.Maybe_warn_about_5_days_trial_left();
            Assert.Equal(1, l.Warned5);
            Assert.True(s.Warned_about_5_days_left);
        }

        [Fact]
        public void A_typed_activation_code_does_not_license()
        {
            // Setting Code and Activationcode directly leaves a 3-day trial in trial state and not
            // PRO.
            var (s, l) = Trial_started_days_ago(3);
            s.Code = "ABCDEFGHIJ";
            s.Activationcode = "ABCDEFGHIJKLMNOP";
            Assert.Equal(1, l.Licensestate());
            Assert.False(l.Licensed_as_PRO());

            // A future LicensedUntil with a hand-set code does not revive a trial that started 40
            // days ago.
            var (expired, le) = Trial_started_days_ago(40);
            expired.Code = "TEBAXXXXXX";
            expired.Activationcode = "ABCDEFGHIJKLMNOP";
            expired.LicensedUntil = DateTime.Today.AddDays(30).ToString("yyyyMMdd");
            Assert.Equal(0, le.Licensestate());
        }

        [Fact]
        public void WebFetch_reaches_the_licence_server_through_http_proxy_and_gives_empty_on_failure()
        {
            int port = ServiceTests.FreePort();
            // Starts the Python licence stub on a free port. This needs python3 on the PATH and
            // the stubs folder under the repository root.
            var psi = new ProcessStartInfo("python3", "\"" + Path.Combine(Repo_root(), "stubs", "licenceserver", "licenceserver.py") + "\" " + port)
            { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                try
                {
                    // Blocks until the stub prints its first line, so the requests below do not
                    // race the stub's startup.
                    p.StandardOutput.ReadLine(); // listening
                    // With the proxy pointed at the stub, the example host in the URLs is never
                    // contacted. The stub answers both pages.
                    Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
                    // The code holds a space and an ampersand and goes through AdjustStringForHTTP
                    // before it is put into the query.
                    string activate = Seldenix.WebFetch.GetWebPage("http://www.vendor.example/ordersystem/activate.aspx?product=MLTSNDLT&code="
                        + Seldenix.LicensingWithoutUI.AdjustStringForHTTP("AB CD&E") + "&init=XYZ");
                    string validate = Seldenix.WebFetch.GetWebPage("http://www.vendor.example/ordersystem/validate.aspx?product=MLTSNDLT&code=X");
                    Assert.Contains("<retcode>ERROR</retcode>", activate);
                    Assert.Contains("<retcode>FAILED</retcode>", validate);

                    // Once the stub is killed and has exited, the proxy refuses connections, which
                    // tests the failure path.
                    p.Kill();
                    p.WaitForExit();
                    // A failed request gives "" instead of an exception.
                    Assert.Equal("", Seldenix.WebFetch.GetWebPage("http://www.vendor.example/ordersystem/validate.aspx?x=1"));
                }
                finally
                {
                    // The variable is process-wide, so it is cleared even when an assertion fails.
                    // Otherwise later web requests would go to a dead port.
                    Environment.SetEnvironmentVariable("http_proxy", null);
                    if (!p.HasExited) p.Kill();
                }
            }
        }

        [Fact]
        public void Passwords_encrypt_and_decrypt_and_the_schemes_differ()
        {
            string enc = Seldenix.AES_String_Encryption_2024.Encrypt("pässwort 1", "key");
            // Two encryptions of the same text differ, yet each one decrypts back. The empty
            // string round-trips to the empty string.
            Assert.NotEqual(enc, Seldenix.AES_String_Encryption_2024.Encrypt("pässwort 1", "key"));
            Assert.Equal("pässwort 1", Seldenix.AES_String_Encryption_2024.Decrypt(enc, "key"));
            Assert.Equal("", Seldenix.AES_String_Encryption_2024.Decrypt(Seldenix.AES_String_Encryption_2024.Encrypt("", "key"), "key"));
            string old = null;
            // The older scheme may throw or return other text on the new format. The test accepts
            // either, as long as it does not recover the password.
            try { old = Seldenix.AES_String_Encryption.Decrypt(enc, "key"); } catch (Exception) { }
            Assert.NotEqual("pässwort 1", old);
        }

        [Fact]
        public void Base26_orders_negative_numbers_and_x_minus_x_is_plain_zero()
        {
            var minusB = new service::Base26Calculations.Base26("-B");
            var minusC = new service::Base26Calculations.Base26("-C");
            // If A is zero, as the subtraction below shows, then -B > -C matches -1 > -2.
            Assert.True(minusB > minusC);
            Assert.True(minusC < minusB);
            // Subtracting equal negative values gives plain "A", with no sign.
            Assert.Equal("A", (minusC - new service::Base26Calculations.Base26("-C")).ToString());
        }

        [Fact]
        public void Date_header_is_in_English_and_an_IP_range_reads_without_spaces()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // A German culture would give German day and month names. The header must stay
            // English. The offset pattern accepts any local time zone.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { Assert.Matches(@"^Mon, 05 Jan 2026 10:30:00 [+-]\d{4}$", Seldenix.Email_Utilities.GetRFC822Date(new DateTime(2026, 1, 5, 10, 30, 0))); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            // ToString puts spaces around the dash, although the input has none.
            Assert.Equal("10.0.0.1 - 10.0.0.9", new Seldenix.cIPrange("10.0.0.1-10.0.0.9").ToString());
        }

        /// <summary>
        /// CallerFilePath fills in this file's path at build time. Two steps up from
        /// tests/SharedTests.cs reach the repository root.
        /// </summary>
        static string Repo_root([CallerFilePath] string source = "") => Path.GetDirectoryName(Path.GetDirectoryName(source));
    }
}
