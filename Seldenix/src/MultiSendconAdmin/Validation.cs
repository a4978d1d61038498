/*
 * Each check trims the box text before testing it. The compound checks run the simpler check first
 * and return on its failure, so a box carries just one message. The overloads that take a
 * TabControl wrap a basic check in OnPage, which brings the given page to the front only when that
 * check failed. No check clears an earlier error, so callers clear the provider first and combine
 * results with |= so that every field is tested.
 */
using System;
using System.Windows.Forms;
using Seldenix;

namespace MultiSendconAdmin
{
    /// <summary>
    /// Field checks for the dialogs. Each returns true when the field is faulty and then sets the
    /// error provider's message on it; the TabControl overloads also bring the field's page to
    /// the front.
    /// </summary>
    public static class Validation
    {
        /// <summary>
        /// Passes the text through to Conversions unchanged; the checks below call it only after
        /// IsNumber has accepted the text.
        /// </summary>
        public static Int32 String_to_Int32_or_zero(string instr)
        {
            return Conversions.String_to_Int32_or_zero(instr);
        }

        private static bool Fault(Control c, ErrorProvider ep, string message)
        {
            ep.SetError(c, message);
            return true;
        }

        /// <summary>
        /// Returns the fault flag unchanged so the overloads stay one-liners; when several fields
        /// on different pages fail, the page of the last failed check ends up selected.
        /// </summary>
        private static bool OnPage(bool fault, TabControl tc, TabPage tp)
        {
            if (fault)
                tc.SelectedTab = tp;
            return fault;
        }

        public static bool NotEmpty(TextBox tb, ErrorProvider ep)
        {
            if (tb.Text.Trim() == "")
                return Fault(tb, ep, "must have a value");
            return false;
        }

        public static bool NotEmpty(TextBox tb, ErrorProvider ep, TabControl tc, TabPage tp)
        {
            return OnPage(NotEmpty(tb, ep), tc, tp);
        }

        public static bool IsNumber(TextBox tb, ErrorProvider ep)
        {
            if (!Conversions.String_Int32_is_convertable(tb.Text.Trim()))
                return Fault(tb, ep, "must be a number");
            return false;
        }

        public static bool IsNumberNotZero(TextBox tb, ErrorProvider ep)
        {
            if (IsNumber(tb, ep))
                return true;
            // IsNumber has already passed, so a zero result here comes from the value that was
            // entered.
            if (String_to_Int32_or_zero(tb.Text.Trim()) == 0)
                return Fault(tb, ep, "must not be zero");
            return false;
        }

        public static bool IsNumberNotZero(TextBox tb, ErrorProvider ep, TabControl tc, TabPage tp)
        {
            return OnPage(IsNumberNotZero(tb, ep), tc, tp);
        }

        /// <summary>
        /// Both bounds are inclusive: with min 1 and max 65535, "0" fails and "65535" passes.
        /// </summary>
        public static bool IsNumberMinMax(TextBox tb, int min, int max, ErrorProvider ep)
        {
            if (IsNumber(tb, ep))
                return true;
            int n = String_to_Int32_or_zero(tb.Text.Trim());
            if (n < min || n > max)
                return Fault(tb, ep, String.Format("must be between {0} and {1}", min, max));
            return false;
        }

        public static bool IsEmail(TextBox tb, ErrorProvider ep)
        {
            if (!Email_Utilities.IsValidEmail(tb.Text.Trim()))
                return Fault(tb, ep, "must be a valid email address");
            return false;
        }

        public static bool IsEmail(TextBox tb, ErrorProvider ep, TabControl tc, TabPage tp)
        {
            return OnPage(IsEmail(tb, ep), tc, tp);
        }

        public static bool IsEmailNotDotLocal(TextBox tb, ErrorProvider ep)
        {
            if (IsEmail(tb, ep))
                return true;
            // The lowercase comparison also catches ".LOCAL", and only the end of the whole
            // address is tested, so "local" elsewhere in the domain is allowed.
            if (tb.Text.Trim().ToLower().EndsWith(".local"))
                return Fault(tb, ep, "must be an address outside .local");
            return false;
        }

        public static bool IsEmailNotDotLocal(TextBox tb, ErrorProvider ep, TabControl tc, TabPage tp)
        {
            return OnPage(IsEmailNotDotLocal(tb, ep), tc, tp);
        }
    }
}
