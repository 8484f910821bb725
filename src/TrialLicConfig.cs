using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LicenseSpring;
using System.ComponentModel;
using jalvoLor;
using twLogStatic;
namespace jalvoLor;
/// <summary>
/// Holds one process-wide manager. Instance stays null until Initialize is called, so it must be
/// set before anything reads it.
/// </summary>
public static class LMan
{
    public static ITWLicManager Instance { get; private set; }

    public static void Initialize(ITWLicManager instance)
    {
        // Calling this again replaces the previous instance for every caller.
        Instance = instance;
    }
}
public class TrialLicConfig
{
    /// <summary>
    /// ApiKey for license activation and Server Api Access.
    /// </summary>
    public string ApiKey { get; set; }
    /// <summary>
    /// product identifier as set in Portal --> Software
    /// </summary>
    public string ProductCode { get; set; }
    /// <summary>
    /// A null argument leaves every value unchanged. Otherwise ProductCode and AppName are
    /// overwritten, and set to empty when the license data lacks them. AppVersion is only changed
    /// when version info is present.
    /// </summary>
    public void UpdateFromLicenseInfo(LicenseInfo licenseInfo)
    {
        if (licenseInfo is null)
            return;

        // ApiKey, SharedKey, ServerCheckTimeLimitDays and ExtendedOptions are never touched here.
        ProductCode = licenseInfo?.ProductCode ?? string.Empty;
        AppName = licenseInfo?.ProductName ?? string.Empty;
        if (licenseInfo?.VersionInfo is not null)
        {
            AppVersion = licenseInfo?.VersionInfo.Version ?? string.Empty;

        }
    }
    /// <summary>
    /// Name of the Application
    /// </summary>
    [DisplayName("Application Name")]
    public string AppName { get; set; }
    /// <summary>
    /// Activation server Checkk Interval. services check in with the activation server.
    /// </summary>
    public int ServerCheckTimeLimitDays { get; set; } = 7;
    /// <summary>
    /// Application Version
    /// </summary>
    [DisplayName("Application Version")]
    public string AppVersion { get; set; }
    /// <summary>
    /// This has no initializer, so it is null unless configuration or a caller assigns it.
    /// </summary>
    public LSRLICExtendedOptions ExtendedOptions { get; set; }
    /// <summary>
    /// When activating on maps, Setting this will activate both maps and server with the same SharedKey.
    /// </summary>
    public string SharedKey { get; set; }
}
public class LSRLICExtendedOptions
{
    /// <summary>
    /// Alternate key for identifying machine (instead of default system ID).
    /// It should be unique on all machines, OR if same on multiple machines, it must always stay the same for a specific machine.
    /// This overrides key/var COMPUTER_KEY_FOR_DUPLICATE_CLONES usage, so do not use them together.
    /// Please, see also key/var COMPUTER_KEY_FOR_DUPLICATE_CLONES.
    /// </summary>
    public string AlternateKey { get; set; } = null;
    /// <summary>
    /// Alternate service URL (instead of default https://api.licensespring.com).
    /// This also replaces 'www.licensespring.com' server, used for clock alignment process;
    public string AlternateServiceURL { get; set; } = null;
    /// <summary>
    /// Timeout for Google Cloud request id, default is 0 - no timeout.<br />
    /// 0 - disabled. Int value from 500 to 60000 to set timeout in milliseconds.Long overload.<br />
    /// Google cloud request id is used when COMMUNICATION_TYPE is set to LICENSE_SERVER_WITH_CLOUD.
    /// </summary>
    public int CloudIdRequestTimeout { get; set; } = 0;
    /// <summary>
    /// Add basic network details which are then send to the server with each request.
    /// </summary>
    public bool CollectNetworkInfo { get; set; } = false;
    /// <summary>
    /// This is get-only, so configuration binding and callers can add headers but cannot replace
    /// the list.
    /// </summary>
    public List<KeyValuePair<string, string>> CustomHeaders { get; } = [];
    /// <summary>
    /// Add or remove logging.
    /// Check LoggingPathTemp() If WriteLogsFile line fails to work.
    /// </summary>
    public bool EnableLogging { get; set; }
    /// <summary>
    /// Make changes in parameters of machine's hardware identification, that is used for licensing (available starting from version 4.0).
    /// </summary>
    public bool EnableVMDetection { get; set; } = false;
    /// <summary>
    /// Grace period value in seconds after expiration, set 0 to disable this feature (default)
    /// </summary>
    public uint GracePeriod { get; set; }
    /// <summary>
    /// Alternate hardware id that is used in licensing, if you set one here, it will be used instead of system hardware id.
    /// </summary>
    public string HardwareID { get; set; }
    /// <summary>
    /// Path to license file. file util the reletive or root directory path
    /// </summary>
    public string LicenseFilePath { get; set; }
    /// <summary>
    /// Timeout for network requests, default is 10 seconds
    /// </summary>
    public int NetworkTimeout { get; set; }
    /// <summary>
    /// Enable offline request protection, default is false
    /// </summary>
    // Protect this application's offline activation feature from being switched to non-PCS calls. Returns "Offline key is expired or is in the wrong format or is unauthorized for this product" error when the protection works. Calls from outside this application will work as usual (with the same error if the key is used at ALL).
    public bool ProtectOfflineActivation { get; set; }
    /// <summary>
    /// A null value means no proxy is set in these options.
    /// </summary>
    public ProxySettings Proxy { get; set; } = null;
}
