/*
 * Registers the license manager, its configuration and two view-model services with the container
 * in one call.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;
using System.Security.Claims;

namespace jalvoLor;

public static class DependencyInjection
{
    public static void AddTrialLicenseManager(this IServiceCollection services, IConfiguration config)
    {
        // Binding runs when the options are first resolved; a missing TWLicConfig section leaves
        // defaults such as ServerCheckTimeLimitDays 7.
        services.Configure<TWLicConfig>(b => config.GetSection(nameof(TWLicConfig)).Bind(b));

        services.AddSingleton<ITWLicManager, TWLicManager>();
        services.AddCurrentLicenseViewModelFactory();
        services.AddPortalViewModel();
    }

    public static IServiceCollection AddCurrentLicenseViewModelFactory(this IServiceCollection services)
    {
        services.AddSingleton<CurrentLicenseViewModelFactory>();
        return services;
    }

    public static IServiceCollection AddPortalViewModel(this IServiceCollection services)
    {
        // Transient, so each resolve creates a new PortalViewModel.
        services.AddTransient<IPortalViewModel, PortalViewModel>();
        return services;
    }
}
