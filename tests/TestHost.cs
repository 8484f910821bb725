using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using twLogging;

// The stand-in licence manager is one per process, so tests that build hosts run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace jalvoLor.Tests;

/// <summary>
/// Joins the library as a host does: "TWLicConfig" settings in memory, the host's loggers and
/// AddTrialLicenseManager. Each host keeps its licence file in a folder of its own.
/// </summary>
internal sealed class TestHost : IDisposable
{
	public const string STORE = "https://store.example.com/buy";

	public TestHost(string storeUri = STORE, bool withManager = true) {
		Folder = Directory.CreateTempSubdirectory("jalvoLor").FullName;
		LicenseFile = Path.Combine(Folder, "License.key");
		var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> {
			["TWLicConfig:ProductCode"] = "PRD1",
			["TWLicConfig:AppName"] = "Welder",
			["TWLicConfig:AppVersion"] = "2.1",
			["TWLicConfig:ServerCheckTimeLimitDays"] = "3",
			["TWLicConfig:StoreURIPath"] = storeUri,
			["TWLicConfig:PortalURIPath"] = "https://portal.example.com/",
			["TWLicConfig:ExtendedOptions:LicenseFilePath"] = LicenseFile,
		}).Build();

		var services = new ServiceCollection();
		services.AddSingleton<Serilog.ILogger>(Serilog.Core.Logger.None);
		services.AddLogging();
		services.AddSingleton<ITWLog>(new TWLog(Serilog.Core.Logger.None));
		if(withManager) {
			services.AddTrialLicenseManager(config);
		}
		Provider = services.BuildServiceProvider();
	}

	public string Folder { get; }
	public string LicenseFile { get; }
	public ServiceProvider Provider { get; }
	public ITWLicManager Manager => Provider.GetRequiredService<ITWLicManager>();

	public void WriteLicenseFile() => File.WriteAllText(LicenseFile, "local licence data");

	public void Dispose() {
		Provider.Dispose();
		Directory.Delete(Folder, true);
	}
}
