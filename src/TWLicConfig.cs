using LicenseSpring;
using Microsoft.Extensions.Configuration;
using System.ComponentModel;

namespace jalvoLor;

/// <summary>
/// Bound from the "TWLicConfig" configuration section; ProductCode and SharedKey are marked
/// non-null but are not checked when bound.
/// </summary>
public class TWLicConfig
{
    public string? ApiKey { get; set; }

    /// <summary>
    /// Name of the product
    /// </summary>
    [DisplayName("Application Name")]
    public string? AppName { get; set; }

    /// <summary>
    /// Version of the product
    /// </summary>
    [DisplayName("Application Version")]
    public string? AppVersion { get; set; }

    public TWLICExtendedOptions? ExtendedOptions { get; set; }

    /// <summary>
    /// Defaults to 7 days when the setting is absent.
    /// </summary>
    public int ServerCheckTimeLimitDays { get; set; } = 7;

    public string ProductCode { get; set; } = default!;

    /// <summary>
    /// API Key for License Online Portal
    /// </summary>
    public string SharedKey { get; set; } = default!;

    /// <summary>
    /// Sets this TWLicConfig 'ProductCode', 'AppName' and 'AppVersion' from the passed LicenseInfo
    /// </summary>
    public void UpdateFromLicenseInfo(LicenseInfo licenseInfo)
    {
        // A null argument changes nothing, so the current values stay.
        if (licenseInfo == null)
        {
            return;
        }

        // Missing product code or name overwrite existing values with empty strings.
        ProductCode = licenseInfo?.ProductCode ?? string.Empty;
        AppName = licenseInfo?.ProductName ?? string.Empty;
        // AppVersion changes only when version info is present.
        if (licenseInfo?.VersionInfo != null)
        {
            AppVersion = licenseInfo?.VersionInfo.Version ?? string.Empty;
        }
    }

    public string? StoreURIPath { get; set; }
    public string? PortalURIPath { get; set; }
    public string? GeneralHelpPath { get; set; }

}
