/*
 * Resolves the portal view model from a TestHost container and drives it through its commands and
 * events. The portal starts faulted, with a fault message containing refused and the
 * invalid-licence view showing. The delete prompt and store navigation events are wired to local
 * variables. This lets the prompt's answer be changed, and the navigated URI checked, between
 * command runs. Each test builds its own host and so uses its own licence folder.
 */
using jalvoLor.Common;
using Microsoft.Extensions.DependencyInjection;

namespace jalvoLor.Tests;

/// <summary>
/// Job 7: the portal screen from the container.
/// </summary>
public class PortalViewModelTests
{
	[Fact]
	public void Portal_enables_reports_prompts_and_navigates() {
		using var host = new TestHost();
		var portal = host.Provider.GetRequiredService<IPortalViewModel>();
		var answer = TWDialogResult.No;
		// The handler returns the captured variable, so reassigning answer changes what the next
		// command sees.
		portal.PromptForDeleteLicenseEvent += (_, _, _) => answer;
		Uri? store = null;
		portal.NavigateToStoreEvent += uri => store = uri;

		Assert.True(portal.Faulted);
		Assert.Contains("refused", portal.FaultMessage);
		Assert.True(portal.InvalidLicenseViewVisibility);

		// A lower-case key with only two groups leaves Activate disabled, while four upper-case
		// groups enable it.
		portal.EntryKey = "ab12-cd34";
		Assert.False(portal.ActivateEnable);
		portal.EntryKey = "AB12-CD34-EF56-GH78";
		Assert.True(portal.ActivateEnable);

		// The key passes the format check, yet activation still fails with the authorization-type
		// message.
		portal.ActivateWithKey!.Execute(null);
		Assert.False(portal.ActivatedSuccess);
		Assert.Equal("License Authorization is not a key type.", portal.ActivatedMessage);

		// The trial attempt fails because no email is given, and the message is shown.
		portal.GetTrialLicense.Execute(null);
		Assert.False(portal.ActivatedSuccess);
		Assert.StartsWith("Failed to activate the license.", portal.ActivatedMessage);
		Assert.Contains("Trials require an email", portal.ActivatedMessage);
		Assert.True(portal.ActivatedMessageVisible);

		// While the answer is No the licence file survives; only a Yes answer deletes it.
		host.WriteLicenseFile();
		portal.ClearLicenseDataCommand.Execute(null);
		Assert.True(File.Exists(host.LicenseFile));
		answer = TWDialogResult.Yes;
		portal.ClearLicenseDataCommand.Execute(null);
		Assert.False(File.Exists(host.LicenseFile));

		Assert.True(portal.StoreLinkVisible);
		portal.GoToStoreCommand.Execute(null);
		Assert.Equal(new Uri(TestHost.STORE), store);
	}

	[Fact]
	public void Deactivation_runs_only_when_the_prompt_answers_yes() {
		using var host = new TestHost();
		var portal = host.Provider.GetRequiredService<IPortalViewModel>();
		var answer = TWDialogResult.Cancel;
		portal.PromptForDeleteLicenseEvent += (_, _, _) => answer;
		var raised = 0;
		host.Manager.LicenseStatusChanged += _ => raised++;

		// Cancel is treated like No: LicenseStatusChanged stays silent until the prompt answers
		// Yes, then fires once.
		portal.DeactivateLicense.Execute(null);
		Assert.Equal(0, raised);
		answer = TWDialogResult.Yes;
		portal.DeactivateLicense.Execute(null);
		Assert.Equal(1, raised);
	}

	[Fact]
	public void A_relative_store_path_hides_the_link() {
		// A relative store path hides the store link and keeps the user portal visible, and the
		// store command then raises no navigation.
		using var host = new TestHost(storeUri: "store/buy");
		var portal = host.Provider.GetRequiredService<IPortalViewModel>();
		var navigated = false;
		portal.NavigateToStoreEvent += _ => navigated = true;

		portal.GoToStoreCommand.Execute(null);

		Assert.False(portal.StoreLinkVisible);
		Assert.True(portal.UserPortalVisible);
		Assert.False(navigated);
	}

	[Fact]
	public void Activation_without_a_key_says_so() {
		using var host = new TestHost();
		var portal = host.Provider.GetRequiredService<IPortalViewModel>();

		// A key of only whitespace counts as no key.
		portal.EntryKey = " ";
		portal.ActivateWithKey!.Execute(null);

		Assert.Equal("No key provided.", portal.ActivatedMessage);
		Assert.False(portal.ActivatedSuccess);
	}
}
