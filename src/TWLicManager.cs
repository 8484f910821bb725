/*
 * Wraps a LicenseSpring license manager so the rest of the product can activate, deactivate, check
 * and describe licenses through calls that return an LMOptional instead of throwing. The
 * constructor turns TWLicConfig into a LicenseSpring Configuration, gets the manager singleton,
 * initializes it and points its data folder at a per-product folder under common documents. If
 * that setup fails, the manager stays null and most public methods return a failed or empty result
 * for it, while GetStatus, GetUser and IsTrial throw. GetStatus rebuilds the cached _status flags
 * that IsActive reads, and GetLicenseInfo builds a snapshot that is cached and copied back into
 * the config. Methods that change the license raise LicenseStatusChanged so listeners can re-read
 * state.
 */
using LicenseSpring;
using Microsoft.Extensions.Options;
using Serilog;
using jalvoLor.Common;

namespace jalvoLor
{
    /// <summary>
    /// TWLicManager is a wrapper around the LicenseSpring LicenseManager class.
    /// It provides a simplified interface for managing licenses in the product.
    /// </summary>
    internal class TWLicManager : ITWLicManager, ITWLicenseServer, IDisposable
    {
        /// <summary>
        /// Held for the object's lifetime; also receives license details back through
        /// UpdateFromLicenseInfo each time GetLicenseInfo succeeds.
        /// </summary>
        private readonly TWLicConfig _config;
        /// <summary>
        /// Set once by Dispose(bool); nothing else in the class reads it.
        /// </summary>
        private bool _disposedValue;
        private readonly Configuration _licConfiguration;
        /// <summary>
        /// The initializer value is always replaced in the constructor by ServerCheckTimeLimitDays;
        /// IsLicenseValid compares days since the last server check against it.
        /// </summary>
        private readonly int _allowedDaysWithoutServerCheck = 7;
        /// <summary>
        /// Cache behind the LicenseInfo property; filled lazily on first read and refreshed by
        /// every successful GetLicenseInfo call.
        /// </summary>
        private LicenseInfo _licenseInfo;
        private readonly ILicenseManager _licenseManager;
        private readonly ILogger _logger;
        /// <summary>
        /// Bit flags written only by GetStatus; IsActive reads this cached value, so it stays stale
        /// until GetStatus runs again.
        /// </summary>
        private TWLicenseStatus _status = TWLicenseStatus.None;
        
        /// <summary>
        /// Gets the current license configuration.
        /// </summary>
        public TWLicConfig Config => _config;

        /// <summary>
        /// Gets a value indicating whether the license is currently active.
        /// </summary>
        public bool IsActive => (_status & TWLicenseStatus.Active) == TWLicenseStatus.Active;

        /// <summary>
        /// Lazily loaded snapshot of the current license; after the first load it is not refreshed
        /// on read, only when GetLicenseInfo is called again.
        /// </summary>
        public LicenseInfo LicenseInfo
        {
            get
            {
                if (_licenseInfo == null)
                {
                    // GetLicenseInfo already stores its result through the private setter, so this
                    // assignment writes the same snapshot a second time.
                    _licenseInfo = GetLicenseInfo().Value;
                }

                return _licenseInfo;
            }
            private set
            {
                _licenseInfo = value;
            }
        }

        /// <summary>
        /// Event that is raised when the license status changes.
        /// </summary>
        public event LicenseStatusChangedEventHandler LicenseStatusChanged;

        /// <summary>
        /// Initializes a new instance of the TWLicManager class with the specified configuration and logger.
        /// </summary>
        /// <param name="config">The license configuration.</param>
        /// <param name="logger">The logger for diagnostic output.</param>
        /// <exception cref="ArgumentNullException">Thrown when config or logger is null.</exception>
        public TWLicManager(IOptions<TWLicConfig> config, ILogger logger)
        {
            // Both the options wrapper and its Value are checked, because an IOptions can exist
            // with no bound settings.
            if (config == null || config.Value == null)
            {
                throw new ArgumentNullException(nameof(config), "Config is null, cannot create LicenseManager");
            }

            _config = config.Value;

            // The logger must be assigned before CreateConfigurationFrom runs, since that method
            // and everything after it log through _logger.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger), "Logger is null, cannot create LicenseManager");

            _licConfiguration = CreateConfigurationFrom(_config);
            // Initialization failures are caught inside and give null rather than an exception, so
            // the object is still built and callers see the failure through each method's result.
            _licenseManager = GetLicManagerInstanceAndInitialize(_licConfiguration);

            // Read straight from config with no range check, so a value of 0 makes any failed
            // check past the day of the last server check count as over the grace period.
            _allowedDaysWithoutServerCheck = _config.ServerCheckTimeLimitDays;

            // Only the success case is logged here; the failure was already logged with its
            // exception inside GetLicManagerInstanceAndInitialize.
            if (_licenseManager != null)
            {
                _logger.Information("LicenseManager instance created and initialized");
            }

            LicenseStatusChanged?.Invoke(this);
        }

