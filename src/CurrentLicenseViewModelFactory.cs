/*
 * Builds a new current-license view model on each call to Create, taking a typed logger and the
 * license manager from the injected service provider and passing both to the view model's
 * constructor.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace jalvoLor
{
    public class CurrentLicenseViewModelFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public CurrentLicenseViewModelFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public ICurrentLicenseViewModel Create()
        {
            // GetRequiredService throws if the service is not registered, so Create fails instead
            // of building a view model with a missing dependency.
            var logger = _serviceProvider.GetRequiredService<ILogger<CurrentLicenseViewModel>>();
            var twLicManager = _serviceProvider.GetRequiredService<ITWLicManager>();
            return new CurrentLicenseViewModel(logger, twLicManager);
        }
    }
}
