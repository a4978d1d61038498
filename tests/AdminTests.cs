/*
 * Covers the admin program's Validation helpers and the OK handler of FormConfig. The helper tests
 * build an ErrorProvider, a TextBox and, where needed, a TabControl in code. They check that a
 * true return means a fault and matches whether error text was set. The FormConfig test hosts
 * Service, an in-memory implementation of the admin's WCF contract, on a free loopback port and
 * points the form at it through cMultiSendconSettingsClient. What reaches Service.SaveConfig is
 * then exactly what OK sent.
 */
extern alias admin;
using System;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using admin::MultiSendconAdmin;
using Svc = admin::MultiSendconAdmin.MSC_WCF_Service;
using Xunit;

public class AdminTests
{
    /// <summary>
    /// .local is refused in any letter case, and so are text without an @ and a display-name form
    /// such as Bob &lt;...&gt;; other domains pass.
    /// </summary>
    [Theory]
    [InlineData("admin@example.com", false)]
    [InlineData("admin@corp.local", true)]
    [InlineData("admin@Corp.LOCAL", true)]
    [InlineData("no address", true)]
    [InlineData("Bob <admin@example.com>", true)]
    [InlineData("admin@relay.example", false)]
    public void IsEmailNotDotLocal_refuses_local_domains_and_shows_the_page(string text, bool fault)
    {
        var ep = new ErrorProvider();
        var tc = new TabControl();
        var page = new TabPage();
        tc.TabPages.Add(new TabPage());
        tc.TabPages.Add(page);
        var tb = new TextBox { Text = text };
        // On a fault the check selects the page that holds the field, here index 1; without a
        // fault SelectedIndex stays 0.
        Assert.Equal(fault, Validation.IsEmailNotDotLocal(tb, ep, tc, page));
        Assert.Equal(fault, ep.GetError(tb) != "");
        Assert.Equal(fault ? 1 : 0, tc.SelectedIndex);
    }

    /// <summary>
    /// 10 and 300 pass, so both bounds are inclusive; 9, 301 and text that is not a number are
    /// faults.
    /// </summary>
    [Theory]
    [InlineData("10", false)]
    [InlineData("300", false)]
    [InlineData("9", true)]
    [InlineData("301", true)]
    [InlineData("ten", true)]
    public void IsNumberMinMax_keeps_both_bounds(string text, bool fault)
    {
        var ep = new ErrorProvider();
        var tb = new TextBox { Text = text };
        Assert.Equal(fault, Validation.IsNumberMinMax(tb, 10, 300, ep));
        Assert.Equal(fault, ep.GetError(tb) != "");
    }

    /// <summary>
    /// ServiceHost accepts a ready-made instance only when the service behaviour is
    /// InstanceContextMode.Single, and the test keeps that instance so it can read Saved.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class Service : Svc.IMultiSendconWCFService
    {
        /// <summary>
        /// Saved stays null until SaveConfig arrives, so null after OK means nothing was sent.
        /// </summary>
        public Svc.cMultiSendconSettings Saved;
        public Svc.cMultiSendconSettings LoadConfig() { return Saved; }
        public void SaveConfig(Svc.cMultiSendconSettings config) { Saved = config; }
        public string getNextLogLine() { return ""; }
        public void Reconnect_to_log() { }
        public string getVersion() { return ""; }
    }

    static T Field<T>(FormConfig f, string name)
    {
        return (T)typeof(FormConfig).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
    }

    [Fact]
    public void FormConfig_OK_saves_the_checked_fields_through_the_service()
    {
        var uri = new Uri("http://127.0.0.1:" + MultiSendcon.Tests.ServiceTests.FreePort() + "/MultiSendconService/");
        var service = new Service();
        var host = new ServiceHost(service, uri);
        host.AddServiceEndpoint(typeof(Svc.IMultiSendconWCFService), new BasicHttpBinding(), "");
        host.Open();
        try
        {
            var binding = new BasicHttpBinding { SendTimeout = TimeSpan.FromSeconds(20) };
            var f = new FormConfig { Config = new cMultiSendconSettingsClient(new Svc.MultiSendconWCFServiceClient(binding, new EndpointAddress(uri))) };
            // This account, added before OK, checks that the account list travels with the other
            // settings.
            f.Config.SMTP_Relay_Accounts.Add(new admin::MultiSendcon.SMTP_Relay_Account { Descriptive_Name = "A" });
            Field<ComboBox>(f, "cbLocalIP").Items.Add("127.0.0.1");
            Field<ComboBox>(f, "cbLocalIP").SelectedIndex = 0;
            Field<TextBox>(f, "tbIPport").Text = "2525";
            Field<TextBox>(f, "tbNDR_SMTP_Server").Text = "127.0.0.1";
            Field<TextBox>(f, "tbNDR_Port").Text = "25";
            Field<TextBox>(f, "tbNDRSender").Text = "postmaster@example.com";
            Field<CheckBox>(f, "cbNotifyExpire").Checked = true;
            // A .local address for the expiry notice, with cbNotifyExpire checked, is the one
            // invalid field, so the first OK must be refused.
            Field<TextBox>(f, "tbNotifyExpire").Text = "admin@corp.local";
            Field<ComboBox>(f, "comboRetry").SelectedIndex = 4;
            Field<TextBox>(f, "tbMax_Threads").Text = "40";
            Field<TextBox>(f, "tbLogfileLength").Text = "5000";
            MethodInfo ok = typeof(FormConfig).GetMethod("btnOK_Click", BindingFlags.NonPublic | BindingFlags.Instance);

            ok.Invoke(f, new object[] { null, EventArgs.Empty });
            Assert.Null(service.Saved);
            // The refusal switches the tab control to tpLicense.
            Assert.Same(Field<TabPage>(f, "tpLicense"), Field<TabControl>(f, "tcConfigpages").SelectedTab);

            Field<TextBox>(f, "tbNotifyExpire").Text = "admin@example.com";
            ok.Invoke(f, new object[] { null, EventArgs.Empty });
            Assert.Equal(2525, service.Saved.LocalIPport);
            Assert.Equal("admin@example.com", service.Saved.LicenseNotificationEmail);
            Assert.Equal(4, service.Saved.Retry_Scheme);
            // 40 was typed but 25 arrives, and Service stores whatever it gets, so the cap at 25
            // is applied on the admin side.
            Assert.Equal(25, service.Saved.Max_Threads);
            Assert.Equal(5000, service.Saved.MaxLogfileLines);
            Assert.Equal("A", service.Saved.SMTP_Relay_Accounts[0].Descriptive_Name);
        }
        finally
        {
            // Closing in finally frees the port even when an assertion fails.
            host.Close();
        }
    }
}
