/*
 * Backs a license-key activation form. ValidateKeyEntry checks the entered key against a pattern
 * of four groups of four characters and sets ActivateEnable from the result. The ActivateAsync
 * command then passes the key to the license manager and reports the outcome through
 * ActivatedSuccess and ActivatedMessage, logging failures. Setting EntryKey does not change
 * ActivateEnable; only ValidateKeyEntry does.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace jalvoLor;

internal class ActivateKeyViewModel : ObservableValidator, IActivateKeyViewModel
{
    #region Member Variables
    /// <summary>
    /// Shared message texts; the failure and success texts are both shown to the user and written
    /// to the log.
    /// </summary>
    internal const string _lM_FAIL_ACTIVATE = "Failed to activate the license.";
    internal const string _lM_NOT_AVAILABLE = "License manager is not available.";
    internal const string _lM_PASS_ACIVATE = "License activated successfully.";

    private bool _activateEnable;
    private string? _activatedMessage;
    /// <summary>
    /// Null until the first activation attempt, then true or false for the outcome.
    /// </summary>
    private bool? _activatedSuccess;
    private string _entryKey = default!;

    private readonly ITWLicManager _licenseManager;
    private readonly twLogging.ITWLog _logger;
    #endregion

    public ActivateKeyViewModel(ITWLicManager licman, twLogging.ITWLog twlogger)
    {
        _licenseManager = licman;
        _logger = twlogger;
        ActivateAsync = new AsyncRelayCommand(ActivateLicenseFromKey);
    }

    #region Properties and Events
    [Description("Activate the license using the provided key.")]
    public IAsyncRelayCommand ActivateAsync { get; private set; }

    public string? ActivatedMessage { get => _activatedMessage; private set => SetProperty(ref _activatedMessage, value); }

    public bool? ActivatedSuccess { get => _activatedSuccess; private set => SetProperty(ref _activatedSuccess, value); }

    public bool ActivateEnable
    {
        get => _activateEnable;
        private set
        {
            // Skipping an unchanged value avoids raising PropertyChanged on every validation pass.
            if (_activateEnable == value) 
            { 
                return; 
            }

            _activateEnable = value;
            OnPropertyChanged(nameof(ActivateEnable));
        }
    }

    /// <summary>
    /// Reads the Description attribute on ActivateAsync through GetDescription, so the tool tip
    /// text comes from that attribute.
    /// </summary>
    public string ActivateToolTip => this.GetDescription(nameof(ActivateAsync));

    /// <summary>
    /// RegularExpressionAttribute requires the whole value to match, so ABCD-1234-EF56-7890 passes
    /// while lower-case letters or a fifth group fail; a null or empty key counts as valid here,
    /// which is why ActivateLicenseFromKey rejects blank keys itself.
    /// </summary>
    [RegularExpression(@"[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}", ErrorMessage = "Key can only have alpha numeric entries and must be property formed.")]
    public string EntryKey
    {
        get => _entryKey;
        set
        {
            if (_entryKey == value)
            {
                return; 
            }

            _entryKey = value;
            OnPropertyChanged(nameof(EntryKey));
        }
    }

    public string EntryKeyCaption => this.GetDisplayName(nameof(EntryKey));

    public string? EntryKeyToolTip => this.GetDescription(nameof(EntryKey));
    #endregion

    #region Public and private methods
    /// <summary>
    /// Checks run in order: a missing manager, a blank key, then an authorization type other than
    /// KeyBased. A null LicenseInfo also fails that last check, because the null-conditional yields
    /// null. Each failed check sets a message and returns before the manager is called.
    /// </summary>
    private async Task ActivateLicenseFromKey()
    {
        if (_licenseManager == null)
        {
            ActivatedMessage = _lM_NOT_AVAILABLE;
            ActivatedSuccess = false; 
            return;
        }
        if (string.IsNullOrWhiteSpace(EntryKey))
        {
            ActivatedMessage = "No key provided.";
            ActivatedSuccess = false;
            return; 
        }

        if (_licenseManager.LicenseInfo?.AuthorizationType != AuthorizationType.KeyBased)
        {
            ActivatedMessage = "License Authorization is not a key type.";
            ActivatedSuccess = false;
            return; 
        }

        LMOptional<bool> lmresult = _licenseManager.ActivateLicenseByKey(EntryKey);
        // The manager's Value becomes the outcome directly; on false, the result text is appended
        // to the message when Messages is not null.
        ActivatedSuccess = lmresult.Value;

        if (ActivatedSuccess == false)
        {
            ActivatedMessage = lmresult.Messages == null ? _lM_FAIL_ACTIVATE : $"{_lM_FAIL_ACTIVATE} {lmresult}";
            _logger?.Error($"{_lM_FAIL_ACTIVATE} {lmresult}");
            return;
        }
        else
        {
            _logger.Debug(_lM_PASS_ACIVATE);
        }

        ActivatedMessage = _lM_PASS_ACIVATE;
    }

    public (bool, List<ValidationResult>) ValidateKeyEntry()
    {
        // MemberName tells the validator which property's attributes to apply, here only the
        // pattern on EntryKey.
        ValidationContext context = new(this) { MemberName = nameof(EntryKey) };
        List<ValidationResult> validationResults = [];

        bool IsValid = Validator.TryValidateProperty(EntryKey, context, validationResults);
        // The command's enabled state therefore follows the most recent validation.
        ActivateEnable = IsValid;
        
        return (IsValid, validationResults);    
    }
    #endregion
}
