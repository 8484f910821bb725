/*
 * Defines the license manager contract over a LicenseSpring license. Callers can activate by key,
 * start a trial, deactivate, clear data, and query validity and status. Most operations return an
 * LMOptional wrapper rather than a bare value. LicenseStatusChanged passes the manager itself to
 * subscribers, so handlers can read the new state from it.
 */
using LicenseSpring;
using System;
using jalvoLor.Common;

namespace jalvoLor
{
    /// <summary>
    /// Encapsulates the license obtained via LicenseSpring.
    /// </summary>
    public interface ITWLicManager
    {
        event LicenseStatusChangedEventHandler LicenseStatusChanged;
       
        TWLicConfig Config { get; }

        bool IsActive { get; }

        LicenseInfo? LicenseInfo { get; }

        LMOptional<bool> ActivateLicense(string? license = null);

        LMOptional<bool> ActivateLicenseByKey(string entryKey);

        LMOptional<bool> ClearLicenseData();

        LMOptional<bool> DeactivateAndClear();

        LMOptional<bool> DeactivateLicense();

        LMOptional<bool> GetAndActivateTrialLicense();

        LMOptional<LicenseInfo> GetLicenseInfo();

        TWLicenseStatus GetStatus();

        LMOptional<bool> IsLicenseValid();

        bool IsTrial();
    }

    /// <summary>
    /// These are flags, so values combine bitwise: for example Active | Trial = 8 | 128 = 136.
    /// Unknown is 0, the value with no flag set.
    /// </summary>
    [Flags]
    public enum TWLicenseStatus
    {
        Unknown = 0,
        Expired = 1 << 0,
        Deleted = 1 << 1,
        Enabled = 1 << 2,
        Active = 1 << 3,
        OK = 1 << 4,
        Inactive = 1 << 5,
        None = 1 << 6,  // license doesn't exist
        Trial = 1 << 7
    }

    /// <summary>
    /// Subscribers get the manager rather than a status value and query whatever they need from it.
    /// </summary>
    public delegate void LicenseStatusChangedEventHandler(ITWLicManager lm);
}
