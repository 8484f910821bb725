/*
 * Creates CurrentLicenseViewModel through the container's CurrentLicenseViewModelFactory on a
 * TestHost. It checks that Update fills values, captions, tooltips and visibility, and that
 * clearing licence data through the manager resets the details. It also checks that
 * ExploreLicensePathAsync finishes without a faulted task, both right after creation and with a
 * path into a missing folder.
 */
using Microsoft.Extensions.DependencyInjection;

namespace jalvoLor.Tests;

/// <summary>
/// Job 8: the current-licence screen from the factory that the container gives.
/// </summary>
public class CurrentLicenseViewModelTests
{
	[Fact]
	public void Update_shows_each_detail_and_hides_the_missing_ones() {
		using var host = new TestHost();
		var view = host.Provider.GetRequiredService<CurrentLicenseViewModelFactory>().Create();
		var changed = new List<string?>();
		((System.ComponentModel.INotifyPropertyChanged)view).PropertyChanged += (_, e) => changed.Add(e.PropertyName);
		var start = new DateTime(2026, 3, 1);

		// ProductCode and GracePeriodEndDateTime are left unset to check that missing values hide
		// their rows.
		view.Update(new LicenseInfo {
			ProductName = "Welder",
			LicenseKey = "AB12-CD34-EF56-GH78",
			LicenseType = LSRLicenseType.TimeLimited,
			AuthorizationType = AuthorizationType.UserBased,
			IsTrial = true,
			IsValid = false,
			Days_Remaining = 12,
			StartDate = start,
			IsSubscriptionGracePeriodStarted = false,
			LicenseFileFullPath = host.LicenseFile,
		});

		Assert.Contains(string.Empty, changed);
		Assert.Equal("Welder", view.ProductName);
		Assert.Equal("Product Name:", view.ProductNameCaption);
		Assert.Equal("The name of the licensed product.", view.ProductNameToolTip);
		Assert.True(view.ProductNameVisible);
		Assert.Equal("Time Limited", view.LicenseType);
		Assert.Equal(ViewModelHelpers.STR_AUTHUSERBASED, view.AuthorizationType);
		Assert.Equal(("Yes", true), (view.IsTrial, view.IsTrialColor));
		Assert.Equal(("No", false), (view.IsValid, view.IsValidColor));
		Assert.Equal("12", view.DaysRemaining);
		Assert.Equal(start.ToShortDateString(), view.StartDate);
		// False is still a value, so the row stays visible.
		Assert.Equal(false, view.IsSubscriptionGracePeriodStarted);
		Assert.True(view.IsSubscriptionGracePeriodStartedVisible);
		Assert.Equal(host.LicenseFile, view.LicensePath);
		Assert.Equal(string.Empty, view.ProductCode);
		Assert.False(view.ProductCodeVisible);
		Assert.False(view.GracePeriodEndDateTimeVisible);
	}

	[Fact]
	public void Follows_the_managers_status_changes() {
		using var host = new TestHost();
		var view = host.Provider.GetRequiredService<CurrentLicenseViewModelFactory>().Create();
		view.Update(new LicenseInfo { ProductName = "Welder", Status = "Active" });

		// ClearLicenseData raises LicenseStatusChanged, whose handler re-reads the info and calls
		// Update. "Unknown, not set" rather than an empty string shows that the re-read info was
		// not null but had no known licence type.
		host.Manager.ClearLicenseData();

		Assert.False(view.ProductNameVisible);
		Assert.False(view.StatusVisible);
		Assert.Equal("Unknown, not set", view.LicenseType);
	}

	[Fact]
	public async Task Exploring_the_licence_path_never_throws() {
		using var host = new TestHost();
		var view = host.Provider.GetRequiredService<CurrentLicenseViewModelFactory>().Create();

		await view.ExploreLicensePathAsync.ExecuteAsync(null);
		view.Update(new LicenseInfo { LicenseFileFullPath = Path.Combine(host.Folder, "none", "License.key") });
		// The second run targets a folder that does not exist, so any failure to start is caught
		// and logged inside ExploreLicensePath.
		await view.ExploreLicensePathAsync.ExecuteAsync(null);

		// ExecutionTask is the task of the last run; a null Exception means it did not fault.
		Assert.Null(view.ExploreLicensePathAsync.ExecutionTask?.Exception);
	}
}
