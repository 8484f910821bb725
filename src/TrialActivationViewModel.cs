using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LicenseSpring;
using twLogging;

namespace jalvoLor;

/// <summary>
/// Represents the view model for obtaining and activating a trial license.
/// </summary>
/// <remarks>
/// This view model extends <see cref="ObservableValidator"/> and implements <see cref="ITrialActivationViewModel"/>.
/// It provides functionality for getting and activating a trial license, including status updates and logging.
/// </remarks>
internal partial class TrialActivationViewModel :
    ObservableValidator, ITrialActivationViewModel
{
    #region message constants
    internal const string _lM_FAIL_ACTIVATE = "Failed to activate the license.";
    internal const string _lM_FAIL_CUSTOMER_CREATE = "Failed to create customer, check email format.";
    internal const string _lM_FAIL_CUSTOMER_EMAIL = "Email is incorrect.";
    internal const string _lM_NOT_AVAILABLE = "License manager is not available.";
    internal const string _lM_PASS_ACIVATE = "License activated successfully.";
    #endregion

    #region private members with ObservableProperty attributes
    /// <summary>
    /// Gets or sets the message indicating the result of the activation process.
    /// </summary>
    /// <remarks>
    /// This property is updated during the license activation process to provide feedback
    /// on whether the activation was successful or if an error occurred.
    /// </remarks>
    [ObservableProperty]
    private string? _activatedMessage;

    /// <summary>
    /// Gets or sets the status of the license activation operation.
    /// </summary>
    /// <value>
    /// Returns <see langword="true"/> if the activation operation was successful;
    /// <see langword="false"/> if it failed; or <see langword="null"/> if the status is undetermined.
    /// </value>
    /// <remarks>
    /// This property is updated during the license activation process to reflect whether the operation
    /// completed successfully or encountered an issue.
    /// </remarks>
    [ObservableProperty]
    private bool? _activatedSuccess;

    /// <summary>
    /// Gets or sets the email address of the customer.
    /// </summary>
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "Customer email is required.")]
    [EmailAddress(ErrorMessage = "Invalid email address format.")]
    private string? _customerEmail;

    /// <summary>
    /// Gets or sets the message indicating the result of the deactivation process.
    /// </summary>
    [ObservableProperty]
    private string? _deactivatedMessage;

    /// <summary>
    /// Gets or sets a value indicating whether the license deactivation operation was successful.
    /// </summary>
    [ObservableProperty]
    private bool? _deactivatedSuccess;

    /// <summary>
    /// Gets or sets the license key retrieved from the license manager.
    /// </summary>
    [ObservableProperty]
    private string? _licenseKey;
    #endregion

    #region private and backing and readonly members
    private readonly ITWLicManager? _licenseManager;

    private readonly ITWLog? _logger;

    private bool _showEmail;
    #endregion

    #region public members
    public IRelayCommand GetTrialLicense { get; private set; }

    public bool ShowEmailAndPassword
    {
        get => _showEmail;
        private set
        {
            // Raising PropertyChanged only on a real change avoids redundant UI refreshes.
            if (_showEmail == value)
            {
                return;
            }
            _showEmail = value;
            OnPropertyChanged();
        }
    }
    #endregion

    #region constructor
    public TrialActivationViewModel(ITWLicManager? licman, ITWLog twlogger)
    {
        _licenseManager = licman;
        _logger = twlogger;
        // Going through the generated setter runs validation, so the Required rule flags the empty
        // email as an error from the start.
        CustomerEmail = string.Empty;

        // No CanExecute is given, so the command is always enabled; the null manager case is
        // handled inside the handler.
        GetTrialLicense = new RelayCommand(GetTrailLicense);
        // This is false when the manager or its LicenseInfo is null, and true only for user-based
        // authorization.
        ShowEmailAndPassword = _licenseManager?.LicenseInfo?.AuthorizationType == AuthorizationType.UserBased;
    }
    #endregion

    #region private methods

    /// <summary>
    /// Clears license key, activated success and message.
    /// </summary>
    private void ClearActivationMessageStateAndLicKey()
    {
        LicenseKey = null;
        ActivatedSuccess = null;
        ActivatedMessage = null;
    }

    /// <summary>
    /// Gets and activates trial license.
    /// </summary>
    private void GetTrailLicense()
    {
        // Clearing first means a failed attempt never leaves the previous run's key or message on
        // screen.
        ClearActivationMessageStateAndLicKey();

        // With no manager, the same failure fields are set and logged, so the view reports this
        // case like a failed activation.
        if (_licenseManager == null)
        {
            ActivatedSuccess = false;
            ActivatedMessage = _lM_NOT_AVAILABLE;
            _ = _logger?.Error(_lM_NOT_AVAILABLE);
            return;
        }
        var op = _licenseManager.GetAndActivateTrialLicense();

        // ActivatedSuccess follows op.Value directly, so it is never left null after a call to the
        // manager.
        var success = op.Value;
        ActivatedSuccess = success;
        if (!success)
        {
            // The operation's text is appended to the displayed message only when it carries
            // messages. The log line below always includes it.
            ActivatedMessage = op.Messages != null
                ? $"{_lM_FAIL_ACTIVATE} {op}"
                : _lM_FAIL_ACTIVATE;
            _ = _logger?.Error($"{_lM_FAIL_ACTIVATE} {op}");
        }
        else
        {
            _ = _logger!.Debug(_lM_PASS_ACIVATE);
            ActivatedMessage = _lM_PASS_ACIVATE;
            // The key is read from LicenseInfo after activation, so LicenseKey stays null if no
            // licence info is present.
            LicenseKey = _licenseManager.LicenseInfo?.LicenseKey;
        }
    }
    #endregion
}
