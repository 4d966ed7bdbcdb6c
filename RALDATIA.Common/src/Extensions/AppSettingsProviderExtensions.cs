/*
 * Reads the Application.DisableServerCertificateValidation setting from an app settings provider,
 * treating a missing value as false.
 */
namespace RALDATIA.Common.Extensions
{
    public static class AppSettingsProviderExtensions
    {
        public static bool GetDisableServerCertificateValidation(this IAppSettingsProvider appSettingsProvider)
        {
            return appSettingsProvider.GetValueOrDefault("Application.DisableServerCertificateValidation", false);
        }
    }
}
