using Microsoft.Extensions.DependencyInjection;
using twLogging;

namespace jalvoLor;

/// <summary>
/// Factory class for creating instances of <see cref="ITrialActivationViewModel"/>.
/// </summary>
public class TrialActivationViewModelFactory
{
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="TrialActivationViewModelFactory"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider used to retrieve dependencies.</param>
    public TrialActivationViewModelFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Creates an instance of <see cref="ITrialActivationViewModel"/> with the required dependencies.
    /// </summary>
    /// <returns>
    /// An instance of <see cref="ITrialActivationViewModel"/> initialized with the license manager and logger services.
    /// </returns>
    /// <exception cref="InvalidOperationException">
    /// Thrown if the <see cref="ITWLog"/> dependency is not registered in the service provider.
    /// </exception>
    public ITrialActivationViewModel Create()
    {
        // Throws InvalidOperationException when no logger is registered, so a missing logger stops
        // creation here.
        var twlogger = _serviceProvider.GetRequiredService<ITWLog>();

        // GetService returns null when no licence manager is registered; the view model then
        // reports the manager as unavailable instead of failing.
        return new TrialActivationViewModel(_serviceProvider.GetService<ITWLicManager>(), twlogger);
    }
}
