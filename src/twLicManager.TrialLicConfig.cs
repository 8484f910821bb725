using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using LicenseSpring;

using Microsoft.Extensions.Options;

using twLogging;

namespace jalvoLor
{
    /// <summary>
    /// Manages the product license through the LicenseSpring license manager.
    /// </summary>
    /// <remarks>Provides activation, deactivation, trial handling, status and license information retrieval.
    /// Subscribers are notified through <see cref="LicenseStatusChanged"/> when the license state may have changed.</remarks>
    internal class twLicManager : ITWLicManager, ITWLicenseServer, IDisposable
    {
        /// <summary>
        /// This value is replaced in the constructor by ServerCheckTimeLimitDays from the
        /// configuration. It is the number of days a failed license check is tolerated since the
        /// last successful server check.
        /// </summary>
        private readonly int _allowedDaysWithoutServerCheck = 7;
        private readonly TrialLicConfig _config;
        private bool _disposedValue = false;
        private readonly LicenseSpring.Configuration _licConfiguration;
        /// <summary>
        /// The event is raised after operations that may have changed the license state. Handlers
        /// receive this manager and can re-query the status.
        /// </summary>
        public event LicenseStatusChangedEventHandler LicenseStatusChanged;
        /// <summary>
        /// This cached snapshot is filled by GetLicenseInfo and returned by the LicenseInfo
        /// property.
        /// </summary>
        private LicenseInfo _licenseInfo = null;
        /// <summary>
        /// Represents the license management system instance.
        /// </summary>
        private readonly ILicenseManager _licenseManager;
        /// <summary>
        /// Represents the logging interface for the application.
        /// </summary>
        /// <remarks>This field provides access to logging functionality throughout the application.  It is
        /// intended to be used for recording informational messages, warnings, and errors.</remarks>
        private readonly ITWLog _log;
        /// <summary>
        /// This holds the flags from the last full evaluation in GetStatus and is read by IsActive.
        /// </summary>
        private TWLicenseStatus _status = TWLicenseStatus.None;
        /// <summary>
        /// Initializes a new instance of the <see cref="twLicManager"/> class.
        /// </summary>
        /// <remarks>This constructor sets up the license manager by initializing the necessary
        /// configuration and licensing components  using the provided settings and logger. It also triggers the <see
        /// cref="LicenseStatusChanged"/> event to notify subscribers that the licensing manager has been initialized.</remarks>
        /// <param name="config">The configuration settings for the license manager, encapsulated in a <see cref="TrialLicConfig"/>
        /// instance.</param>
        /// <param name="twlogger">The logging interface used to record diagnostic and operational information for the license manager.</param>
        public twLicManager(IOptions<TrialLicConfig> config, ITWLog twlogger)
        {
            var check = config?.Value;
            if (check == null) throw new ArgumentNullException(nameof(config), "Config is null, cannot create LicenseManager");
            _config = check;
            // The logger must be assigned before CreateConfigurationFrom runs, because that method
            // logs through _log. _config must also be set before the manager is created, because
            // UpdateLicenseLocation reads _config.ProductCode.
            _log = twlogger ?? throw new ArgumentNullException(nameof(twlogger), "Logger is null, cannot create LicenseManager");
            _config = config.Value;
            _licConfiguration = this.CreateConfigurationFrom(_config);
            // This is null when initialization threw. Construction still succeeds, but GetStatus,
            // IsTrial and GetUser then throw, and the other operations return failure results.
            _licenseManager = this.GetLicManagerInstanceAndInitialize(_licConfiguration);
            _allowedDaysWithoutServerCheck = _config.ServerCheckTimeLimitDays;
            if (_licenseManager != null)
                _log.Info("LicenseManager instance created and initialized");
            LicenseStatusChanged?.Invoke(this);
        }

