/*
 * A view model for a license portal screen that keeps the bound properties in step with an
 * ITWLicManager and runs its trial, key-activation, deactivation and clear-data commands. The
 * constructor reads the manager's state through EvaluateValidity and subscribes so that each
 * LicenseStatusChanged event re-runs that evaluation. ValidLicenseViewVisibility decides which
 * half of the view shows, and ActivateEnable depends on both it and the format of EntryKey.
 * Navigation and confirmation dialogs are left to the view, which handles the NavigateTo and
 * PromptForDeleteLicense events.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using jalvoLor.Common;

namespace jalvoLor;
internal partial class PortalViewModel :
	ObservableObject, IPortalViewModel
{
	#region Constructors

	public PortalViewModel(ILogger<PortalViewModel> logger, ITWLicManager lSRLic) {
		_logger = logger;
		_licenseManager = lSRLic;

		// The logger and license manager may be null, so every use goes through a null check or
		// the ?. operator.
		_logger?.LogDebug("PortalViewModel created.");
		// This runs before the commands are created; it only sets visibility, activation and fault
		// state, and needs no command.
		EvaluateValidity();

		GetTrialLicense = new RelayCommand(GetTrailLicense);

		if (_licenseManager != null) {
			// When the manager reports a status change, validity and the activation button state
			// are recomputed.
			_licenseManager.LicenseStatusChanged += (ITWLicManager s) => {
				EvaluateValidity();
			};
		}

		GoToStoreCommand = new RelayCommand(NavToStore);
		GoToUserPortalCommand = new RelayCommand(NavToUserPortal);

		ActivateWithKey = new RelayCommand(() => ActivateLicenseFromKey());

		DeactivateLicense = new RelayCommand(DisplayDeleteLicensePrompt);
		ClearLicenseDataCommand = new RelayCommand(DisplayClearLicenseDataPrompt);

		// Runs once, so the store and portal links reflect the manager's configuration only as it
		// stood at construction.
		SetupStoreAndPortalNavigation();
	}

	#endregion Constructors

	#region Properties

	/// <summary>
	/// The toolkit source generator turns this field into an ActivatedSuccess property with change
	/// notification. It is tri-state: null means no attempt is being shown, true means success,
	/// false means failure.
	/// </summary>
	[ObservableProperty]
	private bool? _activatedSuccess;
	
	public event NavigateToURIEventHandler? NavigateToStoreEvent;
	public event NavigateToURIEventHandler? NavigateToUserPortalEvent;

	public event ShowPromptEventHandler? PromptForDeleteLicenseEvent;

	[DisplayName("Activation Message")]
	[Description("Message from the activation process.")]
	public string? ActivatedMessage {
		get => _activatedMessage;
		private set {
			if(_activatedMessage == value) {
				return;
			}
			_activatedMessage = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// GetLabelFromDisplayName appends a colon, so this yields "Activation Message:".
	/// </summary>
	public string ActivatedMessageCaption => this.GetLabelFromDisplayName(nameof(ActivatedMessage));

	public string ActivatedMessageToolTip => this.GetDescription(nameof(ActivatedMessage));

	/// <summary>
	/// True only when ActivatedMessage holds at least one character.
	/// </summary>
	public bool? ActivatedMessageVisible => !ActivatedMessage.IsNullOrEmpty();

	public bool ActivateEnable {
		get => _activateEnable;
		private set {
			if(_activateEnable == value) {
				return;
			}
			_activateEnable = value;
			OnPropertyChanged();
		}
	}

	[Description("Activate the license using the provided key.")]
	public IRelayCommand ActivateWithKey { get; private set; }
	/// <summary>
	/// GetDescription reads the Description attribute from the property, which here is "Activate
	/// the license using the provided key."; it falls back to the property name if the attribute is
	/// missing.
	/// </summary>
	public string ActivateWithKeyToolTip => this.GetDescription(nameof(ActivateWithKey));

	[Description("Clear all local license data.")]
	public IRelayCommand ClearLicenseDataCommand { get; private set; }
	public string ClearLicenseDataToolTip => this.GetDescription(nameof(ClearLicenseDataCommand));

	[Description("Deactivate the current license.")]
	public IRelayCommand DeactivateLicense { get; private set; }
	public string DeactivateLicenseToolTip => this.GetDescription(nameof(DeactivateLicense));

	[DisplayName("Key")]
	[Description("This is the key obtained from purchasing a valid Welderix License.")]
	[RegularExpression(@"[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}"
		, ErrorMessage = "Key can only have alpha numeric entries and must be property formed.")]

	public string? EntryKey {
		get => _entryKey;
		set {
			if(_entryKey == value) {
				return;
			}
			_entryKey = value;
			// Each change re-checks the format and updates ActivateEnable, but the text is stored
			// whatever it holds, so partial input is allowed.
			OnPropertyChanged();
			// Update button state but do not block typing
			ValidateKeyEntry();
		}
	}
	/// <summary>
	/// Unlike ActivatedMessageCaption, this uses GetDisplayName, so the caption is "Key" with no
	/// colon.
	/// </summary>
	public string EntryKeyCaption => this.GetDisplayName(nameof(EntryKey));
	public string EntryKeyToolTip => this.GetDescription(nameof(EntryKey));

	/// <summary>
	/// Generated by the toolkit as the LicenseKey property; it shows the key the license manager
	/// reports.
	/// </summary>
	[ObservableProperty]
	private string? _licenseKey;

	public bool? Faulted {
		get => _faulted;
		set {
			if(_faulted == value) {
				return;
			}
			_faulted = value;
			OnPropertyChanged();
		}
	}

	[DisplayName("Fault Message")]
	[Description("Fault Messages from the license manager.")]
	public string? FaultMessage {
		get => _faultMessage;
		set {
			if(_faultMessage == value) {
				return;
			}
			_faultMessage = value;
			OnPropertyChanged();
		}
	}

	public string FaultMessageCaption => this.GetDisplayName(nameof(FaultMessage));
	public string FaultMessageToolTip => this.GetDescription(nameof(FaultMessage));

	[Description("Get a trial license to try out our software.")]
	public IRelayCommand GetTrialLicense { get; private set; }
	public string GetTrialLicenseToolTip => this.GetDescription(nameof(GetTrialLicense));

	[Description("Visit our store to purchase a license.")]
	public IRelayCommand GoToStoreCommand { get; private set; }

	[Description("Visit our user portal to manage your licenses.")]
	public IRelayCommand GoToUserPortalCommand { get; private set; }

	public bool InvalidLicenseViewVisibility => !ValidLicenseViewVisibility;

	public string OurUserPortalToolTip => this.GetDescription(nameof(GoToUserPortalCommand));

	public string StoreLinkToolTip => this.GetDescription(nameof(GoToStoreCommand));

	public bool StoreLinkVisible {
		get => _storeLinkVisible;
		private set {
			if(_storeLinkVisible == value) {
				return;
			}
			_storeLinkVisible = value;
			OnPropertyChanged(nameof(StoreLinkVisible));
		}
	}

	public bool UserPortalVisible {
		get => _userPortalVisible;
		private set {
			if(_userPortalVisible == value) {
				return;
			}
			_userPortalVisible = value;
			OnPropertyChanged(nameof(UserPortalVisible));
		}
	}

	public bool ValidLicenseViewVisibility {
		get => _validLicenseViewVisibility;
		internal set {
			if(_validLicenseViewVisibility == value) {
				return;
			}
			_validLicenseViewVisibility = value;
			OnPropertyChanged(nameof(ValidLicenseViewVisibility));
			// InvalidLicenseViewVisibility is computed from this value, so its change has to be
			// announced here as well.
			OnPropertyChanged(nameof(InvalidLicenseViewVisibility));
		}
	}
	#endregion Properties

	#region Internal Methods

	#region Internal Constants

	internal const string _lM_FAIL_ACTIVATE = "Failed to activate the license.";
	internal const string _lM_FAIL_CUSTOMER_CREATE = "Failed to create customer, check email format.";
	internal const string _lM_FAIL_CUSTOMER_EMAIL = "Email is incorrect.";
	internal const string _lM_NOT_AVAILABLE = "License manager is not available.";
	internal const string _lM_PASS_ACIVATE = "License activated successfully.";

	#endregion Internal Constants

	/// <summary>
	/// Clears activation message state and license key fields to ensure clean UI state.
	/// </summary>
	private void ClearActivationMessageStateAndLicKey() {
		// All three are reset, so a later failure cannot leave the key or message from an earlier
		// attempt on screen.
		LicenseKey = null;
		ActivatedSuccess = null;
		ActivatedMessage = null;
	}

	private void Deactivate_license() {
		if(_licenseManager == null) {
			_logger?.LogError(_lM_NOT_AVAILABLE);
			return;
		}

		// Success counts only when the result has a value and that value is true; a missing value
		// is logged as a failure.
		LMOptional<bool> deactivateResult = _licenseManager.DeactivateLicense();

		if (deactivateResult.HasValue && deactivateResult.Value)
		{
			_logger?.LogInformation("License deactivated successfully. License key remains visible for troubleshooting.");
			// LicenseKey property intentionally remains set for user troubleshooting
		}
		else
		{
			_logger?.LogError("Failed to deactivate license: {Messages}", deactivateResult.JoinedMessages());
		}

		// Runs on both success and failure so the view can switch between its valid and invalid
		// license halves.
		EvaluateValidity();
	}

	private void ClearLicenseData() {
		if(_licenseManager == null) {
			_logger?.LogError(_lM_NOT_AVAILABLE);
			return;
		}

		LMOptional<bool> clearResult = _licenseManager.ClearLicenseData();

		if (clearResult.HasValue && clearResult.Value)
		{
			_logger?.LogInformation("License data cleared successfully.");
		}
		else
		{
			_logger?.LogError("Failed to clear license data: {Messages}", clearResult.JoinedMessages());
		}

		EvaluateValidity();
	}



	private void EvaluateValidity() {
		// Evaluate current view mode and validity based on lic manager.
		var licensed = _licenseManager?.IsLicenseValid();
		// The valid view is shown only when a manager exists and its result has a value equal to
		// true; a null manager or a result with no value selects the invalid view.
		ValidLicenseViewVisibility = (licensed is not null and {HasValue: true, Value: true});

		// Update activation button state based on current entry (do not block typing)
		ValidateKeyEntry();

		// Update display information if license manager has data
		if (_licenseManager?.LicenseInfo is not null)
		{
			LicenseKey = _licenseManager.LicenseInfo.LicenseKey;
			// Faulted and FaultMessage are assigned only when the info reports a fault; otherwise
			// they keep the values they already had.
			if(_licenseManager?.LicenseInfo.Faulted ?? false) {
				Faulted = true;
				FaultMessage = _licenseManager.LicenseInfo.ErrorMessage;
				
			}
		}
	}

	/// <summary>
	/// Gets and activates a trial license and updates the activation state and license key.
	/// </summary>
	private void GetTrailLicense() {
		// Clear any previous activation messages and license key to ensure clean state
		ClearActivationMessageStateAndLicKey();

		// Require a valid license manager for trial creation
		if(_licenseManager == null) {
			ActivatedSuccess = false;
			ActivatedMessage = _lM_NOT_AVAILABLE;
			_logger?.LogError(_lM_NOT_AVAILABLE);
			return;
		}

		// Trial license creation through API
		LMOptional<bool> result = _licenseManager.GetAndActivateTrialLicense();

		// Update state
		ActivatedSuccess = result.Value;
		if(!result.Value) {
			// The failure text appends the result through its string form, whereas key activation
			// appends JoinedMessages.
			ActivatedMessage = result.Messages != null ? $"{_lM_FAIL_ACTIVATE} {result}" : _lM_FAIL_ACTIVATE;
			_logger?.LogError("{FailMessage} {Result}", _lM_FAIL_ACTIVATE, result);
			// Returning here leaves LicenseKey at the null set by the clear at the start.
			return;
		} else {
			_logger?.LogDebug(_lM_PASS_ACIVATE);
			ActivatedMessage = _lM_PASS_ACIVATE;
		}

		LicenseKey = _licenseManager.LicenseInfo?.LicenseKey;

	}

	private bool IsURIValid(string? uriString) {
		if(uriString.IsNullOrEmpty()) {
			return false;
		}

		// Only absolute URIs pass. For example, "/store" is relative, so it is rejected and
		// logged, while a null or empty value returns false without logging.
		if(!Uri.IsWellFormedUriString(uriString, UriKind.Absolute)) {
			_logger?.LogError("Invalid URI Path for PortalView: {UriString}", uriString);
			return false;
		}

		return true;
	}

	private void NavToStore() {
		_logger?.LogDebug("Navigating to store.");
		if(_storeURI != null) {
			// Opening the link is left to the event's subscriber; nothing happens if setup found
			// no valid URI.
			NavigateToStoreEvent?.Invoke(_storeURI);
		}
	}

	private void NavToUserPortal() {
		_logger?.LogDebug("Navigating to user portal.");
		if(_portalURI != null) {
			NavigateToUserPortalEvent?.Invoke(_portalURI);
		}
	}

	private void SetupStoreAndPortalNavigation() {
		StoreLinkVisible = IsURIValid(_licenseManager?.Config?.StoreURIPath);
		if(StoreLinkVisible) {
			// The null-forgiving operator relies on IsURIValid having just confirmed the path is
			// non-empty and well formed.
			_storeURI = new Uri(_licenseManager?.Config.StoreURIPath!);
		}

		UserPortalVisible = IsURIValid(_licenseManager?.Config?.PortalURIPath);
		if(UserPortalVisible) {
			_portalURI = new Uri(_licenseManager?.Config.PortalURIPath!);
		}
	}

	/// <summary>
	/// Updates activation button state based on key validity and invalid license view visibility.
	/// </summary>
	private void UpdateActivationEnableBasedOnEntryAndInvalidState(bool isValid) {
		// For example, a correctly formed key while the license is already valid still gives
		// false, since the invalid view is hidden.
		ActivateEnable = isValid && InvalidLicenseViewVisibility;
	}

	/// <summary>
	/// Validates key entry format and updates activation button state.
	/// This method updates the ActivateEnable property based on input validity and current state visibility.
	/// </summary>
	/// <returns>A tuple containing validation result and validation error messages</returns>
	public (bool, List<ValidationResult>?) ValidateKeyEntry() {
		// MemberName lets the validator find the RegularExpression attribute on EntryKey.
		var context = new ValidationContext(this) { MemberName = nameof(EntryKey) };
		var results = new List<ValidationResult>();
		// Only validate non-empty keys; empty key means we're clearing the entry
		var isValid = !EntryKey.IsNullOrEmpty() &&
					 Validator.TryValidateProperty(EntryKey, context, results);
		
		// Update activation button state based on current state visibility
		UpdateActivationEnableBasedOnEntryAndInvalidState(isValid);
		
		// For an empty key the validator is skipped, so the list comes back empty.
		// "AB12-CD34-EF56-GH78" passes, while a lowercase key fails because the pattern allows
		// only upper-case letters and digits, and the attribute must match the whole string.
		return (isValid, results);
	}

	#endregion Internal Methods

	#region Private Methods

	public void DisplayClearLicenseDataPrompt() {
		// Both confirmation dialogs use this one event. With no subscriber the result is null,
		// which is not Yes, so nothing is cleared.
		var result = PromptForDeleteLicenseEvent?.Invoke(
			"Clear all local license data?\r\nThis will remove cached license information from this machine. The license key information will be lost.",
			"Clear License Data",
			TWMessageBoxButtons.YesNo);
		if (result == TWDialogResult.Yes)
		{
			ClearLicenseData();
		}
	}

	private void ActivateLicenseFromKey() {
		// Basic validations
		if (_licenseManager == null)
		{
			// The checks run in order, and the first one that fails sets the message and returns
			// without calling the manager.
			ActivatedMessage = _lM_NOT_AVAILABLE;
			ActivatedSuccess = false;
			return;
		}
		// Unlike ValidateKeyEntry, this accepts any non-blank text; the key format is not
		// re-checked here.
		if (string.IsNullOrWhiteSpace(EntryKey))
		{
			ActivatedMessage = "No key provided.";
			ActivatedSuccess = false;
			return;
		}
		// A null LicenseInfo also lands here, because the null-conditional comparison is not equal
		// to KeyBased.
		if (_licenseManager.LicenseInfo?.AuthorizationType != AuthorizationType.KeyBased)
		{
			ActivatedMessage = "License Authorization is not a key type.";
			ActivatedSuccess = false;
			return;
		}

		// Perform activation
		LMOptional<bool> result = _licenseManager.ActivateLicenseByKey(EntryKey);

		var success = result.Value;
		ActivatedSuccess = success;
		if (!success)
		{
			// On failure the message lists the manager's joined messages when there are any.
			ActivatedMessage = result.Messages!=null?$"{_lM_FAIL_ACTIVATE} {result.JoinedMessages()}" : _lM_FAIL_ACTIVATE;
			_logger?.LogError("{FailMessage} {Result}", _lM_FAIL_ACTIVATE, result);
		}
		else
		{
			_logger?.LogDebug(_lM_PASS_ACIVATE);
			ActivatedMessage = _lM_PASS_ACIVATE;
		}
	}
	public void DisplayDeleteLicensePrompt() {
		// Deactivation keeps the key shown afterwards, which this prompt tells the user.
		var result = PromptForDeleteLicenseEvent?.Invoke(
			"Deactivate the current license?\r\nYou may reinstall it or transfer the license to another machine after deactivation.\r\nThe license key will remain visible for troubleshooting.",
			"Current License Deactivate",
			TWMessageBoxButtons.YesNo);
		if (result == TWDialogResult.Yes)
		{
			Deactivate_license();
		}
	}

	#endregion Private Methods

	#region Private Fields and Readonly Dependencies

	#region Private Fields

	private bool _activateEnable;
	private string? _activatedMessage;
	private string? _entryKey;
	private bool? _faulted;
	private string? _faultMessage;
	private bool _storeLinkVisible;
	private Uri? _storeURI;
	private bool _userPortalVisible;
	private bool _validLicenseViewVisibility;

	#endregion Private Fields

	#region Private Dependencies

	/// <summary>
	/// Nullable, so each command checks for it and reports _lM_NOT_AVAILABLE when it is missing.
	/// </summary>
	private readonly ITWLicManager? _licenseManager;
	private readonly ILogger<PortalViewModel>? _logger;

	/// <summary>
	/// Set only by SetupStoreAndPortalNavigation, and only when the configured portal path is a
	/// valid absolute URI.
	/// </summary>
	private Uri? _portalURI;

	#endregion	Private Dependencies

	#endregion Private Fields and Readonly Dependencies
}
