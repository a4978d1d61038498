/*
 * Adds dialog-driven licensing on top of LicensingWithoutUI: a trial warning, activation from a
 * volume license file, interactive activation, and online revalidation. All three network paths
 * build a query URL from the product names and the shared Settings, fetch it with
 * WebFetch.GetWebPage, and read the text between the first <retcode> and </retcode> tags.
 * Activations store Code, Activationcode and LicensedUntil in Settings and call SaveSettings. A
 * Licensestate() value of 2 makes volume activation return early. Activation repeats while the
 * value is below 2, and revalidation contacts the server only at 2 or above.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Security.Cryptography;
using symeDor;

namespace Seldenix
{
    public class Licensing : LicensingWithoutUI
    {
        public Licensing(string softwarename, Settings_with_Licensing inSettings)
            : base(softwarename, inSettings)
        {

        }
        public Licensing(string softwarename_standard, string softwarename_pro, Settings_with_Licensing inSettings)
            : base(softwarename_standard, softwarename_pro, inSettings)
        {

        }
        /// <summary>
        /// Shows the five-days-left trial dialog modally; the call blocks until the user closes it.
        /// </summary>
        public override void do_warn_about_5_days_trial_left()
        {
            TrialExpiresIn5Days trialfiveleft;

            trialfiveleft = new TrialExpiresIn5Days();
            trialfiveleft.ShowDialog();

        }

        /// <summary>
        /// Uses only the first line of volumelicense.dat next to the executing assembly, trimmed
        /// and uppercased. Nothing happens if the file is missing, empty, or Licensestate() is 2.
        /// The machine name is sent as the license name, with an empty email. On a failed reply the
        /// caller's form is shown and nothing is saved. On success LicensedUntil is cleared.
        /// </summary>
        public void Activate_Volumelicense_if_file_present(Form FormActivationFailure)
        {
            // check whether there is a file volumelicense.dat in the Directory we are running in.
            // if yes, read it and retrieve activation code for a lifetime license
            // automated. THIS FILE SHOULD BE REMOVED when doing the service for the customer.

            // THIS IS INTENDED FOR VOLUME/INSTALLATION PURPOSES ONLY
            // do not use it unless your company has an enterprise license

            string tmpstr;
            String directory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            tmpstr = directory + "\\volumelicense.dat";

            if (System.IO.File.Exists(tmpstr) == false) return;

            if (Licensestate() == 2) return;

            using (System.IO.StreamReader file = new System.IO.StreamReader(tmpstr))
            {
                string currcode = file.ReadLine();
                if (currcode == null) return;

                currcode = currcode.Trim().ToUpper();

                string alt_product_str = "";
                if (swname_pro != "")
                {
                    alt_product_str = "&altproduct=" + swname_pro;
                }

                // The altproduct parameter is added only when a pro name exists. The code and the
                // names pass through AdjustStringForHTTP, while the product name and Init are
                // inserted as they are.
                string activatequery = (String.Format("http://www.vendor.example/ordersystem/activate.aspx?product={0}" + alt_product_str + "&code={1}&init={2}&licensename={3}&email={4}", swname_standard, LicensingWithoutUI.AdjustStringForHTTP(currcode), Settings.Init, LicensingWithoutUI.AdjustStringForHTTP(System.Environment.MachineName), LicensingWithoutUI.AdjustStringForHTTP("")));

                string fetched_page = WebFetch.GetWebPage(activatequery);
                string returncode = "";
                // The offset 9 is the length of "<retcode>". For example, in
                // "<retcode>ABC</retcode>" the closing tag is at 12, which gives Substring(9,
                // 12-0-9) = "ABC". A missing tag leaves returncode "", which counts as a failure.
                if (fetched_page.IndexOf("<retcode>") >= 0)
                    if (fetched_page.IndexOf("</retcode>") > 0)
                        returncode = fetched_page.Substring(fetched_page.IndexOf("<retcode>") + 9, fetched_page.IndexOf("</retcode>") - fetched_page.IndexOf("<retcode>") - 9);

                if ((returncode == "") || (returncode.IndexOf("ERROR") >= 0))
                {
                    FormActivationFailure.ShowDialog();
                    return;
                }
                else
                {
                    Settings.Code = currcode;
                    Settings.Activationcode = returncode;
                    Settings.LicensedUntil = "";
                    Settings.SaveSettings();
                }
            }
        }


        public void Activate()
        {
            activatelicense frmactivate = new activatelicense();
            if (frmactivate.ShowDialog() == DialogResult.OK)
            {
                activatingform frmAct;
                frmAct = new activatingform();
                frmAct.Show();
                frmAct.label1.Show();
                frmAct.Refresh();

                // The entered code is saved before the server replies, so it stays in Settings
                // even if activation then fails or is cancelled.
                Settings.Code = frmactivate.Licensecode;
                Settings.SaveSettings();

                string alt_product_str = "";
                if (swname_pro != "")
                {
                    alt_product_str = "&altproduct=" + swname_pro;
                }


                string activatequery = (String.Format("http://www.vendor.example/ordersystem/activate.aspx?product={0}" + alt_product_str + "&code={1}&init={2}&licensename={3}&email={4}", swname_standard, LicensingWithoutUI.AdjustStringForHTTP(frmactivate.Licensecode),
                    Settings.Init,
                    LicensingWithoutUI.AdjustStringForHTTP(frmactivate.Licensee),
                    LicensingWithoutUI.AdjustStringForHTTP(frmactivate.Email)));

                string tmppage = WebFetch.GetWebPage(activatequery);
                frmAct.Close();

                string returncode = "";
                if (tmppage.IndexOf("<retcode>") >= 0)
                    if (tmppage.IndexOf("</retcode>") > 0)
                        returncode = tmppage.Substring(tmppage.IndexOf("<retcode>") + 9, tmppage.IndexOf("</retcode>") - tmppage.IndexOf("<retcode>") - 9);


                // On an empty or ERROR reply, the failure dialog offers the query URL and takes a
                // code typed by hand. Cancel leaves the loop. After a success returncode is reset,
                // so if Licensestate() is still below 2, the next pass shows the failure dialog
                // again.
                do
                {

                    if ((returncode == "") || (returncode.IndexOf("ERROR") >= 0))
                    {

                        activationfailed frmActivationFailure;
                        frmActivationFailure = new activationfailed();
                        frmActivationFailure.url = activatequery;
                        if (frmActivationFailure.ShowDialog() == DialogResult.OK) returncode = frmActivationFailure.retcode;
                        else break;
                    }
                    else
                    {

                        Settings.Activationcode = returncode;
                        // Ten-character codes starting with "TE" are time-limited. The third and
                        // fourth characters are letters with A=0, and the day count is
                        // 10×first+second. For example, "TEBC" gives 10×1+2 = 12 days. A count
                        // above 100 becomes 0. LicensedUntil is stored as yyyyMMdd; any other code
                        // clears it.
                        if (Settings.Code.Length == 10)
                            if (Settings.Code.Substring(0, 2) == "TE")
                            {
                                int testlicensedays;
                                testlicensedays = (10) * (Settings.Code[2] - 65) + (Settings.Code[3] - 65);
                                if (testlicensedays > 100) testlicensedays = 0;

                                DateTime currLiUntil;
                                currLiUntil = DateTime.Now + new TimeSpan(testlicensedays, 0, 0, 0);
                                Settings.LicensedUntil = currLiUntil.Year.ToString("D4") + currLiUntil.Month.ToString("D2") +
                                            currLiUntil.Day.ToString("D2");
                            }
                            else Settings.LicensedUntil = "";
                        else Settings.LicensedUntil = "";

                        Settings.SaveSettings();
                        returncode = "";
                    }

                } while (Licensestate() < 2);



            }
        }


        /// <summary>
        /// Returns true without a network call while Licensestate() is below 2. Otherwise it
        /// queries with the pro name when Licensed_as_PRO() is true. It returns false only when the
        /// retcode text is exactly "FAILED"; a missing tag or any exception yields true.
        /// </summary>
        public bool Validate_license_online()
        {

            if (Licensestate() < 2) return true;

            try
            {
                string revalidatequery;

                string swname_used = swname_standard;
                if (Licensed_as_PRO()) swname_used = swname_pro;


                revalidatequery = (String.Format("http://www.vendor.example/ordersystem/validate.aspx?product={0}&code={1}&init={2}&computername={3}&username={4}", swname_used, Settings.Code,
                   Settings.Init, LicensingWithoutUI.AdjustStringForHTTP(System.Environment.MachineName), LicensingWithoutUI.AdjustStringForHTTP(System.Environment.UserName)));

                string tmppage = WebFetch.GetWebPage(revalidatequery);

                if (tmppage.IndexOf("<retcode>") >= 0)
                    if (tmppage.IndexOf("</retcode>") > 0)
                        return (tmppage.Substring(tmppage.IndexOf("<retcode>") + 9, tmppage.IndexOf("</retcode>") - tmppage.IndexOf("<retcode>") - 9) != "FAILED");
            }
            catch (Exception)
            {
                // do nothing - wrong parameters were passed, therefore return true
            }
            return true;

        }
    }


}
