using LicenseSpring;
using System;
using jalvoLor.Common;

namespace jalvoLor
{
    /// <summary>
    /// To be implemented by a host application to provide additional details, that are not exposed in the <see cref="LicenseInfo"/>, such as:<br/>
    /// * trial information, <br/>
    /// * login information, etc.<br/>
    /// </summary>
    public interface ILicenseInfo
    {
        AuthorizationType? AuthorizationType { get; }

        /// <summary>
        /// These are signed, unlike the uint counters, so a negative day count can be held.
        /// </summary>
        int? Days_Remaining { get; }
        int? Days_Since_Check { get; }

        DateTime? GracePeriodEndDateTime { get; }  // The date and time when the grace period ends. Calculated in UTC or local time, depending on the value of the parameter UTC specified in the call to GetLicenseInfoLocal() or GetLicenseInfoUtc(). Is only available after calling Product.GetLicenseInfoLocal() or Product.GetLicenseInfoUtc().
        double? GracePeriodHoursRemaining { get; }  // The remaining grace period in hours, where possible fractions of an hour are discarded. You can use this value to show a message indicating how much time left the user to use the license offline.
        bool? IsGracePeriodStarted { get; }
        bool? IsTrial { get; }
        bool? IsTrialAllowed { get; }
        bool? IsValid { get; }
        string LicenseFileFullPath { get; }
        string LicenseKey { get; }
        /// <summary>
        /// Uses the local LSRLicenseType, not a LicenseSpring type.
        /// </summary>
        LSRLicenseType? LicenseType { get; }
        /// <summary>
        /// The activation and transfer counters are unsigned. Null means no value was supplied.
        /// </summary>
        uint? Max_Activations { get; }
        string ProductCode { get; }
        string ProductName { get; }
        DateTime? StartDate { get; }
        string Status { get; }
        uint? SubscriptionGracePeriod { get; }
        uint? Times_Activated { get; }
        int? TotalCount { get; }
        uint? Transfer_Count { get; }
        uint? TrialPeriod { get; }
        string User { get; }
        /// <summary>
        /// Despite the name, this is a point in time, not a duration.
        /// </summary>
        DateTime? Validity_Period { get; }
        DateTime? ValidityWithGracePeriod { get; }
        TWVersionInfo VersionInfo { get; }
    }
}
