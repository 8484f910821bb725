using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Reflection;
using twLogStatic;

internal static class Extensions
{
    public const int PINGTIMOUT = 1000; // Timeout in milliseconds
    private const string GOOGLEMAINDNS = "8.8.8.8";
    private const string GOOGLEMAINDNS2 = "8.8.4.4";
    private const string CLOUDFARE = "1.1.1.1";
    /// <summary>
    /// Looks up the property on the runtime type, not on T, so properties of a derived class are
    /// found. Throws when obj is null, the name is blank, or the property does not exist. Returns
    /// the name itself when no DescriptionAttribute is present.
    /// </summary>
    public static string GetDescription<T>(this T? obj, string propertyName) where T : class
    {
        if (obj is null)
            throw new ArgumentNullException(nameof(obj));
        if (string.IsNullOrWhiteSpace(propertyName))
            throw new ArgumentException("Property name cannot be null or empty.", nameof(propertyName));
        PropertyInfo? property = obj.GetType().GetProperty(propertyName)
            ?? throw new ArgumentException($"Property '{propertyName}' not found on type '{obj.GetType().Name}'.");
        var attribute = property.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as
            DescriptionAttribute;
        return attribute?.Description ?? propertyName; // Return the property name if no description is found
    }
    /// <summary>
    /// Same rules as GetDescription, but it reads DisplayNameAttribute instead.
    /// </summary>
    public static string GetDisplayName<T>(this T? obj, string propertyName) where T : class
    {
        if (obj is null)
            throw new ArgumentNullException(nameof(obj));
        if (string.IsNullOrWhiteSpace(propertyName))
            throw new ArgumentException("Property name cannot be null or empty.", nameof(propertyName));
        PropertyInfo? property = obj.GetType().GetProperty(propertyName)
            ?? throw new ArgumentException($"Property '{propertyName}' not found on type '{obj.GetType().Name}'.");
        var attribute = property.GetCustomAttributes(typeof(DisplayNameAttribute), false).FirstOrDefault() as
            DisplayNameAttribute;
        return attribute?.DisplayName ?? propertyName; // Return the property name if no display name is found
    }
    public static string GetLabelFromDisplayName<T>(this T? obj, string propertyName) where T : class
    {
        return GetDisplayName(obj, propertyName) + ":";

    }
    public static string GetEnumDescription(this Enum value)
    {
        if (value == null)
            return string.Empty;

        // For a value that matches no single named member, such as combined flags or an undefined
        // number, ToString yields no member name. In that case the plain string form is returned.
        MemberInfo[]? members = value.GetType().GetMember(value.ToString());
        if (members != null && members.Length != 0)
        {
            var attributes = members[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Length != 0)
                return ((DescriptionAttribute)attributes.ElementAt(0)).Description;
        }
        return value.ToString(); // Return the enum name if no attribute is found
    }
    public static bool IsNullOrEmpty(this string? value)
    {
        return string.IsNullOrEmpty(value);
    }
    public static uint ToDays(this uint hours)
    {
        // Integer division floors, so a partial day is rounded up below. Example: 49 hours gives 2
        // full days plus 1 hour, so 3; 48 gives exactly 2; 0 gives 0.
        uint days = hours / 24;
        if (hours % 24 > 0) // If there are remaining hours, increment days
        {
            days++;
        }
        return days;
    }
    #region Network
    /// <summary>
    /// Quick check if the internet is available. It might not be connected to the internet No Ping Test Is done Here.
    /// </summary>
    /// <returns>True if the internet is available; otherwise, false.</returns>
    public static bool IsInternetAvailable()
    {
        try
        {
            // This only reports that some network interface is up. It does not show that the
            // internet can be reached; IsInternetConnectedAsync does that with pings.
            return NetworkInterface.GetIsNetworkAvailable(); // Returns true if the computer is connected to a network and network connections are enabled.

        }
        catch (Exception ex)
        {
            LLog.AppLog.Error("Failed to check if the network is available", ex);
            return false;
        }
    }
    public async static Task<bool> IsInternetConnectedAsync()
    {
        try
        {   // Check if at least one of the hosts is reachable.
            // The || operators short-circuit, so the hosts are pinged one after another and the
            // later ones are only tried when an earlier one fails. The worst case is about three
            // ping timeouts.
            return await PingHostAsync(GOOGLEMAINDNS) ||
                  await PingHostAsync(GOOGLEMAINDNS2) ||
                  await PingHostAsync(CLOUDFARE);
        }
        catch (Exception ex)
        {
            LLog.AppLog.Error($"Disconnect {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Checks if a website is up by sending an HTTP GET request.
    /// </summary>
    /// <param name="uri">The URI of the website to check.</param>
    /// <returns>True if the website is up; otherwise, false.</returns>
    public async static Task<bool> IsWebsiteUpAsync(this Uri uri)
    {
        try
        {
            // A new HttpClient is created and disposed on every call. Any exception, including DNS
            // or connection failure, is logged and reported as false.
            using (var client = new System.Net.Http.HttpClient())
            {
                var response = await client.GetAsync(uri);
                return response.IsSuccessStatusCode; // Returns true if the status code is in the range 200-299
            }
        }
        catch (Exception ex)
        {
            LLog.AppLog.Error($"IsWebsiteUpAsync {ex.Message}");
            return false;
        }
    }
    public async static Task<bool> PingHostAsync(string host)
    {
        try
        {
            // IPAddress.Parse accepts only a literal address, not a host name. A name or malformed
            // string throws here and is logged and reported as unreachable.
            return await PingHostAsync(System.Net.IPAddress.Parse(host));
        }
        catch (Exception ex)
        {
            LLog.AppLog.Error($"PingHost {ex.Message}");
            return false;
        }
    }
    /// <summary>
    /// Pings the specified host and returns true if the host is reachable.
    /// </summary>
    public async static Task<bool> PingHostAsync(this System.Net.IPAddress host)
    {
        LLog.AppLog.Debug($"PingHost {host}");
        // With Don't Fragment set, a reply that would need fragmenting fails instead of being
        // split up. The 32-byte buffer keeps the packet small.
        var options = new PingOptions(128, true); // TTL = 128, Don't Fragment = true
        using var pingSender = new Ping();
        var buffer = new byte[32];
        PingReply? reply = null;
        try
        {
            // Send the ping request asynchronously
            reply = await pingSender.SendPingAsync(host, PINGTIMOUT, buffer, options);
            // Any status other than Success, including a timeout, falls through to the failure log
            // and returns false rather than throwing.
            if (reply is not null && reply.Status == IPStatus.Success)
            {
                LLog.AppLog.Debug($"PingHost {host} Success {reply.RoundtripTime} ms");
                // Return true if the ping is successful

                return true;
            }
        }
        catch (Exception pingException)
        {
            LLog.AppLog.Error("PingException", pingException);
        }

        LLog.AppLog.Debug($"PingHost {host} failed {reply?.Status.ToString() ?? string.Empty}");
        return false;
    }
    #endregion
}
