/*
 * Checks three model types against fixed expectations. Creating a customer validates the email,
 * and its text output includes only the fields that are filled. The optional result type carries a
 * value, messages or both, and it throws when a missing value is read. Both licence config types
 * keep their settings when given null and take the product name, code and version from licence
 * info. Every object here is built directly, without the container.
 */
namespace jalvoLor.Tests;

/// <summary>
/// Jobs 12, 13 and 15: customer details, operation results and settings that follow the licence info.
/// </summary>
public class ModelTests
{
	[Fact]
	public void Customer_rejects_a_bad_email_and_formats_the_filled_fields() {
		// A whitespace-only email fails as missing, and one without an at sign fails on format, so
		// the two cases produce different messages.
		Assert.Equal(["Email is required."], TWCustomer.Create(" ").Messages);
		Assert.Equal(["Email is not in a valid format."], TWCustomer.Create("someone.example.com").Messages);

		var customer = TWCustomer.Create("someone@example.com").Value;
		customer.LastName = "Smith";
		customer.Company = "Acme";
		customer.State = "Ward";
		customer.Phone = "555";

		// FirstName and City are still unset, so the text starts with Last Name alone and State
		// stands on its own line. The double space after Company: is part of the expected format.
		Assert.Equal("Last Name: Smith\r\nEmail: someone@example.com\r\nCompany:  Acme\r\nWard\r\nPhone: 555", customer.GetCustomerDetails());
		customer.FirstName = "Ann";
		customer.City = "Leeds";
		// Once both names are set, the first line becomes Name: first last, and City joins State
		// as City, State.
		Assert.StartsWith("Name: Ann Smith\r\n", customer.ToString());
		Assert.Contains("\r\nLeeds, Ward\r\n", customer.ToString());
	}

	[Fact]
	public void Operation_result_holds_a_value_or_messages() {
		// The implicit conversion from a plain value gives a result whose HasValue is true.
		LMOptional<int> value = 5;
		var failed = new LMOptional<int>("bad");
		var both = new LMOptional<bool>(true, "grace");

		Assert.Equal((true, 5), (value.HasValue, value.Value));
		Assert.Equal("<Int32>: Value=5", value.ToString());
		Assert.False(failed.HasValue);
		// Reading Value on a failed result throws, and the exception message carries the joined
		// messages.
		var thrown = Assert.Throws<InvalidOperationException>(() => failed.Value);
		Assert.Equal("No value. Messages: bad", thrown.Message);
		// A failed result still prints the type's default value, here 0.
		Assert.Equal("<Int32>: Value=0, Messages=bad", failed.ToString());
		Assert.Equal((true, "grace"), (both.Value, both.JoinedMessages()));
		// A default result with no messages prints no Messages part at all.
		Assert.Equal("<Int32>: Value=0", default(LMOptional<int>).ToString());
	}

	[Fact]
	public void Settings_follow_the_licence_info() {
		var config = new TWLicConfig { ProductCode = "PRD1", AppName = "Welder", AppVersion = "2.1" };
		var trialConfig = new TrialLicConfig { ProductCode = "PRD1", AppName = "Welder", AppVersion = "2.1" };

		// A null licence info leaves all three settings as configured.
		config.UpdateFromLicenseInfo(null!);
		trialConfig.UpdateFromLicenseInfo(null!);
		Assert.Equal(("PRD1", "Welder", "2.1"), (config.ProductCode, config.AppName, config.AppVersion));
		Assert.Equal(("PRD1", "Welder", "2.1"), (trialConfig.ProductCode, trialConfig.AppName, trialConfig.AppVersion));

		// ProductCode is copied even when the info leaves it unset, so it becomes empty.
		// AppVersion stays 2.1 because no VersionInfo is given.
		config.UpdateFromLicenseInfo(new LicenseInfo { ProductName = "Cutter" });
		trialConfig.UpdateFromLicenseInfo(new LicenseInfo { ProductName = "Cutter" });
		Assert.Equal(("", "Cutter", "2.1"), (config.ProductCode, config.AppName, config.AppVersion));
		Assert.Equal(("", "Cutter", "2.1"), (trialConfig.ProductCode, trialConfig.AppName, trialConfig.AppVersion));

		// With VersionInfo set, its Version replaces AppVersion.
		var withVersion = new LicenseInfo { ProductCode = "PRD2", VersionInfo = new TWVersionInfo { Version = "3.0" } };
		config.UpdateFromLicenseInfo(withVersion);
		trialConfig.UpdateFromLicenseInfo(withVersion);
		Assert.Equal(("PRD2", "3.0"), (config.ProductCode, config.AppVersion));
		Assert.Equal(("PRD2", "3.0"), (trialConfig.ProductCode, trialConfig.AppVersion));
	}
}
