using System.ComponentModel;
using System.Reflection;
using Serilog;

namespace jalvoLor.Common;
internal static class Extensions
{
    /// <summary>
    /// Gets the description attribute value for the specified property.
    /// Useful for tooltips in MAUI and WPF, and menus as well.
    /// </summary>
    /// <typeparam name="T">The type.  Must be a reference type.</typeparam>
    /// <param name="obj">The object instance. Cannot be null.</param>
    /// <param name="propertyName">Name of the property.  Cannot be null or empty.</param>
    /// <returns>The description string or the property name.  Does not return null.</returns>
    /// <exception cref="ArgumentNullException">Thrown when obj is null.</exception>
    /// <exception cref="ArgumentException">Thrown when propertyName is null or empty.</exception>
    public static string GetDescription<T>(this T obj, string propertyName) where T : class
    {
        ArgumentNullException.ThrowIfNull(obj);
        if (string.IsNullOrWhiteSpace(propertyName))
        {
            throw new ArgumentException("Property name cannot be null or empty.", nameof(propertyName));
        }

        // Only public properties are found, and inherit is false for the attribute lookup. An
        // unknown name throws rather than returning the name.
        var descriptionAttribute = obj.GetType().GetProperty(propertyName) is { } prop
            ? prop.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute
            : throw new ArgumentException($"Property '{propertyName}' not found on type '{obj.GetType().Name}'.");
        
        // A property without a Description falls back to its own name.
        return descriptionAttribute?.Description ?? propertyName;
    }

    /// <summary>
    /// Gets the display name attribute value for the specified property.
    /// Useful for tooltips in MAUI and WPF, and menus as well.
    /// </summary>
    /// <typeparam name="T">The type.  Must be a reference type.</typeparam>
    /// <param name="obj">The object instance. Cannot be null.</param>
    /// <param name="propertyName">Name of the property.  Cannot be null or empty.</param>
    /// <returns>The display name string or the property name.  Does not return null.</returns>
    /// <exception cref="ArgumentNullException">Thrown when obj is null.</exception>
    /// <exception cref="ArgumentException">Thrown when propertyName is null or empty.</exception>
    public static string GetDisplayName<T>(this T obj, string propertyName) where T : class
    {
        ArgumentNullException.ThrowIfNull(obj);
        if (string.IsNullOrWhiteSpace(propertyName))
        {
            throw new ArgumentException("Property name cannot be null or empty.", nameof(propertyName));
        }

        // Same lookup rules as GetDescription, but for DisplayName.
        var displayNameAttribute = obj.GetType().GetProperty(propertyName) is { } prop
            ? prop.GetCustomAttributes(typeof(DisplayNameAttribute), false).FirstOrDefault() as DisplayNameAttribute
            : throw new ArgumentException($"Property '{propertyName}' not found on type '{obj.GetType().Name}'.");
        
        return displayNameAttribute?.DisplayName ?? propertyName;
    }

    /// <summary>
    /// Gets a formatted label from the display name attribute of the specified property.
    /// Appends a colon to the display name to create a proper UI label.
    /// </summary>
    /// <typeparam name="T">The type.  Must be a reference type.</typeparam>
    /// <param name="obj">The object instance. Cannot be null.</param>
    /// <param name="propertyName">Name of the property.  Cannot be null or empty.</param>
    /// <returns>The display name with a colon appended.  Does not return null.</returns>
    public static string GetLabelFromDisplayName<T>(this T obj, string propertyName) where T : class
    {
        // For ActivatedMessage this gives "Activation Message:".
        return obj.GetDisplayName(propertyName) + ":";
    }

