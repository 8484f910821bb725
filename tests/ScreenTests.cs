/*
 * Builds the key activation, trial activation and product details view models through their
 * factories over a TestHost container. It checks their validation, activation outcomes and text
 * output. Activation against the host's settings fails in both activation screens, so those tests
 * assert the exact failure messages. One host is built without the licence manager, and both
 * activation screens then report it as unavailable instead of throwing.
 */
namespace jalvoLor.Tests;

/// <summary>
/// Jobs 9-11: the key activation, trial activation and product details screens from their public
/// factories.
/// </summary>
public class ScreenTests
{
	[Fact]
	public async Task Key_activation_validates_the_key_and_reports_its_outcome() {
		using var host = new TestHost();
		var view = new ActivationViewModelFactory(host.Provider).Create();

		view.EntryKey = "AB12_CD34";
		// The underscore makes the key malformed. ValidateKeyEntry returns false with exactly one
		// error, and Activate stays disabled.
		var (invalid, errors) = view.ValidateKeyEntry();
		Assert.False(invalid);
		Assert.False(view.ActivateEnable);
		Assert.Equal("Key can only have alpha numeric entries and must be property formed.", Assert.Single(errors).ErrorMessage);

		view.EntryKey = "AB12-CD34-EF56-GH78";
		Assert.True(view.ValidateKeyEntry().Item1);
		Assert.True(view.ActivateEnable);

		var changed = new List<string?>();
		// Recording PropertyChanged pins down the order: ActivatedMessage is raised before
		// ActivatedSuccess, and no other property changes.
		view.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
		await view.ActivateAsync.ExecuteAsync(null);
		Assert.False(view.ActivatedSuccess);
		Assert.Equal("License Authorization is not a key type.", view.ActivatedMessage);
		Assert.Equal([nameof(view.ActivatedMessage), nameof(view.ActivatedSuccess)], changed);
	}

	[Fact]
	public void Trial_activation_validates_the_email_and_reports_its_outcome() {
		using var host = new TestHost();
		var view = new TrialActivationViewModelFactory(host.Provider).Create();
		// Errors are read through INotifyDataErrorInfo, and the email is already reported as
		// missing before any edit.
		var errors = (System.ComponentModel.INotifyDataErrorInfo)view;

		Assert.Contains("Customer email is required.", ErrorsOf(errors));
		view.CustomerEmail = "someone";
		Assert.Contains("Invalid email address format.", ErrorsOf(errors));
		view.CustomerEmail = "someone@example.com";
		Assert.False(errors.HasErrors);

		view.GetTrialLicense.Execute(null);

		Assert.False(view.ActivatedSuccess);
		// The failure text embeds the result's ToString, so its type, value and messages appear
		// word for word.
		Assert.Equal("Failed to activate the license. <Boolean>: Value=False, Messages=Trials require an email, please provide a valid email.", view.ActivatedMessage);
		Assert.False(view.ShowEmailAndPassword);
	}

	[Fact]
	public async Task Screens_without_a_licence_manager_say_it_is_not_available() {
		// Without AddTrialLicenseManager the factories still create both screens, and running
		// activation only sets a message.
		using var host = new TestHost(withManager: false);
		var trial = new TrialActivationViewModelFactory(host.Provider).Create();
		var key = new ActivationViewModelFactory(host.Provider).Create();

		trial.GetTrialLicense.Execute(null);
		await key.ActivateAsync.ExecuteAsync(null);

		Assert.Equal("License manager is not available.", trial.ActivatedMessage);
		Assert.Equal("License manager is not available.", key.ActivatedMessage);
	}

	[Fact]
	public void Product_details_show_the_licence_info_as_text() {
		using var host = new TestHost();
		var info = new LicenseInfo {
			ProductName = "Welder",
			ProductCode = "PRD1",
			IsTrialAllowed = true,
			TrialPeriod = 14,
			AuthorizationType = AuthorizationType.KeyBased,
			LicenseKey = "AB12-CD34-EF56-GH78",
		};

		var view = new ProductDetailsViewModelFactory(host.Provider).Create(info);

		Assert.Equal(("Welder", "PRD1", "Yes", "14"), (view.ProductName, view.ProductCode, view.IsTrial, view.TrialPeriod));
		Assert.Equal(("LicenseKey-based", "AB12-CD34-EF56-GH78"), (view.AuthorizationType, view.Key));

		// After Update with an info that sets only the authorization type, IsTrial reads No, yet
		// TrialPeriod still shows 14.
		view.Update(new LicenseInfo { AuthorizationType = AuthorizationType.UserBased });
		Assert.Equal(("User-based", "No", "14"), (view.AuthorizationType, view.IsTrial, view.TrialPeriod));
	}

	/// <summary>
	/// Collects the email's error messages as strings so the tests can check them with Contains.
	/// </summary>
	private static List<string?> ErrorsOf(System.ComponentModel.INotifyDataErrorInfo errors) =>
		errors.GetErrors(nameof(ITrialActivationViewModel.CustomerEmail)).Cast<System.ComponentModel.DataAnnotations.ValidationResult>()
			.Select(r => r.ErrorMessage).ToList();
}
