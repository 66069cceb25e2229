using System;

namespace NorriLia
{
    /// <summary>
    /// Licence state of the signed-in account. Only the sign-in (AccountHandling) fills it from the
    /// server's account answer.
    /// </summary>
    public static class License
    {
        public static bool IsInTrial { get; internal set; }
        public static bool IsLicensed { get; internal set; }
        public static DateTime? LicensedTo { get; internal set; }
        public static DateTime SignedUp { get; internal set; }
    }
}
