/*
 * Drives three admin dialogs without showing them. Each test sets the dialog's input object, fills
 * its private controls through reflection, runs the private load or click handler directly, and
 * then checks DialogResult and the bound object. The cases show input reaching the object only
 * when the checks pass; a refused dialog leaves the earlier values in place.
 */
extern alias admin;
using System;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using admin::MultiSendconAdmin;
using Xunit;

public class AdminDialogTests
{
    /// <summary>
    /// GetField returns null for an unknown name, so a renamed control fails here with a
    /// NullReferenceException rather than with an assertion.
    /// </summary>
    static T Field<T>(object form, string name)
    {
        return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    /// <summary>
    /// The handlers take a sender and event data, so null and EventArgs.Empty are passed for those
    /// two parameters.
    /// </summary>
    static void Call(object form, string method)
    {
        form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
    }

    [Theory]
    [InlineData("10.0.0.1", "10.0.0.255", true)]
    [InlineData("10.0.0.1", "10.0.0", false)]
    [InlineData("::1", "10.0.0.1", false)]
    public void IPrangeForm_OK_only_with_two_IPv4_addresses(string start, string end, bool ok)
    {
        IPrangeForm form = new IPrangeForm();
        form.range = new admin::Seldenix.cIPrange { startIP = IPAddress.Parse("192.168.1.1"), endIP = IPAddress.Parse("192.168.1.9") };
        // prefill copies range into the text boxes, which the next line checks before the boxes
        // are overwritten.
        form.prefill();
        Assert.Equal("192.168.1.1", Field<TextBox>(form, "tbStartIP").Text);
        Field<TextBox>(form, "tbStartIP").Text = start;
        Field<TextBox>(form, "tbEndIP").Text = end;
        Call(form, "btnOK_Click");
        Assert.Equal(ok, form.DialogResult == DialogResult.OK);
        Assert.Equal(ok ? start + " - " + end : "192.168.1.1 - 192.168.1.9", form.range.ToString());
    }

    [Theory]
    [InlineData("", "127.0.0.1", "60", false)]
    [InlineData("relay", "127.0.0.1", "301", false)]
    [InlineData("relay", "127.0.0.1", "300", true)]
    public void FormSMTP_Account_OK_only_after_checks_pass(string name, string server, string timeout, bool ok)
    {
        // The name "old" lets the last assertions tell whether OK wrote into the account.
        admin::MultiSendcon.SMTP_Relay_Account ac = new admin::MultiSendcon.SMTP_Relay_Account { Descriptive_Name = "old" };
        FormSMTP_Account form = new FormSMTP_Account { Account = ac, Accountslist = new System.Collections.Generic.List<admin::MultiSendcon.SMTP_Relay_Account>() };
        Call(form, "FormSMTP_Account_Load");
        Field<TextBox>(form, "tbDescriptiveName").Text = name;
        Field<TextBox>(form, "tbServername").Text = server;
        // In the data cases an empty name or a timeout of 301 is refused while 300 passes, so 300
        // is the largest accepted timeout.
        Field<TextBox>(form, "tbTimeout").Text = timeout;
        Field<ComboBox>(form, "cbSSLTLS").SelectedIndex = 2;
        Field<RadioButton>(form, "rbSpecificSenders").Checked = true;
        Field<TextBox>(form, "tbSenderMask").Text = "*@example.com";
        Call(form, "btnOK_Click");
        Assert.Equal(ok, form.DialogResult == DialogResult.OK);
        Assert.Equal(ok ? "relay" : "old", ac.Descriptive_Name);
        // A refused dialog leaves the account's starting values: Timeout 60, SSLTLS 0 and
        // Sender_match "*".
        Assert.Equal(ok ? 300 : 60, ac.Timeout);
        Assert.Equal(ok ? 2 : 0, ac.SSLTLS);
        Assert.Equal(ok ? "*@example.com" : "*", ac.Sender_match);
    }

    [Fact]
    public void FormTestSMTPrelay_refuses_invalid_address_before_sending()
    {
        // defaultTo "nobody" has no domain part, and the test checks that this is caught before
        // any server answer is written.
        FormTestSMTPrelay form = new FormTestSMTPrelay { active_SMTP = new admin::MultiSendcon.SMTP_Relay_Account { Servername = "127.0.0.1", IP_port = 1 }, defaultFrom = "a@example.com", defaultTo = "nobody" };
        Call(form, "FormTestSMTPrelay_Load");
        Call(form, "btnSend_Click");
        // Error text on tbTo together with an empty tbAnswer shows that the check ran and no reply
        // came back.
        Assert.NotEqual("", Field<ErrorProvider>(form, "errorProvider1").GetError(Field<TextBox>(form, "tbTo")));
        Assert.Equal("", Field<TextBox>(form, "tbAnswer").Text);
    }
}
