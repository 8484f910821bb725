/*
 * Resolves the licence manager from a TestHost container and checks it against a licence layer
 * whose server calls all throw. The TWLicConfig section is bound into Config, and activation by
 * key and trial requests fail with messages. Clearing and deactivating delete the licence file and
 * raise LicenseStatusChanged, the licence state is faulted with no status, and the service reports
 * offline.
 */
using Microsoft.Extensions.DependencyInjection;

namespace jalvoLor.Tests;

/// <summary>
/// Jobs 1-6: the licence manager as the container gives it, with a licence server that refuses.
/// </summary>
public class ManagerTests
{
	[Fact]
	public void Registration_binds_the_TWLicConfig_section() {
		using var host = new TestHost();

		var config = host.Manager.Config;
		Assert.Equal("PRD1", config.ProductCode);
		Assert.Equal("Welder", config.AppName);
		Assert.Equal("2.1", config.AppVersion);
		Assert.Equal(3, config.ServerCheckTimeLimitDays);
		Assert.Equal(TestHost.STORE, config.StoreURIPath);
		Assert.Equal(host.LicenseFile, config.ExtendedOptions?.LicenseFilePath);
		Assert.NotNull(host.Provider.GetRequiredService<IPortalViewModel>());
		Assert.NotNull(host.Provider.GetRequiredService<CurrentLicenseViewModelFactory>());
	}

	[Fact]
	public void Key_activation_ends_at_the_servers_refusal() {
		using var host = new TestHost();

		var byKey = host.Manager.ActivateLicenseByKey("AB12-CD34-EF56-GH78");
		var byLicense = host.Manager.ActivateLicense("AB12-CD34-EF56-GH78");
		// The null-forgiving operator passes a null key past the nullable check; the manager
		// answers with a message instead of throwing.
		var nullKey = host.Manager.ActivateLicenseByKey(null!);

		Assert.False(byKey.Value);
		// "refused" is part of the message the LicenseSpring layer here throws for every server
		// request.
		Assert.Contains("refused", byKey.JoinedMessages());
		Assert.False(byLicense.Value);
		Assert.Contains("refused", byLicense.JoinedMessages());
		Assert.False(nullKey.Value);
		Assert.Equal(["License key is null, cannot activate license"], nullKey.Messages);
	}

	[Fact]
	public void Trial_asks_for_an_email() {
		using var host = new TestHost();

		// With no e-mail given, the result carries this message rather than the text of
		// MissingEmailException.
		var result = host.Manager.GetAndActivateTrialLicense();

		Assert.False(result.Value);
		Assert.Equal(["Trials require an email, please provide a valid email."], result.Messages);
	}

	[Fact]
	public void Clearing_removes_the_licence_file_and_raises_the_status_event() {
		using var host = new TestHost();
		var raised = 0;
		host.Manager.LicenseStatusChanged += _ => raised++;
		host.WriteLicenseFile();

		Assert.True(host.Manager.ClearLicenseData().Value);
		Assert.False(File.Exists(host.LicenseFile));
		Assert.Equal(1, raised);

		// Deactivating succeeds though no licence is held. Together with DeactivateAndClear it
		// takes the event count from 1 to 4, so the two calls raise three events between them.
		Assert.True(host.Manager.DeactivateLicense().Value);
		host.WriteLicenseFile();
		Assert.True(host.Manager.DeactivateAndClear().Value);
		Assert.False(File.Exists(host.LicenseFile));
		Assert.Equal(4, raised);
	}

	[Fact]
	public void Licence_state_shows_the_refusal_and_no_licence() {
		using var host = new TestHost();
		var manager = host.Manager;

		// LicenseInfo is already faulted before any call is made, and holds the refusal message.
		Assert.True(manager.LicenseInfo!.Faulted);
		Assert.Contains("refused", manager.LicenseInfo.ErrorMessage);
		Assert.True(manager.GetLicenseInfo().Value.Faulted);
		Assert.Equal(TWLicenseStatus.None, manager.GetStatus());
		Assert.False(manager.IsLicenseValid().Value);
		Assert.False(manager.IsTrial());
		Assert.False(manager.IsActive);
	}

	[Fact]
	public async Task Licence_service_is_not_reachable() {
		using var host = new TestHost();

		// IsAssignableFrom fails the test unless the manager implements ITWLicenseServer, and
		// returns it cast so the check goes through that interface.
		var server = Assert.IsAssignableFrom<ITWLicenseServer>(host.Manager);

		Assert.False(await server.CheckServiceOnlineAsync());
	}
}