        /// <summary>
        /// Creates a LicenseSpring Configuration object from the provided TWLicConfig.
        /// </summary>
        /// <param name="config">The license configuration.</param>
        /// <returns>A Configuration object for LicenseSpring.</returns>
        private Configuration CreateConfigurationFrom(TWLicConfig config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config), "TWLicConfig is null, cannot create LicenseManager Configuration");
            }

            // Null string settings become empty strings so the LicenseSpring Configuration never
            // holds null for these required fields.
            var licConfig = new Configuration
            {
                ApiKey = config.ApiKey ?? string.Empty,
                ProductCode = config.ProductCode ?? string.Empty,
                SharedKey = config.SharedKey ?? string.Empty,
                AppName = config.AppName ?? string.Empty,
                AppVersion = config.AppVersion ?? string.Empty,
            };

            _logger.Debug("LicenseManager Configuration created for application " + config.AppName);

            // Extended options are optional; without them LicenseSpring keeps its own defaults for
            // hardware ID, file path, proxy and the rest.
            if (config.ExtendedOptions != null)
            {
                licConfig.ExtendedOptions = CreateExtendedOptions(config.ExtendedOptions);
            }
            else
            {
                _logger.Debug("LicenseManager ExtendedOptions is null, skipping extended options");
            }

            return licConfig;
        }

        /// <summary>
        /// Creates a LicenseSpring ExtendedOptions object from the provided TWLICExtendedOptions.
        /// </summary>
        /// <param name="config">The extended options configuration, can be null.</param>
        /// <returns>An ExtendedOptions object for LicenseSpring.</returns>
        private ExtendedOptions CreateExtendedOptions(TWLICExtendedOptions config)
        {
            // A null argument is only logged; every later read uses null-conditional access, so
            // the result is then a default ExtendedOptions with both detection flags false.
            if (config == null)
            {
                _logger.Debug("LicenseManager ExtendedOptions is null");
            }

            // Each setting below is copied only when present, so anything left empty or null keeps
            // the ExtendedOptions default.
            var extendedOptions = new ExtendedOptions();

            // Empty strings are treated like null, so an empty HardwareID in config leaves the
            // library's own hardware ID in place.
            if (!string.IsNullOrEmpty(config?.HardwareID))
            {
                extendedOptions.HardwareID = config?.HardwareID;
            }

            if (!string.IsNullOrEmpty(config?.LicenseFilePath))
            {
                extendedOptions.LicenseFilePath = config.LicenseFilePath;
            }

            // Handle EnableVMDetection: properly handle nullable bool type
            extendedOptions.EnableVMDetection = config?.EnableVMDetection ?? false;

            // Handle CollectNetworkInfo: properly handle nullable bool type
            extendedOptions.CollectNetworkInfo = config?.CollectNetworkInfo ?? false;

            // AlternateKey and AlternateServiceURL follow the same rule: set only when non-empty.
            if (!string.IsNullOrEmpty(config?.AlternateKey))
            {
                extendedOptions.AlternateKey = config?.AlternateKey;
            }

            if (!string.IsNullOrEmpty(config?.AlternateServiceURL))
            {
                extendedOptions.AlternateServiceURL = config.AlternateServiceURL;
            }

            // Proxy, timeouts, grace period and offline-activation protection are copied only when
            // non-null, keeping library defaults otherwise.
            if (config?.Proxy != null)
            {
                extendedOptions.Proxy = config.Proxy;
            }

            if (config?.NetworkTimeout != null)
            {
                extendedOptions.NetworkTimeout = config.NetworkTimeout;
            }

            if (config?.CloudIdRequestTimeout != null)
            {
                extendedOptions.CloudIdRequestTimeout = config.CloudIdRequestTimeout;
            }

            if (config?.GracePeriod != null)
            {
                extendedOptions.GracePeriod = config.GracePeriod;
            }

            if (config?.ProtectOfflineActivation != null)
            {
                extendedOptions.ProtectOfflineActivation = config.ProtectOfflineActivation;
            }

            // Headers are appended to the collection ExtendedOptions already holds instead of
            // replacing it.
            if (config?.CustomHeaders != null)
            {
                extendedOptions.CustomHeaders.AddRange(config.CustomHeaders);
            }

            return extendedOptions;
        }

        /// <summary>
        /// Initializes the LicenseManager with the specified configuration.
        /// </summary>
        /// <param name="licConfiguration">The LicenseSpring configuration.</param>
        /// <returns>The initialized LicenseManager, or null if initialization fails.</returns>
        private ILicenseManager GetLicManagerInstanceAndInitialize(Configuration licConfiguration)
        {
            // A null configuration is only warned about; Initialize is still called and any
            // exception it throws is caught below, giving null.
            if (licConfiguration == null)
            {
                _logger.Warning("LicenseManager Configuration is null, cannot initialize LicenseManager");
            }

            ILicenseManager manager;

            try
            {
                // GetInstance returns the library singleton, so any other code in the process that
                // uses LicenseManager shares this manager and its initialized state.
                manager = LicenseManager.GetInstance();
                manager.Initialize(licConfiguration);

                _ = manager.CurrentLicense(); // this is required. dont ask why. 

                // DataLocation is set only after Initialize and the CurrentLicense call have run.
                UpdateLicenseLocation(manager);

                return manager;
            }
            catch (Exception ex)
            {
                _logger.Error(ex,
                    "GetLicManagerInstanceAndInitialize failed");
                return null;
            }
        }

        private void UpdateLicenseLocation(ILicenseManager licenseManager)
        {
            // Defensive check: the only caller passes the manager it has just initialized, so this
            // logs and returns without changing anything.
            if (licenseManager == null)
            {
                _logger.Error("LicenseManager instance is null, cannot update license location");
                return;
            }

            var prodCode = _config.ProductCode ?? string.Empty;
            // Example: ProductCode "ABC" gives the common documents folder joined with "ABC"; a
            // null ProductCode gives the common documents folder itself.
            var documentsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), prodCode);

            // NOTE: this is not the location of the license file.
            licenseManager.DataLocation = documentsPath;
        }

        /// <summary>
        /// Activates the current license with the specified license key.
        /// </summary>
        /// <param name="license_key">The license key to activate.</param>
        /// <returns>True if activation succeeds, false otherwise.</returns>
        public LMOptional<bool> ActivateLicense(string license_key = null)
        {
            // A non-empty key is turned into an ID directly; otherwise the current license's ID is
            // reused, and when there is no manager or no current license the ID is built from an
            // empty key.
            LicenseID id = !string.IsNullOrEmpty(license_key) ? LicenseID.FromKey(license_key) : _licenseManager?.CurrentLicense()?.Id() ?? LicenseID.FromKey(string.Empty);
            
            // The ID is checked before the manager, so a missing manager is only reported when an
            // ID could be formed.
            if (id == null)
            {
                _logger.Error("No current license to activate for the given key");
                return new LMOptional<bool>(false, "No current license to activate");
            }

            if (_licenseManager == null)
            {
                _logger.Error("LicenseManager instance is null, cannot activate license");
                return new LMOptional<bool>(false, "LicenseManager Not Initialized");
            }

            try
            {
                // The license the library returns is discarded; success here means only that no
                // exception was thrown.
                _licenseManager.ActivateLicense(id);
                LicenseStatusChanged?.Invoke(this);
                // Relies on LMOptional's implicit conversion from bool to give a successful result
                // with value true.
                return true;
            }
            catch (LicenseNotFoundException ex)
            {
                // Not-found, activation and disabled failures are each logged under their own
                // message, and the library's message is returned as the result text.
                _logger.Error(ex, "License not found");
                return new LMOptional<bool>(false, ex.Message);
            }
            catch (LicenseActivationException aex)
            {
                _logger.Error(aex, "License activation failed");
                return new LMOptional<bool>(false, aex.Message);
            }
            catch (LicenseDisabledException dex)
            {
                _logger.Error(dex, "License is disabled");
                return new LMOptional<bool>(false, dex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is also turned into a false result, so this method does not
                // throw for activation errors.
                _logger.Error(ex, "ActivateLicense failed");
                return new LMOptional<bool>(false, ex.Message);
            }

        }

        /// <summary>
        /// Activates a license using the provided key entry.
        /// </summary>
        /// <param name="entryKey">The license key entry.</param>
        /// <returns>True if the license is successfully activated, false otherwise.</returns>
        public LMOptional<bool> ActivateLicenseByKey(string entryKey)
        {
            // Only null is rejected here; an empty or malformed key goes on to LicenseID.FromKey
            // and any exception it throws is caught below.
            if (entryKey == null)
            {
                _logger.Error("License key is null, cannot activate license");
                return new LMOptional<bool>(false, "License key is null, cannot activate license");
            }

            try
            {
                LicenseID licenseID = LicenseID.FromKey(entryKey);
                if (licenseID == null)
                {
                    _logger.Error("Failed to create LicenseID from key entry");
                    return new LMOptional<bool>(false, "Failed to create LicenseID from key entry");
                }

                // Activate the license
                var activatedLicense = _licenseManager?.ActivateLicense(licenseID);

                // Null here covers both a missing manager and a library call that returned no
                // license, so those two cases give the same message.
                if (activatedLicense == null)
                {
                    _logger.Error($"Failed to get the license based on the key entry.");
                    // The event is raised on failure as well as success, so listeners refresh
                    // after any activation attempt that got past key parsing.
                    LicenseStatusChanged?.Invoke(this);
                    return new LMOptional<bool>(false, "Failed to get the license based on the key entry.");
                }

                // Notify that the license status has changed
                LicenseStatusChanged?.Invoke(this);
                return new LMOptional<bool>(true);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "ActivateLicenseByKey failed");
                LicenseStatusChanged?.Invoke(this);
                return new LMOptional<bool>(false, ex.Message);
            }
        }

        /// <summary>
        /// Clears the local storage for the license.
        /// </summary>
        public LMOptional<bool> ClearLicenseData()
        {

            // With no manager there is nothing to clear, so this is reported as success with an
            // explanatory message.
            if (_licenseManager == null)
            {
                return new LMOptional<bool>(true, "LicenseManager Not Initialized");
            }

            try
            {
                _logger.Debug("ClearLocalStorage:");
                // Clears whatever the library has stored locally for the license; the server-side
                // activation is not touched here, which is why DeactivateAndClear deactivates
                // first.
                _licenseManager.ClearLocalStorage();
                _logger.Debug($"License Storage Cleared Success");
                LicenseStatusChanged?.Invoke(this);
                return new LMOptional<bool>(true);
            }
            catch (Exception ex)
            {
                // Only a fixed message is returned to the caller; the exception details are passed
                // to the logger.
                _logger.Error("ClearLicenseData:", ex);
                return new LMOptional<bool>(false, "ClearLocalStorage failed.");
            }
        }

        /// <summary>
        /// Deactivates the current license and clears the local storage.
        /// </summary>
        /// <returns>True if deactivation and clearing succeed, false otherwise.</returns>
        public LMOptional<bool> DeactivateAndClear()
        {
            // Deactivation must succeed before local data is cleared, so a failed server
            // deactivation never leaves the machine without its local license record.
            LMOptional<bool> callResult = DeactivateLicense();

            // A result with no value is turned into a false result that starts with "Deactivation
            // failed." followed by the inner messages.
            if (callResult.HasValue == false)
            {
                _logger.Error("DeactivateLicense returned null for result.");
                var noValueResult = new LMOptional<bool>(false);
                noValueResult.Messages.Add("Deactivation failed.");
                noValueResult.Messages.AddRange(callResult.Messages);
                return noValueResult;
            }

            // The same wrapping is used when deactivation returned false, so callers see one
            // leading message and the detailed reasons after it.
            if (callResult.Value == false)
            {
                _logger.Error($"DeactivateLicense was not successful.");
                var failedResult = new LMOptional<bool>(false);
                failedResult.Messages.Add("Deactivation failed.");
                failedResult.Messages.AddRange(callResult.Messages);
                return failedResult;
            }

            // Also reached when DeactivateLicense found no manager, no license, or an already
            // inactive license, since those cases return true.
            return ClearLicenseData();
        }

        /// <summary>
        /// Deactivates the currently activated license.
        /// </summary>
        /// <returns>True if deactivation succeeds, false otherwise.</returns>
        public LMOptional<bool> DeactivateLicense()
        {
            // A missing manager counts as nothing to deactivate and returns true, which lets
            // DeactivateAndClear continue.
            if (_licenseManager == null)
            {
                return new LMOptional<bool>(true, "LicenseManager Not Initialized");
            }

            // No current license is treated as already deactivated: success, with a warning
            // message and the status event.
            if (_licenseManager.CurrentLicense() == null)
            {
                _logger.Warning("No activated_trial_license to deactivate");
                var result = new LMOptional<bool>(true, "No activated_trial_license to deactivate");
                LicenseStatusChanged?.Invoke(this);
                return result;
            }

            try
            {
                // A false return from the library is reported as failure immediately, without
                // reading the status.
                bool deactivateResult = _licenseManager.CurrentLicense().Deactivate(false);

                if (!deactivateResult)
                {
                    _logger.Error($"License deactivation failed");
                    LMOptional<bool> failedResult = new LMOptional<bool>(false, "License deactivation failed");
                    LicenseStatusChanged?.Invoke(this);
                    return failedResult;
                }
            }
            catch (LicenseInactiveException)
            {
                // An already inactive license is the state deactivation aims for, so this
                // exception gives success, not failure.
                _logger.Warning("License was already inactive");
                LicenseStatusChanged?.Invoke(this);
                return new LMOptional<bool>(true, "License was already inactive");
            }


            // After the library call returns true the status is read again, and it is the status
            // that decides the final result.
            TWLicenseStatus status = GetStatus();

            // Either the OK or the Active bit still set counts as not deactivated; for example
            // Unknown|Enabled|Inactive has neither bit and gives success.
            if ((status & TWLicenseStatus.OK) == TWLicenseStatus.OK
                || (status & TWLicenseStatus.Active) == TWLicenseStatus.Active)
            {
                _logger.Debug($"License did not deactivated");

                LicenseStatusChanged?.Invoke(this);
                return new LMOptional<bool>(false, "License did not deactivate.");
            }

            // Success is reported only when the library call returned true and the refreshed
            // status has neither OK nor Active.
            _logger.Debug("License Deactivation Success");
            LicenseStatusChanged?.Invoke(this);
            return new LMOptional<bool>(true);
        }

        /// <summary>
        /// Retrieves a trial license and activates it.
        /// Validate ObtainingType = TrialLicense when using this method.
        /// </summary>
        /// <returns>True if the trial license is successfully activated, false otherwise.</returns>
        public LMOptional<bool> GetAndActivateTrialLicense()
        {
            LicenseID id;

            try
            {
                // No customer details are passed; a null manager gives a null ID, which is
                // reported as failure below.
                id = _licenseManager?.GetTrialLicense(null, null);

                if (id == null)
                {
                    _logger.Error($"Failed to get trial GetTrialLicense");
                    return new LMOptional<bool>(false, "Failed to get trial");
                }

                _logger.Debug($"Trial {id} retrieved, activating...");
            }
            catch (MissingEmailException)
            {
                // Email is required for trial licenses, even if disabled in License Portal
                _logger.Error($"Trial require an email, even for trial licenses.");
                // A missing email is reported with its own user-facing message so the caller can
                // ask for one.
                return new LMOptional<bool>(false, "Trials require an email, please provide a valid email.");
            }
            catch (Exception ex)
            {
                // Other exceptions while getting the trial return the exception message and skip
                // activation entirely.
                _logger.Error("GetTrialLicense:", ex);
                return new LMOptional<bool>(false, ex.Message);
            }

            try
            {
                // Activation can throw even after the trial ID was obtained; that is handled by
                // the second try block, separate from fetching the ID.
                _licenseManager?.ActivateLicense(id);

                // The local value goes unused, but the call refreshes _status, which IsActive
                // reads on the next lines.
                TWLicenseStatus status = GetStatus();

                LicenseStatusChanged?.Invoke(this);

                // Success needs both checks: the current license must be a trial and the refreshed
                // status must have the Active bit.
                if (IsTrial() && IsActive)
                {
                    return new LMOptional<bool>(true);
                }

                return new LMOptional<bool>(false, "Failed to activate trial activated_trial_license");
            }
            catch (Exception ex)
            {
                _logger.Error("ActivateLicense:", ex);
                return new LMOptional<bool>(false, ex.Message);
            }

        }

        /// <summary>
        /// Retrieves detailed information about the current license.
        /// License ProductCode is populated on LicenseManager initialization these are twice loaded here.
        /// </summary>
        /// <returns>The LicenseInfo object containing license details.</returns>
        public LMOptional<LicenseInfo> GetLicenseInfo()
        {
            // Without a manager the result carries only a message; the cached LicenseInfo and
            // config are left as they are.
            if (_licenseManager == null)
            {
                _logger.Error("LicenseManager instance is null, cannot retrieve activated_trial_license info");
                return new LMOptional<LicenseInfo>("\"LicenseManager instance is null, cannot retrieve activated_trial_license info\"");
            }

            try
            {
                // Product details come from the library call here; the fields below that use
                // productDetails stay null when it returns null.
                ProductDetails productDetails = _licenseManager.GetProductDetails(true, true);
                var licenseType = _licenseManager?.CurrentLicense()?.Type();

                var licFilePath = _licenseManager?.LicenseFilePath();
                // A license file path that is empty or fails IsValidFilePath is stored as null, so
                // consumers never see a path that fails that check.
                if (string.IsNullOrEmpty(licFilePath) || !licFilePath.IsValidFilePath())
                {
                    licFilePath = null;
                }

                // Owner details are read through null-conditional calls, so a license with no
                // owner gives a null User.
                var customer = _licenseManager?.CurrentLicense()?.Owner()?.ToCustomer();

                // Also refreshes the cached _status, so IsActive matches the status text stored in
                // this snapshot.
                TWLicenseStatus status = GetStatus();

                // Every per-license field uses null-conditional calls, so with no current license
                // they stay null, IsValid becomes false and LicenseType becomes Unknown.
                var licInfo = new LicenseInfo()
                {
                    LicenseType = licenseType.HasValue ? licenseType.Value.ToLicenseType() : LSRLicenseType.Unknown,
                    ProductName = productDetails?.ProductName,
                    ProductCode = productDetails?.ProductCode,
                    AuthorizationType = productDetails != null ? productDetails.AuthorizationType.ToAuthType() : null,
                    IsTrialAllowed = productDetails?.IsTrialAllowed,
                    VersionInfo = productDetails != null ? productDetails.VersionInfo.ToVersionInfo() : null,
                    TrialPeriod = productDetails?.TrialPeriod,
                    LicenseFileFullPath = licFilePath,
                    Days_Since_Check = _licenseManager?.CurrentLicense()?.DaysPassedSinceLastCheck(),
                    Days_Remaining = _licenseManager?.CurrentLicense()?.DaysRemaining(),
                    Transfer_Count = _licenseManager?.CurrentLicense()?.TransferCount(),
                    Times_Activated = _licenseManager?.CurrentLicense()?.TimesActivated(),
                    Max_Activations = _licenseManager?.CurrentLicense()?.MaxActivations(),
                    Validity_Period = _licenseManager?.CurrentLicense()?.ValidityPeriod(),
                    LicenseKey = _licenseManager?.CurrentLicense()?.Id().Key,
                    User = customer?.GetCustomerDetails(),
                    IsTrial = _licenseManager?.CurrentLicense()?.IsTrial(),
                    IsValid = _licenseManager?.CurrentLicense()?.IsValid() ?? false,
                    StartDate = _licenseManager?.CurrentLicense()?.StartDate(),
                    Status = status.ToString(),
                    TotalCount = _licenseManager?.CurrentLicense()?.TotalConsumption(),
                    SubscriptionGracePeriod = _licenseManager?.CurrentLicense()?.SubscriptionGracePeriod().ToDays(),
                    GracePeriodEndDateTime = _licenseManager?.CurrentLicense()?.GracePeriodEndDateTime(),
                    GracePeriodHoursRemaining = _licenseManager?.CurrentLicense()?.GracePeriodHoursRemaining(),
                    IsGracePeriodStarted = _licenseManager?.CurrentLicense()?.IsGracePeriodStarted(),
                    IsSubscriptionGracePeriodStarted = _licenseManager?.CurrentLicense()?.IsSubscriptionGracePeriodStarted(),
                    ValidityWithGracePeriod = _licenseManager?.CurrentLicense()?.ValidityWithGracePeriod(),
                };

                // Copies the fresh details back into the shared config object, so readers of
                // Config see the same product and license data.
                _config?.UpdateFromLicenseInfo(licInfo);

                // Stores the snapshot through the private setter so the LicenseInfo property
                // returns it without another library round trip.
                LicenseInfo = licInfo;

                return new LMOptional<LicenseInfo>(licInfo);
            }
            catch (Exception ex)
            {
                // On failure the caller still gets a LicenseInfo, marked Faulted with the error
                // text, and the cache and config keep their previous values.
                var laex = new LicenseInfo()
                {
                    LicenseType = LSRLicenseType.Unknown,
                    ErrorMessage = ex.Message,
                    Faulted = true,
                };
                _logger.Error("GetLicenseInfo:", ex);
                return new LMOptional<LicenseInfo>(laex, ex.Message);
            }
        }

        /// <summary>
        /// Retrieves the current status of the license, including expiration and activation state.
        /// </summary>
        /// <returns>The current license status as a <see cref="TWLicenseStatus"/> value.</returns>
        public TWLicenseStatus GetStatus()
        {
            // Unlike most methods here, a missing manager throws instead of giving a result value.
            if (_licenseManager == null)
            {
                throw new Exception("LicenseManager instance is null, cannot retrieve activated_trial_license status");
            }

            // No current license returns None without touching _status, so IsActive keeps whatever
            // the last full status read left there.
            if (_licenseManager.CurrentLicense() == null) // skip for machine code license
            {
                return TWLicenseStatus.None;
            }

            ILicense currentLicense = _licenseManager.CurrentLicense();
            LicenseStatus licStatus = currentLicense.Status();

            // A missing status object returns Unknown, and again the cached _status is left
            // unchanged.
            if (licStatus == null)
            {
                return TWLicenseStatus.Unknown;
            }

            // Each full read starts again from Unknown and ORs flags in, so no flag from an
            // earlier read carries over.
            _status = TWLicenseStatus.Unknown;

            // Example: an enabled, active, OK, non-trial license gives Unknown|Enabled|Active|OK.
            if (licStatus.IsExpired() == true)
            {
                _status |= TWLicenseStatus.Expired;
            }

            // This uses the license object's own IsExpired, separate from the status object
            // checked above, and sets the Deleted bit when it reports true.
            if (_licenseManager?.CurrentLicense().IsExpired() ?? false)
            {
                _status |= TWLicenseStatus.Deleted;
            }

            if (licStatus.IsEnabled() == true)
            {
                _status |= TWLicenseStatus.Enabled;
            }

            // Active and Inactive are set as a pair so exactly one of the two bits is present
            // after every full read.
            if (licStatus.IsActive() == true)
            {
                _status |= TWLicenseStatus.Active;
            }
            else
            {
                _status |= TWLicenseStatus.Inactive;
            }

            if (licStatus.IsOk() == true)
            {
                _status |= TWLicenseStatus.OK;
            }

            // IsTrial runs its own manager and license checks again; a trial license adds the
            // Trial bit.
            if (IsTrial())
            {
                _status |= TWLicenseStatus.Trial;
            }

            // The same value is both cached for IsActive and returned.
            return _status;
        }

        /// <summary>
        /// Retrieves the user information associated with the current license.
        /// </summary>
        /// <returns>The LicenseUser object containing user details.</returns>
        public LicenseUser GetUser()
        {
            // A missing manager throws, like GetStatus and IsTrial.
            if (_licenseManager == null)
            {
                throw new Exception("LicenseManager instance is null, cannot fetch users");
            }

            // There is no null check on CurrentLicense here, so calling this with no current
            // license throws instead of reaching the user check.
            var user = _licenseManager?.CurrentLicense().LicenseUser();

            // A license without user data is reported by throwing, not by returning null.
            if (user == null)
            {
                throw new Exception("Failed to fetch users");
            }

            return user;
        }

        /// <summary>
        /// Determines whether the currently activated license is valid.
        /// Returns false if a network connection attempt fails or if the license is invalid.
        /// Returns true if the license is valid.
        /// </summary>
        /// <remarks>
        /// Network and license server exceptions return false together with the exception message.
        /// Other licensing exceptions are judged by the days passed since the last server check.
        /// </remarks>
        /// <returns></returns>
        public LMOptional<bool> IsLicenseValid()
        {
            // The result built from a message alone carries that message for the caller to show.
            if (_licenseManager == null)
            {
                _logger.Error($"LicenseManager instance is null, cannot check activated_trial_license");
                return new LMOptional<bool>($"\"LicenseManager instance is null, cannot check activated_trial_license\"");
            }

            ILicense currentLicense = _licenseManager.CurrentLicense();

            // No current license is treated as not valid; the explicit cast uses LMOptional's
            // conversion from bool.
            if (currentLicense == null)
            {
                _logger.Warning("No activated_trial_license to check");
                return (LMOptional<bool>)false;
            }

            try
            {
                // Valid means the online check returned a non-null result; other outcomes come
                // through the exception handlers below.
                var result = new LMOptional<bool>(currentLicense.Check(null) != null);
                return result;
            }
            catch (NetworkException nex)
            {
                // Catch clauses are tried in order, so network and license server failures return
                // false here and never reach the grace-period branch.
                _logger.Warning("NetworkException:", nex);
                LMOptional<bool> networkException = new LMOptional<bool>(false, nex.Message);
                return networkException;
            }
            catch (LicenseServerException etex)
            {
                _logger.Warning("LicenseServerException:", etex);
                LMOptional<bool> programEx = new LMOptional<bool>(false, etex.Message);
                return programEx;
            }
            catch (LicenseSpringException lex)
            {
                // Other LicenseSpring failures fall back to the local record of when the server
                // last confirmed the license; exceptions of other types leave this method.
                _logger.Warning("IsLicenseValid failed - LicenseSpringException: {Message}", lex.Message, lex);

                // Inclusive limit: with 7 allowed days, 7 days since the last check still gives
                // true and 8 gives false.
                var serverAllowed = currentLicense.DaysPassedSinceLastCheck() <= _allowedDaysWithoutServerCheck;
                if (serverAllowed == false)
                {
                    _logger.Information("License check failed, grace period exceeded");
                    LMOptional<bool> programException = new LMOptional<bool>(false, $"License check failed, grace period exceeded");
                    return programException;
                }
                else
                {
                    _logger.Information("License check failed, grace period not exceeded");
                    LMOptional<bool> programException = new LMOptional<bool>(true, $"License check failed, grace period not exceeded");
                    return programException;
                }
            }

        }

        /// <summary>
        /// Determines whether the current license is a trial license.
        /// </summary>
        /// <returns>True if the license is a trial, false otherwise.</returns>
        public bool IsTrial()
        {
            // Throws when there is no manager, the same way GetStatus and GetUser do.
            if (_licenseManager == null)
            {
                throw new Exception("LicenseManager instance is null, cannot retrieve activated_trial_license trial status");
            }

            // No current license simply means not a trial.
            if (_licenseManager.CurrentLicense() == null)
            {
                return false;
            }

            ILicense currentLicense = _licenseManager?.CurrentLicense();

            if (currentLicense == null)
            {
                return false;
            }

            // The trial flag comes from the license itself, not from the cached _status.
            return currentLicense.IsTrial();
        }

        /// <summary>
        /// Asynchronously checks if the license service is online.
        /// Requires an internet connection.
        /// </summary>
        /// <returns>True if the service is online, false otherwise.</returns>
        public async Task<bool> CheckServiceOnlineAsync()
        {
            try
            {
                // IsOnline makes a blocking network call, so it runs on a thread-pool thread to
                // keep the caller's thread free; a null manager gives false.
                bool result = await Task.Run(() =>
                {
                    return _licenseManager?.IsOnline(false) ?? false;
                });

                _logger?.Information($"Trial License Server is {(result ? "Up" : "Down")}");

                return result;
            }
            catch (Exception ex)
            {
                // Any failure, including one inside the background call, is logged and reported as
                // the service being down.
                _logger.Error("CheckServiceOnlineAsync:", ex);
                return false;
            }
        }


        /// <summary>
        /// Disposes the TWLicManager instance and releases resources.
        /// </summary>
        /// <param name="disposing">True if disposing managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Sets the flag the first time only; this class releases nothing else, and the shared
            // library manager is left as it is.
            if (!_disposedValue)
            {
                _disposedValue = true;
            }
        }

        /// <summary>
        /// Disposes the TWLicManager instance and releases resources.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // The object needs no finalization once disposed, so the finalizer call is suppressed.
            GC.SuppressFinalize(this);
        }
    }
}
