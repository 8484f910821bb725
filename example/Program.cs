// The host's part, and no more: settings, the host's loggers, AddTrialLicenseManager, then the
// library's screens. Run from the root: dotnet run --project example -- <key> <email>
using System.ComponentModel;
using jalvoLor;
using jalvoLor.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using twLogStatic;

// Builds settings from appsettings.json, registers the host's Serilog and app loggers and then the
// licence manager, and drives the library's view models from the console. It shows the portal
// state, activates by key, asks for a trial, clears licence data with the delete prompt answered
// Yes, and follows the store link. It then checks e-mail validation on a trial view model and
// prints the visible rows of the current licence. Each event handler is attached before the
// command that follows it, so any prompt or navigation that command raises reaches it. Missing
// arguments become empty strings.
var key = args.ElementAtOrDefault(0) ?? string.Empty;
var email = args.ElementAtOrDefault(1) ?? string.Empty;

// The licence file path in the settings is relative to the example's output folder.
Directory.SetCurrentDirectory(AppContext.BaseDirectory);
// AddJsonFile without the optional flag makes Build throw when appsettings.json is missing from
// the output folder.
var configuration = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();

Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
var services = new ServiceCollection();
services.AddSingleton(Log.Logger);
// AddSerilog with no logger sends Microsoft ILogger<T> output, such as the view models' loggers,
// to the static Log.Logger set above.
services.AddLogging(builder => builder.AddSerilog());
services.AddSingleton(LLog.AppLog);
services.AddTrialLicenseManager(configuration);
using var provider = services.BuildServiceProvider();

var portal = provider.GetRequiredService<IPortalViewModel>();
Console.WriteLine($"Portal: faulted {portal.Faulted} ({portal.FaultMessage}), valid view {portal.ValidLicenseViewVisibility}, invalid view {portal.InvalidLicenseViewVisibility}, store link {portal.StoreLinkVisible}, user portal link {portal.UserPortalVisible}");

portal.EntryKey = key;
Console.WriteLine($"Key '{key}': activation enabled {portal.ActivateEnable}");
portal.ActivateWithKey?.Execute(null);
Console.WriteLine($"Activate with key: {portal.ActivatedMessage}");
portal.GetTrialLicense.Execute(null);
Console.WriteLine($"Trial: {portal.ActivatedMessage}");

portal.PromptForDeleteLicenseEvent += (message, title, buttons) => {
	Console.WriteLine($"{title}: answered Yes");
	return TWDialogResult.Yes;
};
portal.ClearLicenseDataCommand.Execute(null);
portal.NavigateToStoreEvent += uri => Console.WriteLine($"Store: {uri}");
portal.GoToStoreCommand.Execute(null);

var trial = new TrialActivationViewModelFactory(provider).Create();
trial.CustomerEmail = email;
foreach(var error in ((INotifyDataErrorInfo)trial).GetErrors(nameof(trial.CustomerEmail))) {
	Console.WriteLine($"E-mail '{email}': {error}");
}

var current = provider.GetRequiredService<CurrentLicenseViewModelFactory>().Create();
var rows = typeof(ICurrentLicenseViewModel).GetProperties();
Console.WriteLine("Current licence:");
// The is-true test skips null and false flags. ProductNameVisible, for example, is cut to
// ProductName, whose Caption and value are printed. Single throws if either partner property is
// missing from the interface.
foreach(var visible in rows.Where(p => p.Name.EndsWith("Visible") && p.GetValue(current) is true)) {
	var name = visible.Name[..^"Visible".Length];
	Console.WriteLine($"  {rows.Single(p => p.Name == name + "Caption").GetValue(current)} {rows.Single(p => p.Name == name).GetValue(current)}");
}
