/*
 * Presents the current licence as display strings for a bound view, each paired with a caption, a
 * tooltip and a visibility flag. Update copies every detail from an ILicenseInfo, turning missing
 * values into empty strings or nulls, then raises one change notification for all properties. The
 * constructor calls Update with the manager's LicenseInfo, and calls it again on each
 * LicenseStatusChanged after re-reading the info. String details show when non-empty, nullable
 * ones when they hold a value. ExploreLicensePathAsync opens the folder of LicensePath through the
 * system shell, and logs rather than throws when that fails.
 */
using System.ComponentModel;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace jalvoLor;
internal partial class CurrentLicenseViewModel :
	ObservableObject, ICurrentLicenseViewModel
{
	#region Constructors

	/// <summary>
	/// Both dependencies may be null. With no manager the details are filled from a null info, so
	/// all are empty apart from the network notice, and nothing is subscribed.
	/// </summary>
	public CurrentLicenseViewModel(ILogger<CurrentLicenseViewModel> logger, ITWLicManager licManager) {
		_logger = logger;
		_licenseManager = licManager;

		// AsyncRelayCommand runs ExploreLicensePath on ExecuteAsync and keeps the running task in
		// ExecutionTask.
		ExploreLicensePathAsync = new AsyncRelayCommand(ExploreLicensePath);

		// LicenseInfo is read once here; later changes arrive only through LicenseStatusChanged.
		Update(_licenseManager?.LicenseInfo);

		if(_licenseManager != null) {
			// Each status change re-reads the info, so the details follow the operation that
			// raised it.
			_licenseManager.LicenseStatusChanged += (ITWLicManager lm) => {
				// A result without a value clears every detail, the same as Update(null).
				var result = lm.GetLicenseInfo();
				Update(result.HasValue ? result.Value : null);
			};
		}
	}

	#endregion Constructors

	#region Properties

	[ObservableProperty]
	private string? _activatedMessage;

	[ObservableProperty]
	private bool? _activatedSuccess;

	[Description("Opens the folder that holds the license file.")]
	public IAsyncRelayCommand ExploreLicensePathAsync { get; }

	/// <summary>
	/// Each detail below has the same shape: a value set only by Update, and a Caption and ToolTip
	/// looked up by the property's name. The tests expect the DisplayName with a colon, such as
	/// "Product Name:", and the Description text. A Visible flag is computed from the value on each
	/// read. None of these raise a change of their own; the single notification at the end of
	/// Update refreshes them together.
	/// </summary>
	[DisplayName("No Internet")]
	[Description("No network connection was detected; the license cannot be checked with the server.")]
	public string NoInternetDetected { get; private set; } = string.Empty;
	public string NoInternetDetectedCaption => this.GetLabelFromDisplayName(nameof(NoInternetDetected));
	public string NoInternetDetectedToolTip => this.GetDescription(nameof(NoInternetDetected));
	/// <summary>
	/// Visible is a bool? but is never null for string details, because Update sets each to a
	/// string, empty when the info lacks it, and empty hides the row.
	/// </summary>
	public bool? NoInternetDetectedVisible => !NoInternetDetected.IsNullOrEmpty();

	[DisplayName("Authorization Type")]
	[Description("Whether the license is bound to a key or to a user.")]
	public string AuthorizationType { get; private set; } = string.Empty;
	public string AuthorizationTypeCaption => this.GetLabelFromDisplayName(nameof(AuthorizationType));
	public string AuthorizationTypeToolTip => this.GetDescription(nameof(AuthorizationType));
	public bool? AuthorizationTypeVisible => !AuthorizationType.IsNullOrEmpty();

	[DisplayName("Days Remaining")]
	[Description("Days left until the license expires.")]
	public string DaysRemaining { get; private set; } = string.Empty;
	public string DaysRemainingCaption => this.GetLabelFromDisplayName(nameof(DaysRemaining));
	public string DaysRemainingToolTip => this.GetDescription(nameof(DaysRemaining));
	public bool? DaysRemainingVisible => !DaysRemaining.IsNullOrEmpty();

	[DisplayName("Grace Period Ends")]
	[Description("When the offline grace period ends.")]
	public DateTime? GracePeriodEndDateTime { get; private set; }
	public string GracePeriodEndDateTimeCaption => this.GetLabelFromDisplayName(nameof(GracePeriodEndDateTime));
	public string GracePeriodEndDateTimeToolTip => this.GetDescription(nameof(GracePeriodEndDateTime));
	/// <summary>
	/// For nullable details the row shows whenever there is a value, so a false flag or zero hours
	/// is still shown; only a missing value hides it.
	/// </summary>
	public bool? GracePeriodEndDateTimeVisible => GracePeriodEndDateTime.HasValue;

	[DisplayName("Grace Period Hours Remaining")]
	[Description("Hours left to use the license offline.")]
	public double? GracePeriodHoursRemaining { get; private set; }
	public string GracePeriodHoursRemainingCaption => this.GetLabelFromDisplayName(nameof(GracePeriodHoursRemaining));
	public string GracePeriodHoursRemainingToolTip => this.GetDescription(nameof(GracePeriodHoursRemaining));
	public bool? GracePeriodHoursRemainingVisible => GracePeriodHoursRemaining.HasValue;

	[DisplayName("Grace Period Started")]
	[Description("Whether the offline grace period has started.")]
	public bool? IsGracePeriodStarted { get; private set; }
	public string IsGracePeriodStartedCaption => this.GetLabelFromDisplayName(nameof(IsGracePeriodStarted));
	public string IsGracePeriodStartedToolTip => this.GetDescription(nameof(IsGracePeriodStarted));
	public bool? IsGracePeriodStartedVisible => IsGracePeriodStarted.HasValue;

	[DisplayName("Subscription Grace Period Started")]
	[Description("Whether the subscription grace period has started.")]
	public bool? IsSubscriptionGracePeriodStarted { get; private set; }
	public string IsSubscriptionGracePeriodStartedCaption => this.GetLabelFromDisplayName(nameof(IsSubscriptionGracePeriodStarted));
	public string IsSubscriptionGracePeriodStartedToolTip => this.GetDescription(nameof(IsSubscriptionGracePeriodStarted));
	public bool? IsSubscriptionGracePeriodStartedVisible => IsSubscriptionGracePeriodStarted.HasValue;

	[DisplayName("Trial")]
	[Description("Whether this is a trial license.")]
	public string IsTrial { get; private set; } = string.Empty;
	public string IsTrialCaption => this.GetLabelFromDisplayName(nameof(IsTrial));
	public string IsTrialToolTip => this.GetDescription(nameof(IsTrial));
	public bool? IsTrialVisible => !IsTrial.IsNullOrEmpty();
	/// <summary>
	/// Keeps the raw flag from which IsTrial's Yes or No text is made, null when the info has none.
	/// </summary>
	public bool? IsTrialColor { get; private set; }

	[DisplayName("Valid")]
	[Description("Whether the license is valid.")]
	public string IsValid { get; private set; } = string.Empty;
	public string IsValidCaption => this.GetLabelFromDisplayName(nameof(IsValid));
	public string IsValidToolTip => this.GetDescription(nameof(IsValid));
	public bool? IsValidVisible => !IsValid.IsNullOrEmpty();
	public bool? IsValidColor { get; private set; }

	[DisplayName("Days Since Last Check")]
	[Description("Days since the license was last checked with the server.")]
	public string LastChecked { get; private set; } = string.Empty;
	public string LastCheckedCaption => this.GetLabelFromDisplayName(nameof(LastChecked));
	public string LastCheckedToolTip => this.GetDescription(nameof(LastChecked));
	public bool? LastCheckedVisible => !LastChecked.IsNullOrEmpty();

	[DisplayName("License Key")]
	[Description("The key of the current license.")]
	public string LicenseKey { get; private set; } = string.Empty;
	public string LicenseKeyCaption => this.GetLabelFromDisplayName(nameof(LicenseKey));
	public string LicenseKeyToolTip => this.GetDescription(nameof(LicenseKey));
	public bool? LicenseKeyVisible => !LicenseKey.IsNullOrEmpty();

	[DisplayName("License Path")]
	[Description("Where the license file is stored on this machine.")]
	public string LicensePath { get; private set; } = string.Empty;
	public string LicensePathCaption => this.GetLabelFromDisplayName(nameof(LicensePath));
	public string LicensePathToolTip => this.GetDescription(nameof(LicensePath));
	public bool? LicensePathVisible => !LicensePath.IsNullOrEmpty();

	[DisplayName("License Type")]
	[Description("The kind of license: time limited, perpetual or subscription.")]
	public string LicenseType { get; private set; } = string.Empty;
	public string LicenseTypeCaption => this.GetLabelFromDisplayName(nameof(LicenseType));
	public string LicenseTypeToolTip => this.GetDescription(nameof(LicenseType));
	public bool? LicenseTypeVisible => !LicenseType.IsNullOrEmpty();

	[DisplayName("Max Activations")]
	[Description("How many times the license may be activated.")]
	public string MaxActivations { get; private set; } = string.Empty;
	public string MaxActivationsCaption => this.GetLabelFromDisplayName(nameof(MaxActivations));
	public string MaxActivationsToolTip => this.GetDescription(nameof(MaxActivations));
	public bool? MaxActivationsVisible => !MaxActivations.IsNullOrEmpty();

	[DisplayName("Product Code")]
	[Description("The code of the licensed product.")]
	public string ProductCode { get; private set; } = string.Empty;
	public string ProductCodeCaption => this.GetLabelFromDisplayName(nameof(ProductCode));
	public string ProductCodeToolTip => this.GetDescription(nameof(ProductCode));
	public bool? ProductCodeVisible => !ProductCode.IsNullOrEmpty();

	[DisplayName("Product Name")]
	[Description("The name of the licensed product.")]
	public string ProductName { get; private set; } = string.Empty;
	public string ProductNameCaption => this.GetLabelFromDisplayName(nameof(ProductName));
	public string ProductNameToolTip => this.GetDescription(nameof(ProductName));
	public bool? ProductNameVisible => !ProductName.IsNullOrEmpty();

	[DisplayName("Start Date")]
	[Description("When the license started.")]
	public string StartDate { get; private set; } = string.Empty;
	public string StartDateCaption => this.GetLabelFromDisplayName(nameof(StartDate));
	public string StartDateToolTip => this.GetDescription(nameof(StartDate));
	public bool? StartDateVisible => !StartDate.IsNullOrEmpty();

	[DisplayName("Status")]
	[Description("The status reported by the license manager.")]
	public string Status { get; private set; } = string.Empty;
	public string StatusCaption => this.GetLabelFromDisplayName(nameof(Status));
	public string StatusToolTip => this.GetDescription(nameof(Status));
	public bool? StatusVisible => !Status.IsNullOrEmpty();

	[DisplayName("Subscription Grace Period")]
	[Description("Days of grace after the subscription ends.")]
	public string SubscriptionGracePeriod { get; private set; } = string.Empty;
	public string SubscriptionGracePeriodCaption => this.GetLabelFromDisplayName(nameof(SubscriptionGracePeriod));
	public string SubscriptionGracePeriodToolTip => this.GetDescription(nameof(SubscriptionGracePeriod));
	public bool? SubscriptionGracePeriodVisible => !SubscriptionGracePeriod.IsNullOrEmpty();

	[DisplayName("Times Activated")]
	[Description("How many times the license has been activated.")]
	public string TimesActivated { get; private set; } = string.Empty;
	public string TimesActivatedCaption => this.GetLabelFromDisplayName(nameof(TimesActivated));
	public string TimesActivatedToolTip => this.GetDescription(nameof(TimesActivated));
	public bool? TimesActivatedVisible => !TimesActivated.IsNullOrEmpty();

	[DisplayName("Total Count")]
	[Description("The total consumption counted on the license.")]
	public string TotalCount { get; private set; } = string.Empty;
	public string TotalCountCaption => this.GetLabelFromDisplayName(nameof(TotalCount));
	public string TotalCountToolTip => this.GetDescription(nameof(TotalCount));
	public bool? TotalCountVisible => !TotalCount.IsNullOrEmpty();

	[DisplayName("User")]
	[Description("The customer the license belongs to.")]
	public string User { get; private set; } = string.Empty;
	public string UserCaption => this.GetLabelFromDisplayName(nameof(User));
	public string UserToolTip => this.GetDescription(nameof(User));
	public bool? UserVisible => !User.IsNullOrEmpty();

	[DisplayName("Valid Until")]
	[Description("When the license validity ends.")]
	public string ValidityPeriod { get; private set; } = string.Empty;
	public string ValidityPeriodCaption => this.GetLabelFromDisplayName(nameof(ValidityPeriod));
	public string ValidityPeriodToolTip => this.GetDescription(nameof(ValidityPeriod));
	public bool? ValidityPeriodVisible => !ValidityPeriod.IsNullOrEmpty();

	[DisplayName("Valid Until, With Grace Period")]
	[Description("When the license validity ends, grace period included.")]
	public string ValidityWithGracePeriod { get; private set; } = string.Empty;
	public string ValidityWithGracePeriodCaption => this.GetLabelFromDisplayName(nameof(ValidityWithGracePeriod));
	public string ValidityWithGracePeriodToolTip => this.GetDescription(nameof(ValidityWithGracePeriod));
	public bool? ValidityWithGracePeriodVisible => !ValidityWithGracePeriod.IsNullOrEmpty();

	#endregion Properties

	#region Internal Constants

	/// <summary>
	/// Shown as NoInternetDetected while no connection is detected.
	/// </summary>
	internal const string _lM_NO_NETWORK = "No network connection detected.";

	#endregion Internal Constants

	#region Public Methods

	/// <summary>
	/// Sets every detail from the info; a null info leaves them empty.
	/// </summary>
	public void Update(ILicenseInfo? info) {
		// Set apart from the info, so even Update(null) shows the network notice when offline.
		NoInternetDetected = Extensions.IsInternetAvailable() ? string.Empty : _lM_NO_NETWORK;

		// The enum is reached through jalvoLor because inside this class AuthorizationType means
		// the string property. Any other value, or a null info, gives an empty string and hides
		// the row.
		AuthorizationType = info?.AuthorizationType switch {
			jalvoLor.AuthorizationType.KeyBased => ViewModelHelpers.STR_AUTHKEYBASED,
			jalvoLor.AuthorizationType.UserBased => ViewModelHelpers.STR_AUTHUSERBASED,
			_ => string.Empty
		};
		// Nullable numbers become their current-culture text, 12 giving "12"; a null gives an
		// empty string, which hides the row.
		DaysRemaining = info?.Days_Remaining?.ToString() ?? string.Empty;
		GracePeriodEndDateTime = info?.GracePeriodEndDateTime;
		GracePeriodHoursRemaining = info?.GracePeriodHoursRemaining;
		IsGracePeriodStarted = info?.IsGracePeriodStarted;
		// Only the concrete LicenseInfo carries this flag; any other ILicenseInfo leaves it null
		// and its row hidden.
		IsSubscriptionGracePeriodStarted = (info as LicenseInfo)?.IsSubscriptionGracePeriodStarted;
		IsTrialColor = info?.IsTrial;
		// IsTrialColor is set first because the text is made from it: true gives "Yes", false
		// "No", null an empty string.
		IsTrial = ToYesNo(IsTrialColor);
		IsValidColor = info?.IsValid;
		IsValid = ToYesNo(IsValidColor);
		LastChecked = info?.Days_Since_Check?.ToString() ?? string.Empty;
		LicenseKey = info?.LicenseKey ?? string.Empty;
		LicensePath = info?.LicenseFileFullPath ?? string.Empty;
		// The tests expect the enum description here, such as "Time Limited" for TimeLimited and
		// "Unknown, not set" for an unknown type.
		LicenseType = info?.LicenseType?.GetEnumDescription() ?? string.Empty;
		MaxActivations = info?.Max_Activations?.ToString() ?? string.Empty;
		ProductCode = info?.ProductCode ?? string.Empty;
		ProductName = info?.ProductName ?? string.Empty;
		// Dates keep only the short date of the current culture; the time of day is dropped.
		StartDate = info?.StartDate?.ToShortDateString() ?? string.Empty;
		Status = info?.Status ?? string.Empty;
		SubscriptionGracePeriod = info?.SubscriptionGracePeriod?.ToString() ?? string.Empty;
		TimesActivated = info?.Times_Activated?.ToString() ?? string.Empty;
		TotalCount = info?.TotalCount?.ToString() ?? string.Empty;
		User = info?.User ?? string.Empty;
		ValidityPeriod = info?.Validity_Period?.ToShortDateString() ?? string.Empty;
		ValidityWithGracePeriod = info?.ValidityWithGracePeriod?.ToShortDateString() ?? string.Empty;

		// An empty name tells a bound view that every value, caption and visibility changed.
		OnPropertyChanged(string.Empty);
	}

	#endregion Public Methods

	#region Private Methods

	/// <summary>
	/// Opens the folder that holds the license file with the system shell, off the calling thread.
	/// </summary>
	private async Task ExploreLicensePath() {
		// With no path, as when there is no licence info, the command logs a warning and ends
		// without starting anything.
		if(LicensePath.IsNullOrEmpty()) {
			_logger?.LogWarning("No license path to explore.");
			return;
		}

		try {
			// The folder of the file is opened, so "/data/License.key" gives "/data".
			// GetDirectoryName gives null for a root path, which is then opened as it stands.
			var folder = Path.GetDirectoryName(LicensePath) ?? LicensePath;
			// UseShellExecute lets the system's default handler open the folder. Process.Start may
			// return null when no new process is started, hence the null-conditional Dispose,
			// which frees the handle without waiting for the process. Task.Run keeps the start off
			// the caller's thread, and a failed start throws into the catch below.
			await Task.Run(() => Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true })?.Dispose());
		} catch(Exception ex) {
			// The failure is only logged, so ExecuteAsync does not throw for it.
			_logger?.LogError(ex, "Failed to explore the license path {LicensePath}", LicensePath);
		}
	}

	private static string ToYesNo(bool? value) => value switch {
		true => "Yes",
		false => "No",
		null => string.Empty
	};

	#endregion Private Methods

	#region Private Dependencies

	/// <summary>
	/// Nullable and used only through ?., so a container that supplies null does not break
	/// construction or Update.
	/// </summary>
	private readonly ITWLicManager? _licenseManager;
	private readonly ILogger<CurrentLicenseViewModel>? _logger;

	#endregion Private Dependencies
}
