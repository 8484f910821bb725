using LicenseSpring;
using System.Collections.Generic;

namespace jalvoLor;

/// <summary>
/// Extra LicenseSpring settings; numeric and boolean members default to zero or false when not
/// bound.
/// </summary>
public class TWLICExtendedOptions
{
    /// <summary>
    /// Optional value Alternate Key for License Manager.
    /// </summary>
    /// <remarks>
    /// Default is null
    /// </remarks>
    public string? AlternateKey { get; set; }

    /// <summary>
    /// Optional alternate service URL for License Manager.
    /// </summary>
    /// <remarks>
    /// Default is null
    /// </remarks>
    public string? AlternateServiceURL { get; set; }

    /// <summary>
    /// Duration in seconds for the cached result of Cloud ID requests
    /// </summary>
    /// <remarks>
    /// Usually this value is 300 sec (5 min) on a client-side to reduce the load on the server and network.
    ///
    /// Useful for testing and intensive load, minimal is 60 sec.
    /// </remarks>
    public int CloudIdRequestTimeout { get; set; }

    /// <summary>
    /// Optional value Collect Network Information.
    /// </summary>
    public bool CollectNetworkInfo { get; set; }

    /// <summary>
    /// Optional custom HTTP headers added to the LSR requests.
    /// </summary>
    public List<KeyValuePair<string, string>>? CustomHeaders { get; }

    /// <summary>
    /// Enable or disable library logging.
    /// </summary>
    /// <remarks>
    /// Logging is disabled by default. Useful for debug and diagnostic purposes to collect debug traces for technical support.
    /// </remarks>
#pragma warning disable CA1822 // Mark members as static
    public bool EnableLogging { get; set; }

    /// <summary>
    /// Optional value Enable VM detection.
    /// </summary>
    /// <remarks>
    /// Default is false
    /// </remarks>
    public bool EnableVMDetection { get; set; }

    /// <summary>
    ///  Optional value Grace Period for offline mode.
    /// </summary>
    public uint GracePeriod { get; set; }

    /// <summary>
    /// Optional value Hardware ID.
    /// </summary>
    public string? HardwareID { get; set; }

    /// <summary>
    /// Optional value License File Path.
    /// </summary>
    public string? LicenseFilePath { get; set; }

    /// <summary>
    /// Optional value Network Timeout.
    /// </summary>
    public int NetworkTimeout { get; set; }

    /// <summary>
    /// Optional value Protect Offline Activation.
    /// </summary>
    /// <remarks>
    /// Default is false
    /// </remarks>
    public bool ProtectOfflineActivation { get; set; }

    /// <summary>
    /// Optional Proxy configurations, like an authentication proxy server.
    /// </summary>
    public ProxySettings? Proxy { get; set; }
}
