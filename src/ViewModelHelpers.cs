/*
 * Holds display strings for user-based and key-based authorization.
 */
namespace jalvoLor
{
    internal static class ViewModelHelpers
    {
        public const string STR_AUTHUSERBASED = "User-based";
        public const string STR_AUTHKEYBASED = "LicenseKey-based";
    }
}
