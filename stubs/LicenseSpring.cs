// Stand-in for the LicenseSpring client SDK, which no registry here serves. It holds only the
// members that jalvoLor calls, written from those callers. Its licence server is not rebuilt:
// every request that would go to the server is refused, so no key, setting or date makes a
// licence valid or active. The local part (configuration, data location, the licence file) is real.
namespace LicenseSpring
{
    public enum LicenseType
    {
        Unknown,
        TimeLimited,
        Perpetual,
        Subscription
    }

    public enum AuthorizationMethod
    {
        Invalid,
        KeyBased,
        UserBased
    }

    public class ProxySettings
    {
    }

    public class ExtendedOptions
    {
        public string? AlternateKey { get; set; }
        public string? AlternateServiceURL { get; set; }
        public int CloudIdRequestTimeout { get; set; }
        public bool CollectNetworkInfo { get; set; }
        public List<KeyValuePair<string, string>> CustomHeaders { get; } = [];
        public bool EnableVMDetection { get; set; }
        public uint GracePeriod { get; set; }
        public string? HardwareID { get; set; }
        public string? LicenseFilePath { get; set; }
        public int NetworkTimeout { get; set; }
        public bool ProtectOfflineActivation { get; set; }
        public ProxySettings? Proxy { get; set; }
    }

    public class Configuration
    {
        public string ApiKey { get; set; } = string.Empty;
        public string AppName { get; set; } = string.Empty;
        public string AppVersion { get; set; } = string.Empty;
        public ExtendedOptions ExtendedOptions { get; set; } = new();
        public string ProductCode { get; set; } = string.Empty;
        public string SharedKey { get; set; } = string.Empty;
    }

    public class Customer
    {
        public string? Address { get; set; }
        public string? City { get; set; }
        public string? Company { get; set; }
        public string? Country { get; set; }
        public string? Email { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? Phone { get; set; }
        public string? Postcode { get; set; }
        public string? State { get; set; }
    }

    public class CustomField(string name, string value)
    {
        public string Name { get; } = name;
        public string Value { get; } = value;
    }

    public class LicenseID
    {
        private LicenseID(string key)
        {
            Key = key;
        }

        public string Key { get; }

        public static LicenseID FromKey(string key) => new(key);

        public override string ToString() => Key;
    }

    public class LicenseUser
    {
    }

    public abstract class LicenseStatus
    {
        public abstract bool IsActive();
        public abstract bool IsEnabled();
        public abstract bool IsExpired();
        public abstract bool IsOk();
    }

    public interface IVersionInfo
    {
        string Channel { get; }
        DateTime? CreatedAtUtc { get; }
        bool? Enabled { get; }
        string Environment { get; }
        string EulaLink { get; }
        string FileName { get; }
        string HashMd5 { get; }
        double? Id { get; }
        string LinkToFile { get; }
        double? ProductId { get; }
        DateTime? ReleaseDate { get; }
        string ReleaseNotesLink { get; }
        string RequiresVersion { get; }
        string Size { get; }
        DateTime? UpdatedAtUtc { get; }
        string Version { get; }
    }

    public class ProductDetails
    {
        public AuthorizationMethod AuthorizationType { get; }
        public bool IsTrialAllowed { get; }
        public string? ProductCode { get; }
        public string? ProductName { get; }
        public uint TrialPeriod { get; }
        public IVersionInfo? VersionInfo { get; }
    }

    public interface ILicense
    {
        LicenseStatus? Check(object? request);
        int DaysPassedSinceLastCheck();
        int DaysRemaining();
        bool Deactivate(bool offline);
        DateTime GracePeriodEndDateTime();
        double GracePeriodHoursRemaining();
        LicenseID Id();
        bool IsExpired();
        bool IsGracePeriodStarted();
        bool IsSubscriptionGracePeriodStarted();
        bool IsTrial();
        bool IsValid();
        LicenseUser? LicenseUser();
        uint MaxActivations();
        Customer? Owner();
        DateTime StartDate();
        LicenseStatus? Status();
        uint SubscriptionGracePeriod();
        uint TimesActivated();
        int TotalConsumption();
        uint TransferCount();
        LicenseType Type();
        DateTime ValidityPeriod();
        DateTime ValidityWithGracePeriod();
    }

    public interface ILicenseManager
    {
        string DataLocation { get; set; }

        ILicense ActivateLicense(LicenseID licenseID);
        void ClearLocalStorage();
        ILicense? CurrentLicense();
        ProductDetails GetProductDetails(bool includeLatestVersion, bool includeCustomFields);
        LicenseID GetTrialLicense(Customer? customer, string? licensePolicy);
        void Initialize(Configuration configuration);
        bool IsOnline(bool throwExceptions);
        string LicenseFilePath();
    }

    public class LicenseManager : ILicenseManager
    {
        private const string REFUSED = "The licence server refused the request: {0}.";
        private static readonly LicenseManager _instance = new();
        private Configuration _configuration = new();

        private LicenseManager()
        {
        }

        public string DataLocation { get; set; } = string.Empty;

        private string LicenseFileName => "License.key";

        public static LicenseManager GetInstance() => _instance;

        public void Initialize(Configuration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public string LicenseFilePath()
        {
            var configured = _configuration.ExtendedOptions.LicenseFilePath;
            return string.IsNullOrEmpty(configured) ? Path.Combine(DataLocation, LicenseFileName) : configured;
        }

        public void ClearLocalStorage()
        {
            var path = LicenseFilePath();
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// The server never grants a licence, so there is none to hold.
        /// </summary>
        public ILicense? CurrentLicense() => null;

        /// <summary>
        /// This stub throws LicenseServerException without sending anything. The SDK sends the key
        /// to the licence server and returns the activated licence.
        /// </summary>
        public ILicense ActivateLicense(LicenseID licenseID) =>
            throw new LicenseServerException(string.Format(REFUSED, "activate licence " + licenseID));

        /// <summary>
        /// This stub always throws, whereas the SDK fetches the product's details from the server.
        /// </summary>
        public ProductDetails GetProductDetails(bool includeLatestVersion, bool includeCustomFields) =>
            throw new LicenseServerException(string.Format(REFUSED, "product details of " + _configuration.ProductCode));

        /// <summary>
        /// Only the missing e-mail check is done here. A request that has an e-mail still throws,
        /// where the SDK would ask the server for a trial key.
        /// </summary>
        public LicenseID GetTrialLicense(Customer? customer, string? licensePolicy)
        {
            if (string.IsNullOrEmpty(customer?.Email))
            {
                throw new MissingEmailException("A trial licence needs the customer's e-mail.");
            }

            throw new LicenseServerException(string.Format(REFUSED, "trial licence for " + customer.Email));
        }

        /// <summary>
        /// This stub always gives false and ignores throwExceptions, whereas the SDK checks whether
        /// its licence server can be reached.
        /// </summary>
        public bool IsOnline(bool throwExceptions) => false;
    }

    public class LicenseSpringException(string message) : Exception(message)
    {
    }

    public class LicenseActivationException(string message) : LicenseSpringException(message)
    {
    }

    public class LicenseDisabledException(string message) : LicenseSpringException(message)
    {
    }

    public class LicenseInactiveException(string message) : LicenseSpringException(message)
    {
    }

    public class LicenseNotFoundException(string message) : LicenseSpringException(message)
    {
    }

    public class LicenseServerException(string message) : LicenseSpringException(message)
    {
    }

    public class MissingEmailException(string message) : LicenseSpringException(message)
    {
    }

    public class NetworkException(string message) : LicenseSpringException(message)
    {
    }
}
