namespace MultiSendconAdmin
{
    /// <summary>
    /// Texts for the licence states 0..3 that FormConfig shows on the licence tab.
    /// </summary>
    internal class licensestrings
    {
        internal static string strLicensestate0 = "The trial period is over.";
        internal static string strLicensestate1 = "Trial version";
        internal static string strLicensestate2 = "Licensed";
        internal static string strLicensestate3 = "The licence period is over.";
    }
}
