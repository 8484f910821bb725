/*
 * Converts between two parallel sets of types (customers, custom fields, license types,
 * authorization kinds and version info), copying each value across one to one in either direction.
 * It also checks whether a string has the shape of an absolute path on the current OS. The enum
 * mappings throw ArgumentOutOfRangeException for any value that has no matching case. Examples are
 * an integer cast to the enum or a member added later. The customer mappings read their argument
 * directly, so a null customer throws NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using LicenseSpring;

namespace jalvoLor;

internal static class LicExtensions
{
    /// <summary>
    /// Returns true only for a path with no invalid path characters that, on Windows, has a root
    /// beginning with an uppercase drive letter or, on macOS, starts with '/'. Any other platform
    /// always gets false.
    /// </summary>
    public static bool IsValidFilePath(this string path)
    {
        var invalidChars = Path.GetInvalidPathChars();
        // A null path throws here, because Any needs a source sequence.
        if (path.Any(c => invalidChars.Contains(c)))
        {
            return false;
        }
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            var root = Path.GetPathRoot(path) ?? string.Empty;
            // "C:\data" has root "C:\" and passes. "c:\data" fails because the check is
            // case-sensitive. The relative "data\x" has an empty root and fails. A UNC path such
            // as "\\server\share\x" fails because its root begins with a backslash.
            return root.Length > 0 && root[0] is >= 'A' and <= 'Z';
        }

        // "/Users/x" passes on macOS. On Linux this returns false even for "/home/x".
        return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) && path.StartsWith('/');
    }

    public static Customer ToCustomer(this TWCustomer customer)
    {
        return new Customer
        {
            Company = customer.Company,
            Email = customer.Email,
            FirstName = customer.FirstName,
            LastName = customer.LastName,
            Address = customer.Address,
            City = customer.City,
            State = customer.State,
            Country = customer.Country,
            Postcode = customer.Postcode,
            Phone = customer.Phone
        };
    }

    /// <summary>
    /// A null list gives an empty list rather than null. Null entries are dropped, and the rest
    /// keep their input order.
    /// </summary>
    public static List<CustomField> ToCustomFields(this List<TWLicCustomField> customFields)
    {
        var list = new List<CustomField>();
        if (customFields != null)
        {
            // Nulls are removed before and after the projection, so the result holds exactly one
            // converted field per non-null input.
            list.AddRange(customFields.Where(cf => cf != null)
                                     .Select(cf => cf == null ? null : new CustomField(cf.Name, cf.Value))
                                      .Where(cf => cf != null));
        }

        return list;
    }

    public static LicenseType ToLicenseType(this LSRLicenseType lt)
    {
        return lt switch
        {
            LSRLicenseType.Unknown => LicenseType.Unknown,
            LSRLicenseType.TimeLimited => LicenseType.TimeLimited,
            LSRLicenseType.Perpetual => LicenseType.Perpetual,
            LSRLicenseType.Subscription => LicenseType.Subscription,
            _ => throw new ArgumentOutOfRangeException(nameof(lt), lt, null)
        };
    }

    public static AuthorizationMethod ToAuthMethod(this AuthorizationType at)
    {
        return at switch
        {
            AuthorizationType.Invalid => AuthorizationMethod.Invalid,
            AuthorizationType.KeyBased => AuthorizationMethod.KeyBased,
            AuthorizationType.UserBased => AuthorizationMethod.UserBased,
            _ => throw new ArgumentOutOfRangeException(nameof(at), at, null)
        };
    }

    /// <summary>
    /// This is the inverse of ToAuthMethod, so a round trip through both returns the starting value
    /// for the three mapped members.
    /// </summary>
    public static AuthorizationType ToAuthType(this AuthorizationMethod at)
    {
        return at switch
        {
            AuthorizationMethod.Invalid => AuthorizationType.Invalid,
            AuthorizationMethod.KeyBased => AuthorizationType.KeyBased,
            AuthorizationMethod.UserBased => AuthorizationType.UserBased,
            _ => throw new ArgumentOutOfRangeException(nameof(at), at, null)
        };
    }

    public static TWCustomer ToCustomer(this Customer customer)
    {
        return new TWCustomer
        {
            Company = customer.Company,
            Email = customer.Email,
            FirstName = customer.FirstName,
            LastName = customer.LastName,
            Address = customer.Address,
            City = customer.City,
            State = customer.State,
            Country = customer.Country,
            Postcode = customer.Postcode,
            Phone = customer.Phone
        };
    }

    /// <summary>
    /// Mirrors the other ToCustomFields overload: null input gives an empty list, and null entries
    /// are skipped.
    /// </summary>
    public static List<TWLicCustomField> ToCustomFields(this List<CustomField> customFields)
    {
        var list = new List<TWLicCustomField>();
        if (customFields != null)
        {
            list.AddRange(customFields.Where(cf => cf is not null)
                            .Select(cf => cf is null ? null : new TWLicCustomField(cf.Name, cf.Value))
                            .Where(cf => cf != null));
        }

        return list;
    }

    public static LSRLicenseType ToLicenseType(this LicenseType lt)
    {
        return lt switch
        {
            LicenseType.Unknown => LSRLicenseType.Unknown,
            LicenseType.TimeLimited => LSRLicenseType.TimeLimited,
            LicenseType.Perpetual => LSRLicenseType.Perpetual,
            LicenseType.Subscription => LSRLicenseType.Subscription,
            _ => throw new ArgumentOutOfRangeException(nameof(lt), lt, null)
        };
    }

    /// <summary>
    /// A null input gives null. Otherwise every property is copied by value into a new instance.
    /// </summary>
    public static TWVersionInfo? ToVersionInfo(this IVersionInfo? versionInfo)
    {
        if (versionInfo == null)
        {
            return null;
        }

        return new TWVersionInfo
        {
            Id = versionInfo.Id,
            CreatedAtUtc = versionInfo.CreatedAtUtc,
            UpdatedAtUtc = versionInfo.UpdatedAtUtc,
            Version = versionInfo.Version,
            LinkToFile = versionInfo.LinkToFile,
            FileName = versionInfo.FileName,
            ReleaseDate = versionInfo.ReleaseDate,
            Enabled = versionInfo.Enabled,
            HashMd5 = versionInfo.HashMd5,
            ProductId = versionInfo.ProductId,
            Environment = versionInfo.Environment,
            EulaLink = versionInfo.EulaLink,
            ReleaseNotesLink = versionInfo.ReleaseNotesLink,
            Channel = versionInfo.Channel,
            RequiresVersion = versionInfo.RequiresVersion,
            Size = versionInfo.Size
        };
    }
}