        /// <summary>
        /// Creates a <see cref="LicenseSpring.Configuration"/> instance from the specified <see
        /// cref="TrialLicConfig"/>.
        /// </summary>
        /// <remarks>Missing <see cref="LicenseSpring.Configuration.ApiKey"/>, <see cref="LicenseSpring.Configuration.ProductCode"/>, <see
        /// cref="LicenseSpring.Configuration.SharedKey"/>, <see cref="LicenseSpring.Configuration.AppName"/> and
        /// <see cref="LicenseSpring.Configuration.AppVersion"/> values are set to empty strings.</remarks>
        /// <param name="config">The <see cref="TrialLicConfig"/> instance containing the configuration settings.</param>
        /// <returns>A <see cref="LicenseSpring.Configuration"/> instance populated with the values from the provided <paramref
        /// name="config"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="config"/> is <see langword="null"/>.</exception>
        private LicenseSpring.Configuration CreateConfigurationFrom(TrialLicConfig config)
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config), "TrialLicConfig is null, cannot create LicenseManager Configuration");
            // Missing values become empty strings, so the library never receives null for these
            // settings.
            var licConfiguration = new LicenseSpring.Configuration
            {
                ApiKey = config?.ApiKey ?? string.Empty,
                ProductCode = config?.ProductCode ?? string.Empty,
                SharedKey = config?.SharedKey ?? string.Empty,
                AppName = config?.AppName ?? string.Empty,
                AppVersion = config?.AppVersion ?? string.Empty,
            };
            _log.Debug($"LicenseManager Configuration created for application {config.AppName}");
            // Without configured extended options, the library's own defaults stay in place.
            if (config.ExtendedOptions != null)
            {
                licConfiguration.ExtendedOptions = this.CreateExtendedOptions(config.ExtendedOptions);
            }
            else
            {
                _log.Debug("LicenseManager ExtendedOptions is null, skipping extended options");
            }
            return licConfiguration;
        }

        /// <summary>
        /// Creates an instance of <see cref="ExtendedOptions"/> based on the provided <see cref="LSRLICExtendedOptions"/>
        /// configuration.
        /// </summary>
        /// <param name="config">The configuration object containing extended options.  If <paramref name="config"/> is <see
        /// langword="null"/>, default extended options will be created.</param>
        /// <returns>An <see cref="ExtendedOptions"/> instance populated with the values from the provided <paramref name="config"/>.
        /// If <paramref name="config"/> is <see langword="null"/>, the returned instance may contain default or empty
        /// values. If <paramref name="config"/> is an empty <see cref="LSRLICExtendedOptions"/>, the returned instance
        /// will also contain default or empty values.
        /// </returns>
        private ExtendedOptions CreateExtendedOptions(LSRLICExtendedOptions config)
        {
            // A null value is only logged. All reads below are null-conditional, so defaults are
            // produced.
            if (config == null)
            {
                _log.Debug("LicenseManager ExtendedOptions is null");
            }
            var extendedOptions = new LicenseSpring.ExtendedOptions();
            // Empty strings leave the library default unchanged. Only non-empty values override
            // it.
            if (!string.IsNullOrEmpty(config?.HardwareID))
            {
                extendedOptions.HardwareID = config?.HardwareID;
            }
            if (!string.IsNullOrEmpty(config?.LicenseFilePath))
            {
                extendedOptions.LicenseFilePath = config.LicenseFilePath;
            }
            extendedOptions.EnableVMDetection = config?.EnableVMDetection ?? false;
            extendedOptions.CollectNetworkInfo = config?.CollectNetworkInfo ?? false;
            if (!string.IsNullOrEmpty(config?.AlternateKey))
            {
                extendedOptions.AlternateKey = config?.AlternateKey;
            }
            if (!string.IsNullOrEmpty(config?.AlternateServiceURL))
            {
                extendedOptions.AlternateServiceURL = config.AlternateServiceURL;
            }
            if (config?.Proxy != null)
            {
                extendedOptions.Proxy = config.Proxy;
            }
            // Numeric and flag settings are copied as given whenever options exist, including zero
            // values.
            if (config != null)
            {
                extendedOptions.NetworkTimeout = config.NetworkTimeout;
            }
            if (config != null)
            {
                extendedOptions.CloudIdRequestTimeout = config.CloudIdRequestTimeout;
            }
            if (config != null)
            {
                extendedOptions.GracePeriod = config.GracePeriod;
            }
            if (config != null)
            {
                extendedOptions.ProtectOfflineActivation = config.ProtectOfflineActivation;
            }
            if (config?.CustomHeaders != null)
            {
                // The headers are added to the existing collection rather than replacing it.
                extendedOptions.CustomHeaders.AddRange(config.CustomHeaders);
            }
            return extendedOptions;
        }

        /// <summary>
        /// Retrieves an instance of the license manager and initializes it with the specified configuration.
        /// </summary>
        /// <remarks>If an exception occurs during initialization, it is logged, and the method returns
        /// <see langword="null"/>.</remarks>
        /// <param name="licConfiguration">The configuration settings used to initialize the license manager.</param>
        /// <returns>An <see cref="ILicenseManager"/> instance if initialization is successful; otherwise, <see langword="null"/>.</returns>
        private ILicenseManager GetLicManagerInstanceAndInitialize(LicenseSpring.Configuration licConfiguration)
        {
            // A null configuration is only logged. Initialize is still attempted, and its failure
            // is caught below.
            if (licConfiguration == null)
            {
                _log.Warn("LicenseManager Configuration is null, cannot initialize LicenseManager");
            }
            try
            {
                // GetInstance returns the library's shared manager, so every use of
                // LicenseManager.GetInstance elsewhere sees this same initialized instance.
                // Initialize must run before any license call.
                var licenseManager = LicenseSpring.LicenseManager.GetInstance();
                licenseManager.Initialize(licConfiguration);
                licenseManager.CurrentLicense();
                this.UpdateLicenseLocation(licenseManager);
                return licenseManager;
            }
            catch (Exception ex)
            {
                // Any failure in initialize, load or location update ends here. The manager
                // becomes null instead of the constructor throwing.
                _log.Error("GetLicManagerInstanceAndInitialize:", ex);
                return null;
            }
        }

        /// <summary>
        /// Updates the data location of the specified <see cref="ILicenseManager"/> instance.
        /// </summary>
        /// <remarks>This method sets the <see cref="ILicenseManager.DataLocation"/> property of the
        /// provided instance to a folder named after the configured product code inside the common documents folder.</remarks>
        /// <param name="licenseManager">The <see cref="ILicenseManager"/> instance whose data location will be updated.</param>
        private void UpdateLicenseLocation(ILicenseManager licenseManager)
        {
            if (licenseManager == null)
            {
                _log.Error("LicenseManager instance is null, cannot update license location");
                return;
            }
            // The data folder is the common documents folder plus the product code. For example,
            // product code "PRD1" gives "<CommonDocuments>\PRD1". A null or empty code makes
            // Path.Combine return the common documents folder itself.
            string appPath = this._config.ProductCode ?? string.Empty;
            string dataLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), appPath);
            licenseManager.DataLocation = dataLocation;
        }

        /// <summary>
        /// Activates the specified license using the provided license key.
        /// </summary>
        /// <remarks>If the <paramref name="license_key"/> is provided and valid, the method activates
        /// the corresponding license. If the key is invalid or no current license exists, the method returns <see
        /// langword="false"/> and sets an appropriate error message.</remarks>
        /// <param name="license_key">The license key as a string, or <see langword="null"/> to attempt activation using the current license.</param>
        /// <returns>An <see cref="LMOptional{Boolean}"/> indicating the result of the license activation.  Returns <see
        /// langword="true"/> if the license was successfully activated; otherwise, returns <see langword="false"/> with
        /// an optional message describing the failure.</returns>
        public LMOptional<bool> ActivateLicense(string license_key = null)
        {
            LicenseID id;
            if (!string.IsNullOrEmpty(license_key))
            {
                id = LicenseSpring.LicenseID.FromKey(license_key);
            }
            else
            {
                // An empty or null key falls back to the current license's ID. With no current
                // license, an ID is built from an empty key, so the null check below only catches
                // a null return from FromKey.
                id = _licenseManager?.CurrentLicense()?.Id() ?? LicenseSpring.LicenseID.FromKey(string.Empty);
            }
            if (id == null)
            {
                _log.Error("No current license to activate for the given key");
                return new LMOptional<bool>(false, "No current license to activate");
            }
            if (_licenseManager == null)
            {
                _log.Error("LicenseManager instance is null, cannot activate license");
                return new LMOptional<bool>(false, "LicenseManager Not Initialized");
            }
            try
            {
                _licenseManager.ActivateLicense(id);
                LicenseStatusChanged?.Invoke(this);
                return true;
            }
            catch (LicenseNotFoundException notFoundEx)
            {
                _log.Error("LicenseNotFoundException:", notFoundEx);
                return new LMOptional<bool>(false, notFoundEx.Message);
            }
            catch (LicenseActivationException actEx)
            {
                _log.Error("LicenseActivationException:", actEx);
                return new LMOptional<bool>(false, actEx.Message);
            }
            catch (LicenseDisabledException disEx)
            {
                _log.Error("LicenseDisabledException:", disEx);
                return new LMOptional<bool>(false, disEx.Message);
            }
            catch (Exception ex)
            {
                _log.Error("ActivateLicense:", ex);
                return new LMOptional<bool>(false, ex.Message);
            }
        }
        /// <summary>
        /// Activates a license using the provided license key.
        /// </summary>
        /// <remarks>This method attempts to activate a license by creating a <see cref="LicenseID"/>
        /// from the provided key and using it to retrieve the corresponding license. If the key is invalid or the
        /// license cannot be retrieved, the method returns an instance of <see cref="LMOptional{Boolean}"/> indicating
        /// failure.</remarks>
        /// <param name="entryKey">The license key used to identify the license to be activated. Cannot be <see langword="null"/>.</param>
        /// <returns>An <see cref="LMOptional{Boolean}"/> instance containing the result of the activation.  If successful, the
        /// value will indicate success; otherwise, it will contain details about the failure.</returns>
        public LMOptional<bool> ActivateLicenseByKey(string entryKey)
        {
            // Only null is rejected here. An empty string is passed on to LicenseID.FromKey.
            if (entryKey == null)
            {
                _log.Error("License key is null, cannot activate license");
                return new LMOptional<bool>(false, "License key is null, cannot activate license");
            }
            try
            {
                var myId = LicenseSpring.LicenseID.FromKey(entryKey);
                if (myId == null)
                {
                    _log.Error("Failed to create LicenseID from key entry");
                    return new LMOptional<bool>(false, "Failed to create LicenseID from key entry");
                }
                var license = _licenseManager?.ActivateLicense(myId);
                if (license == null)
                {
                    _log.Error("Failed to get the license based on the key entry.");
                    LicenseStatusChanged?.Invoke(this);
                    return new LMOptional<bool>(false, "Failed to get the license based on the key entry.");
                }
                else
                {
                    LicenseStatusChanged?.Invoke(this);
                    return new LMOptional<bool>(true);
                }
            }
            catch (Exception ex)
            {
                _log.Error("ActivateLicenseByKey:", ex);
                return new LMOptional<bool>(false, ex.Message);
            }
        }

        /// <summary>
        /// Deactivates the current license and clears any local storage associated with the license.
        /// </summary>
        /// <remarks>This method first attempts to deactivate the current license. If the deactivation
        /// is successful, it clears the local storage associated with the license. If any error occurs during
        /// deactivation or storage clearing, the method returns a result indicating the failure.  The operation is
        /// logged for diagnostic purposes, and appropriate error messages are returned in the result.</remarks>
        /// <returns>An <see cref="LMOptional{Boolean}"/> indicating the outcome of the operation.  The result is <see
        /// langword="true"/> if the license was successfully deactivated and local storage was cleared; otherwise, <see
        /// langword="false"/> with an accompanying error message.</returns>
        public LMOptional<bool> DeactivateAndClear()
        {
            // DeactivateLicense also reports true when the manager is not initialized or no
            // license is present. Local storage is then cleared in those cases as well.
            var deactivate = this.DeactivateLicense();
            // A result without a value and a false value are both reported as a failed
            // deactivation, with the inner messages appended after a fixed first line.
            if (!deactivate.HasValue)
            {
                _log.Error("DeactivateLicense returned null for result.");
                var failResult = new LMOptional<bool>(false);
                failResult.Messages.Add("Deactivation failed.");
                failResult.Messages.AddRange(deactivate.Messages);
                return failResult;
            }
            if (!deactivate.Value)
            {
                _log.Error("DeactivateLicense was not successful.");
                var failResult = new LMOptional<bool>(false);
                failResult.Messages.Add("Deactivation failed.");
                failResult.Messages.AddRange(deactivate.Messages);
                return failResult;
            }
            try
            {
                _log.Debug($"ClearLocalStorage:");
                _licenseManager?.ClearLocalStorage();
                // Messages from deactivation, such as the notice that no license was present, are
                // carried into the success result.
                var freeResult = new LMOptional<bool>(true);
                freeResult.Messages.AddRange(deactivate.Messages);
                _log.Debug("Deactivate License - Storage Cleared Success");
                LicenseStatusChanged?.Invoke(this);
                return freeResult;
            }
            catch (Exception ex)
            {
                _log.Error("DeactivateAndClear:", ex);
                // Only a fixed message is returned; the exception details are kept in the log.
                return new LMOptional<bool>(false, "ClearLocalStorage failed.");
            }
        }

        /// <summary>
        /// Deactivates the current license managed by the license manager.
        /// </summary>
        /// <remarks>This method attempts to deactivate the current license managed by the license manager. 
        /// If the deactivation is successful, the method returns <see langword="true"/>. 
        /// If the license manager is not initialized or no license is available to deactivate, the method returns <see langword="true"/> with an explanatory message. 
        /// If the deactivation fails, or the license is still reported as active or OK afterwards, the method logs the problem and returns <see langword="false"/> with a corresponding error message.</remarks>
        /// <returns>An <see cref="LMOptional{Boolean}"/> indicating the result of the deactivation operation.  The value is <see
        /// langword="true"/> if there is no license left active; otherwise, <see langword="false"/>.</returns>
        public LMOptional<bool> DeactivateLicense()
        {
            // Having nothing to deactivate is treated as success, with an explanatory message.
            if (_licenseManager == null)
            {
                return new LMOptional<bool>(true, "LicenseManager Not Initialized");
            }
            if (_licenseManager.CurrentLicense() == null)
            {
                _log.Warn("No activated_trial_license to deactivate");
                var message = new LMOptional<bool>(true, "No activated_trial_license to deactivate");
                LicenseStatusChanged?.Invoke(this);
                return message;
            }

            // A failed deactivation still notifies subscribers, since the license state may have
            // changed partway.
            if (!_licenseManager.CurrentLicense().Deactivate(false))
            {
                _log.Error("License deactivation failed");
                var result = new LMOptional<bool>(false, "License deactivation failed");
                LicenseStatusChanged?.Invoke(this);
                return result;
            }
            // A successful Deactivate call is not trusted by itself. The license must also no
            // longer report OK or Active. A current license that is now gone yields None and
            // counts as success.
            var status = this.GetStatus();
            if (status.HasFlag(TWLicenseStatus.OK) ||
                status.HasFlag(TWLicenseStatus.Active))
            {
                _log.Debug("License did not deactivated");
                LicenseStatusChanged?.Invoke(this);
                return new LMOptional<bool>(false, "License did not deactivate.");
            }
            _log.Debug("License Deactivation Success");
            LicenseStatusChanged?.Invoke(this);
            return new LMOptional<bool>(true);
        }

        /// <summary>
        /// Attempts to retrieve a trial activated_trial_license and activate it.
        /// </summary>
        /// <remarks>This method first retrieves a trial activated_trial_license using the <see
        /// cref="_licenseManager"/>. If the trial activated_trial_license is successfully retrieved, it attempts to activate the
        /// activated_trial_license. The method logs errors and returns a failed result if the trial activated_trial_license cannot be
        /// retrieved or activated.</remarks>
        /// <returns>An <see cref="LMOptional{Boolean}"/> indicating the result of the operation.  The result will be <see
        /// langword="true"/> if the trial activated_trial_license is successfully retrieved and activated; otherwise, <see
        /// langword="false"/>.</returns>
        public LMOptional<bool> GetAndActivateTrialLicense()
        {
            // Retrieval and activation use separate try blocks. A failure to obtain the trial ID
            // is reported before any activation is attempted.
            LicenseID trialLicense;
            try
            {
                trialLicense = _licenseManager?.GetTrialLicense();
                if (trialLicense == null)
                {
                    _log.Error("Failed to get trial GetTrialLicense");
                    return new LMOptional<bool>(false, "Failed to get trial");
                }
                else
                {
                    _log.Debug($"Trial {trialLicense} retrieved, activating...");
                }
            }
            catch (MissingEmailException)
            {
                _log.Error("Trial require an email, even for trial licenses.");
                return new LMOptional<bool>(false, $"Trials require an email, please provide a valid email.");
            }
            catch (Exception ex)
            {
                _log.Error("GetTrialLicense:", ex);
                return new LMOptional<bool>(false, ex.Message);
            }

            try
            {
                // The returned license is discarded. Success is decided only from the refreshed
                // trial and active status.
                _ = _licenseManager?.ActivateLicense(trialLicense);
                // GetStatus is called for its side effect: it refreshes the cached _status that
                // IsActive reads. Without this call, the check below would judge the trial on the
                // status from an earlier call.
                this.GetStatus();
                LicenseStatusChanged?.Invoke(this);
                // A trial counts as started only when the license is both a trial and carries the
                // Active flag.
                if (this.IsTrial() && this.IsActive)
                {
                    return new LMOptional<bool>(true);
                }
                else
                {
                    return new LMOptional<bool>(false, "Failed to activate trial activated_trial_license");
                }
            }
            catch (Exception ex)
            {
                _log.Error("ActivateLicense:", ex);
                return new LMOptional<bool>(false, ex.Message);
            }
        }
        /// <summary>
        /// Retrieves information about the current activated_trial_license.
        /// </summary>
        /// <remarks>This method queries the license manager to obtain details about the current
        /// activated_trial_license, including its validity, type, start date, and other relevant information. If the license manager
        /// is not initialized or an error occurs during the retrieval process, an <see
        /// cref="LMOptional{T}"/> containing the error message is returned.</remarks>
        /// <returns>An <see cref="LMOptional{T}"/> containing <see cref="LicenseInfo"/> with details about the activated_trial_license, including validity period, start date, type, and other metadata.
        /// Returns an error message in the <see cref="LMOptional{T}"/> if the license manager is not initialized or if an exception occurs during the process.</returns>
        public LMOptional<LicenseInfo> GetLicenseInfo()
        {
            if (_licenseManager == null)
            {
                _log.Error("LicenseManager instance is null, cannot retrieve activated_trial_license info");
                return new LMOptional<LicenseInfo>("\"LicenseManager instance is null, cannot retrieve activated_trial_license info\"");
            }
            try
            {
                var instance = LicenseSpring.LicenseManager.GetInstance();
                var dataLocation = instance.DataLocation;
                var licFileName = instance.LicenseFileName;
                ProductDetails details = _licenseManager?.GetProductDetails(true, true);
                LicenseSpring.LicenseType? licWithType = _licenseManager?.CurrentLicense()?.Type();
                string path = _licenseManager?.LicenseFilePath();
                // An empty or unusable path is reported as null, so LicenseFileFullPath is either
                // a valid file path or absent.
                if (string.IsNullOrEmpty(path) || !LicExtensions.IsValidFilePath(path))
                {
                    path = null;
                }
                var license = _licenseManager?.CurrentLicense();
                // This also refreshes _status, so IsActive reflects the state at the time of this
                // query.
                var status = this.GetStatus();
                LicenseInfo info = new LicenseInfo()
                {
                    LicenseType = licWithType != null ? (LSRLicenseType)licWithType.Value.ToLicenseType() : null,
                    ProductName = details?.ProductName,
                    ProductCode = details?.ProductCode,
                    IsTrialAllowed = details?.IsTrialAllowed,
                    TrialPeriod = details?.TrialPeriod,
                    AuthorizationType = details?.AuthorizationType.ToAuthType(),
                    VersionInfo = details?.VersionInfo.ToVersionInfo(),
                    LicenseFileFullPath = path,
                    Days_Since_Check = license?.DaysPassedSinceLastCheck(),
                    Days_Remaining = license?.DaysRemaining(),
                    Transfer_Count = license?.TransferCount(),
                    Times_Activated = license?.TimesActivated(),
                    Max_Activations = license?.MaxActivations(),
                    Validity_Period = license?.ValidityPeriod(),
                    LicenseKey = license?.Id()?.Key,
                    User = license?.User(),
                    IsTrial = license?.IsTrial(),
                    IsValid = license?.IsValid() ?? false,
                    StartDate = license?.StartDate(),
                    Status = status.ToString(),
                    TotalCount = license?.TotalConsumption(),
                    SubscriptionGracePeriod = license?.SubscriptionGracePeriod().ToDays(),
                    GracePeriodEndDateTime = license?.GracePeriodEndDateTime(),
                    GracePeriodHoursRemaining = license?.GracePeriodHoursRemaining(),
                    IsGracePeriodStarted = license?.IsGracePeriodStarted(),
                    IsSubscriptionGracePeriodStarted = license?.IsSubscriptionGracePeriodStarted(),
                    ValidityWithGracePeriod = license?.ValidityWithGracePeriod(),
                };
                // The configuration is updated from the same snapshot that is cached and returned.
                _config?.UpdateFromLicenseInfo(info);
                // Each successful call replaces the cached snapshot returned by the LicenseInfo
                // property.
                this._licenseInfo = info;
                return new LMOptional<LicenseInfo>(info);
            }
            catch (Exception ex)
            {
                // Failures return a message-only result with no value, and the cached snapshot is
                // left as it was.
                _log.Error("GetLicenseInfo:", ex);
                return new LMOptional<LicenseInfo>(ex.Message);
            }
        }

        public TWLicenseStatus GetStatus()
        {
            // Unlike most operations here, a missing manager throws instead of returning a result.
            // Callers must check the manager first or handle the exception.
            if (_licenseManager == null)
            {
                throw new Exception("LicenseManager instance is null, cannot retrieve activated_trial_license status");
            }
            var license = _licenseManager.CurrentLicense();
            if (license == null)
            {
                // This early return, and the one for a null status below, leave _status untouched.
                // IsActive then keeps reporting the flags from the last full evaluation.
                return TWLicenseStatus.None;
            }
            LicenseStatus licenseStatus = license.Status();
            if (licenseStatus == null)
            {
                return TWLicenseStatus.Unknown;
            }
            // The status is rebuilt from Unknown on every call, so flags from an earlier license
            // state do not carry over. For example, an enabled, active, OK, non-trial license
            // yields Unknown | Enabled | Active | OK.
            this._status = TWLicenseStatus.Unknown;
            if (licenseStatus.IsExpired())
            {
                this._status |= TWLicenseStatus.Expired;
            }
            if (_licenseManager?.CurrentLicense().IsExpired() ?? false)
            {
                this._status |= TWLicenseStatus.Deleted;
            }
            if (licenseStatus.IsEnabled())
            {
                this._status |= TWLicenseStatus.Enabled;
            }
            // Exactly one of Active or Inactive is always added once a status object exists.
            if (licenseStatus.IsActive())
            {
                this._status |= TWLicenseStatus.Active;
            }
            else
            {
                this._status |= TWLicenseStatus.Inactive;
            }
            if (licenseStatus.IsOk())
            {
                this._status |= TWLicenseStatus.OK;
            }
            // IsTrial reads the current license again. The manager is known to be non-null here,
            // so it does not throw for that reason.
            if (this.IsTrial())
            {
                this._status |= TWLicenseStatus.Trial;
            }
            return this._status;
        }
        public LicenseSpring.LicenseUser GetUser()
        {
            if (_licenseManager == null)
            {
                throw new Exception("LicenseManager instance is null, cannot fetch users");
            }
            var users = _licenseManager?.CurrentLicense().LicenseUser();
            if (users == null)
            {
                throw new Exception("Failed to fetch users");
            }
            return users;
        }
        public LMOptional<bool> IsLicenseValid()
        {
            // A missing manager yields a result that carries only a message and no value, so
            // HasValue is false.
            if (_licenseManager == null)
            {
                _log.Error("LicenseManager instance is null, cannot check activated_trial_license");
                return new LMOptional<bool>("\"LicenseManager instance is null, cannot check activated_trial_license\"");
            }
            var license = _licenseManager.CurrentLicense();
            // No current license is reported as not valid rather than as an error.
            if (license == null)
            {
                _log.Warn("No activated_trial_license to check");
                return new LMOptional<bool>(false);
            }
            try
            {
                // Any non-null result from the online check counts as valid.
                var result = license.Check();
                return new LMOptional<bool>(result != null);
            }
            catch (NetworkException netEx)
            {
                _log.Warn("NetworkException:", netEx);
                return new LMOptional<bool>(false, netEx.Message);
            }
            catch (LicenseServerException lssEx)
            {
                _log.Warn("LicenseServerException:", lssEx);
                return new LMOptional<bool>(false, lssEx.Message);
            }
            catch (LicenseSpringException ex)
            {
                _log.Warn("IsLicenseValid:", ex);
                var daysUntilLS = license.DaysPassedSinceLastCheck();
                var allowedBeforeCheckNeeded = _allowedDaysWithoutServerCheck;
                // The comparison is strictly greater. With a limit of 7, a license last checked 7
                // days ago still passes with a warning message, and one checked 8 days ago fails.
                // A limit of 0 fails as soon as a whole day has passed.
                var needsCheck = daysUntilLS > allowedBeforeCheckNeeded;
                if (needsCheck)
                {
                    _log.Info("License check failed, grace period exceeded");
                    return new LMOptional<bool>(false, "License check failed, grace period exceeded");
                }
                else
                {
                    _log.Info("License check failed, grace period not exceeded");
                    // The value is true even though the check failed. Callers that need to know
                    // the server was not reached must look at the message, not only the value.
                    return new LMOptional<bool>(true, "License check failed, grace period not exceeded");
                }
            }
        }
        /// <summary>
        /// Determines whether the current License is a trial version.
        /// </summary>
        /// <remarks>This method checks the license status of the current License to determine if it is
        /// a trial version.</remarks>
        /// <returns><see langword="true"/> if the current License is a trial version; otherwise, <see
        /// langword="false"/>.</returns>
        public bool IsTrial()
        {
            // This exception propagates through GetStatus and GetAndActivateTrialLicense, where
            // the general handler turns it into a failed result.
            if (_licenseManager == null)
            {
                throw new Exception("LicenseManager instance is null, cannot retrieve activated_trial_license trial status");
            }
            if (_licenseManager.CurrentLicense() == null)
            {
                return false;
            }
            var license = _licenseManager?.CurrentLicense();
            if (license == null)
            {
                return false;
            }
            return license?.IsTrial() ?? false;
        }

        public async Task<bool> CheckServiceOnlineAsync()
        {
            try
            {
                // The blocking IsOnline call runs on a pool thread. Its exceptions surface at the
                // await and are caught below. A missing manager is reported as offline.
                var onlineStatus = await Task.Run(() =>
                {
                    return _licenseManager?.IsOnline(false) ?? false;
                });
                _log?.Info("Trial License Server is " + (onlineStatus ? "Up" : "Down"));
                return onlineStatus;
            }
            catch (Exception err)
            {
                _log.Error("CheckServiceOnlineAsync:", err);
                return false;
            }
        }
        /// <summary>
        /// Gets information about the current license.
        /// </summary>
        /// <remarks>The information is retrieved on first access and cached afterwards.
        /// The value is <c>null</c> if the information could not be retrieved.</remarks>
        public LicenseInfo LicenseInfo
        {
            get
            {
                // The cache is filled only by a successful retrieval. A failed attempt leaves it
                // null, so the next access tries again. Once filled, it changes only when
                // GetLicenseInfo is called again.
                if (_licenseInfo == null)
                {
                    var result = GetLicenseInfo();
                    if (result.HasValue)
                    {
                        _licenseInfo = result.Value;
                    }
                }
                return _licenseInfo;
            }
            private set
            {
                _licenseInfo = value;
            }
        }

        /// <summary>
        /// Gets the current configuration settings for the license management system.
        /// </summary>
        public TrialLicConfig Config => this._config;
        /// <summary>
        /// Gets a value indicating whether the last retrieved license status includes the active flag.
        /// </summary>
        public bool IsActive => _status.HasFlag(TWLicenseStatus.Active);
        /// <summary>
        /// Releases the unmanaged resources and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to
        /// release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                _disposedValue = true;
            }
        }
        /// <summary>
        /// Releases the resources used by the current instance of the class.
        /// </summary>
        /// <remarks>Call this method when the object is no longer needed to free its associated
        /// resources. After calling <see cref="Dispose"/>, the object should not be used. This method suppresses
        /// finalization, which may improve performance by preventing the garbage collector from calling the object's
        /// finalizer.</remarks>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
