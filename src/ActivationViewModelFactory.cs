/*
 * Builds a new activation-key view model on each Create call from a logger and a license manager
 * resolved from the service container.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using twLogging;

namespace jalvoLor;

public class ActivationViewModelFactory
{
    private readonly IServiceProvider _serviceProvider;

    public ActivationViewModelFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public IActivateKeyViewModel Create()
    {
        var twLog = _serviceProvider.GetRequiredService<ITWLog>();
        // GetService returns null when no license manager is registered, whereas the logger lookup
        // above throws.
        var licenseManager = _serviceProvider.GetService<ITWLicManager>();  
        return new ActivateKeyViewModel(licenseManager, twLog);
    }
}
