/*
 * Carries a snapshot of license, trial, grace-period and product details as nullable properties,
 * so an unset value reads null rather than a default. Setters are internal, so only code in this
 * assembly fills an instance, and other code reads it through ILicenseInfo or the class.
 * DisplayName attributes give readable labels to UI that reads component-model metadata, and
 * ToString prints a short subset of the fields.
 */
using LicenseSpring;
using System;
using System.ComponentModel;
using System.Text;

namespace jalvoLor;

public class LicenseInfo : ILicenseInfo
{
    /// <summary>
    /// Backing field for IsSubscriptionGracePeriodStarted; the property adds no logic over it.
    /// </summary>
    private bool? _isSubscriptionGracePeriodStarted;

    [DisplayName("Authorization Type")]
    public AuthorizationType? AuthorizationType { get; internal set; }

    public int? Days_Remaining { get; internal set; }

    public int? Days_Since_Check { get; internal set; }

    public DateTime? GracePeriodEndDateTime { get; internal set; }

    public double? GracePeriodHoursRemaining { get; internal set; }

    public bool? IsGracePeriodStarted { get; internal set; }

    public bool? IsSubscriptionGracePeriodStarted { get => _isSubscriptionGracePeriodStarted; internal set => _isSubscriptionGracePeriodStarted = value; }

    public bool? IsTrial { get; internal set; }

    [DisplayName("Is Trial Allowed")]
    public bool? IsTrialAllowed { get; internal set; }

    public bool? IsValid { get; internal set; }

    [DisplayName("License File Full Path")]
    public string? LicenseFileFullPath { get; internal set; }

    public string? LicenseKey { get; internal set; }

    [DisplayName("License Type")]
    public LSRLicenseType? LicenseType { get; internal set; }

    public uint? Max_Activations { get; internal set; }

    [DisplayName("Product Code")]
    public string? ProductCode { get; internal set; }

    [DisplayName("Product Name")]
    public string? ProductName { get; internal set; }

    public DateTime? StartDate { get; internal set; }

    public string? Status { get; internal set; }

    public uint? SubscriptionGracePeriod { get; internal set; }

    public uint? Times_Activated { get; internal set; }

    public int? TotalCount { get; internal set; }

    public uint? Transfer_Count { get; internal set; }

    [DisplayName("Trial Period")]
    public uint? TrialPeriod { get; internal set; }

    public string? User { get; internal set; }

    public DateTime? Validity_Period { get; internal set; }

    public DateTime? ValidityWithGracePeriod { get; internal set; }

    [DisplayName("Version Info")]
    public TWVersionInfo? VersionInfo { get; internal set; }
    /// <summary>
    /// Faulted is the only non-nullable property, so a fresh instance reports false until code in
    /// the assembly sets it.
    /// </summary>
    public string? ErrorMessage { get; internal set; }
    public bool Faulted { get; internal set; }

    /// <summary>
    /// Prints eight fields, one per line as "Label: value"; a null value leaves the label with
    /// nothing after it, for example "User: ".
    /// </summary>
    public override string ToString()
    {
        StringBuilder? sb = new();
        sb.AppendLine($"Product Name: {ProductName}");
        sb.AppendLine($"Product Code: {ProductCode}");
        sb.AppendLine($"LicenseKey: {LicenseKey}");
        sb.AppendLine($"User: {User}");
        sb.AppendLine($"Is Trial Allowed: {IsTrialAllowed}");
        sb.AppendLine($"Trial Period: {TrialPeriod}");
        sb.AppendLine($"Authorization Type: {AuthorizationType}");
        sb.AppendLine($"Version Info: {VersionInfo}");

        // AppendLine ends every line with Environment.NewLine, so the result also ends with a line
        // break.
        return sb.ToString();
    }
}
