/*
 * Checks the display helpers and the mappings to and from the licensing SDK directly, without
 * building a host.
 */
using LicenseSpring;

namespace jalvoLor.Tests;

/// <summary>
/// The rules the jobs rest on: the display helpers and the mappings to and from the licensing SDK.
/// </summary>
public class RuleTests
{
	[Fact]
	public void Hours_round_up_to_whole_days() {
		// Hours round up to whole days: 1 and 24 both give 1, 48 gives 2, 49 gives 3, and 0 stays
		// 0.
		Assert.Equal([0u, 1u, 1u, 2u, 3u], new uint[] { 0, 1, 24, 48, 49 }.Select(h => Extensions.ToDays(h)));
		Assert.Equal(3u, jalvoLor.Common.Extensions.ToDays(49));
	}

	[Fact]
	public void Labels_fall_back_to_the_name() {
		var info = new LicenseInfo();

		// The label is the spaced name with a colon. Status has no display name or description of
		// its own, so both fall back to the property name. An unknown property name throws
		// ArgumentException.
		Assert.Equal("Product Name:", Extensions.GetLabelFromDisplayName(info, nameof(LicenseInfo.ProductName)));
		Assert.Equal("Status", Extensions.GetDisplayName(info, nameof(LicenseInfo.Status)));
		Assert.Equal("Status", Extensions.GetDescription(info, nameof(LicenseInfo.Status)));
		Assert.Throws<ArgumentException>(() => Extensions.GetDescription(info, "Missing"));
		Assert.Equal("Time Limited", Extensions.GetEnumDescription(LSRLicenseType.TimeLimited));
		// A combination of flags is described one flag at a time, joined by a comma and a space.
		Assert.Equal("Active, Trial", Extensions.GetEnumDescription(TWLicenseStatus.Active | TWLicenseStatus.Trial));
	}

	[Fact]
	public void Sdk_mappings_round_trip_and_drop_nulls() {
		foreach(var type in Enum.GetValues<LSRLicenseType>()) {
			// Mapping to the SDK type and back must give the same value for every member.
			Assert.Equal(type, type.ToLicenseType().ToLicenseType());
		}
		foreach(var auth in Enum.GetValues<AuthorizationType>()) {
			Assert.Equal(auth, auth.ToAuthMethod().ToAuthType());
		}
		// A value the mapping has no case for throws rather than mapping silently.
		Assert.Throws<ArgumentOutOfRangeException>(() => ((LSRLicenseType)9).ToLicenseType());

		// Null entries are dropped, and a null list maps to an empty list.
		var fields = new List<TWLicCustomField> { new("seat", "3"), null! }.ToCustomFields();
		Assert.Equal(("seat", "3"), (Assert.Single(fields).Name, fields[0].Value));
		Assert.Empty(((List<CustomField>)null!).ToCustomFields());

		// A customer taken to the SDK type and back keeps its email and city.
		var customer = new TWCustomer { Email = "someone@example.com", City = "Leeds" }.ToCustomer().ToCustomer();
		Assert.Equal(("someone@example.com", "Leeds"), (customer.Email, customer.City));
	}
}
