/*
 * Defines the license types, each carrying a Description attribute with its display text. Unknown
 * is declared first, so it has value 0 and an unassigned LSRLicenseType equals Unknown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LicenseSpring;
using Serilog;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using jalvoLor;
using jalvoLor.Common;

namespace jalvoLor
{
    public enum LSRLicenseType
    {
        [Description("Unknown, not set")]
        Unknown,
        [Description("Time Limited")]
        TimeLimited,
        [Description("Perpetual")]
        Perpetual,
        [Description("Subscription")]
        Subscription
    }
}