    /// <summary>
    /// Gets the description attribute value for an enum member, or the field name if not found.
    /// Useful for tooltips in MAUI and WPF, and menus as well.
    /// </summary>
    /// <param name="value">The enum value.</param>
    /// <returns>The description string or member name.  Does not return null.</returns>
    public static string GetEnumDescription(this Enum value) {
        // A boxed null enum gives an empty string instead of throwing.
        if (value == null)
        {
            return string.Empty;
        }

        // A combined flags value such as "A, B" matches no member and falls back to its text.
        var field = value.GetType().GetMember(value.ToString());
        if (field is not {Length: > 0})
        {
            return value.ToString();
        }
        
        object[] attributes = field[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
        // Only the first Description attribute is used.
        return attributes is {Length: > 0}
            ? ((DescriptionAttribute)attributes.ElementAt(0)).Description
            : value.ToString();
    }

    /// <summary>
    /// Determines whether the specified string is null or empty.
    /// </summary>
    /// <param name="value">The string to check. Can be null.</param>
    /// <returns>true if the string is null or empty; otherwise, false.</returns>
    public static bool IsNullOrEmpty(this string? value)
    {
        return string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// Converts an hours value to days by rounding up.
    /// Any fractional day is counted as a full day.
    /// </summary>
    /// <param name="hours">The hours value to convert.</param>
    /// <returns>The number of days, rounded up.</returns>
    /// <example>
    /// 23 hours → 1 day (rounded up from 0.9583... days)
    /// 24 hours → 1 day
    /// 49 hours → 3 days (rounded up from 2.0416... days)
    /// </example>
    public static uint ToDays(this uint hours)
    {
        // Floor division: hours / 24 gives whole days
        var days = hours / 24;
        
        // Check if there's a remainder (fractional part)
        var remainder = hours % 24;
        
        // If there's any remainder, round up by adding 1
        if (remainder > 0)
        {
            days += 1;
        }
        
        return days;
    }

    /// <summary>
    /// Checks if the device is connected to any network.
    /// </summary>
    /// <returns>True if network connections are available, otherwise false.</returns>
    public static bool AreThereNetworkConnections() {
        try {
            // This reports only that some interface is up, not that the internet is reachable.
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        } catch(Exception ex) {
            // Any failure is treated as no network.
            Log.Error("Failed to check if the network is available", ex);
            return false;
        }
    }

    /// <summary>
    /// Checks if the internet is accessible via ping to a Google DNS server, then Cloudflare.
    /// </summary>
    /// <returns>True if internet is connected, otherwise false.</returns>
    public static bool IsInternetConnected() {
        try {
            // Google Main DNS first.
            if(PingHost(GOOGLEMAINDNS)) {
                return true;
            }

            return PingHost(CLOUDFARE);
        } catch(Exception ex) {
            Log.Error($"Disconnect {ex.Message}");
            // Fail and Assume No Internet
        }
        return false;
    }

    /// <summary>
    /// Asynchronously checks if a website is up by sending a GET request to the specified URI.
    /// </summary>
    /// <param name="uri">The URI to check.</param>
    /// <returns>True if the website is up (returns success status code), otherwise false.</returns>
    public static async Task<bool> IsWebsiteUpAsync(this Uri uri) {
        try {
            // A new client is made per call, with the default timeout, and disposed on return.
            using var client = new HttpClient();
            var response = await client.GetAsync(uri);
            // Redirects that end in a success code count as up. Any other status, or any
            // exception, gives false.
            return response.IsSuccessStatusCode;
        } catch(Exception ex) {
            Log.Error($"IsWebsiteUpAsync {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Pings the specified host name using standard ICMP.
    /// </summary>
    /// <param name="host">The host IP to ping (e.g., "8.8.8.8").</param>
    /// <returns>True if the ping was successful, otherwise false.</returns>
    public static bool PingHost(string host) {
        try {
            // Parse accepts only IP literals. A host name throws, is caught, and is reported as
            // not up.
            return PingHost(System.Net.IPAddress.Parse(host));
        } catch(Exception ex) {
            Log.Error($"PingHost {ex.Message}");
            // Fail and Assume Not Up.
            return false;
        }
    }

    /// <summary>
    /// Pings the specified host IP address using standard ICMP.
    /// </summary>
    /// <param name="host">The host IP address.</param>
    /// <returns>True if the ping was successful, otherwise false.</returns>
    public static bool PingHost(this System.Net.IPAddress host) {
        Log.Debug($"PingHost {host}");
        // TTL 128 with the don't-fragment flag set.
        var pingOptions = new System.Net.NetworkInformation.PingOptions(128, true);
        using var pingSender = new System.Net.NetworkInformation.Ping();

        // A 32-byte zero payload, kept small so don't-fragment never applies.
        byte[] buffer = new byte[32];
        System.Net.NetworkInformation.PingReply? reply = null;
        try {
            // The timeout is in milliseconds. A reply with any status other than Success falls
            // through to false.
            reply = pingSender.Send(host, PINGTIMOUT, buffer, pingOptions);
            if(reply is {Status: System.Net.NetworkInformation.IPStatus.Success}) {
                Log.Debug($"PingHost {host} Success {reply.RoundtripTime} ms");
                return true;
            }
        } catch(Exception ex) {
            Log.Error(ex, "PingException");
        }
        Log.Debug($"PingHost {host} failed {reply?.Status.ToString() ?? string.Empty}");
        return false;
    }

    private const string GOOGLEMAINDNS = "8.8.8.8";
    private const string GOOGLEMAINDNS2 = "8.8.4.4";
    private const string CLOUDFARE = "1.1.1.1";

    /// <summary>
    /// 500 ms per ping, which bounds how long IsInternetConnected blocks the calling thread.
    /// </summary>
    public const int PINGTIMOUT = 500;
}
