/*
 * Builds and fills a read-only view of a license's product details. The factory resolves a logger
 * from the service provider and constructs the view model for a given LicenseInfo, and Update
 * turns that info into display strings. The generated observable properties raise change
 * notifications, so a bound view refreshes whenever Update runs again.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using twLogging;

namespace jalvoLor;

public class ProductDetailsViewModelFactory(IServiceProvider serviceProvider)
{
    private readonly IServiceProvider _serviceProvider = serviceProvider;

    public IProductDetailsViewModel Create(LicenseInfo licenseInfo)
    {
        // GetRequiredService throws if no ITWLog is registered; a logger is resolved on each
        // Create call.
        ITWLog twLogger = _serviceProvider.GetRequiredService<ITWLog>();
        return new ProductDetailsViewModel(twLogger, licenseInfo);
    }
}

internal partial class ProductDetailsViewModel:ObservableObject, IProductDetailsViewModel
{
    #region Member Variables

    private readonly twLogging.ITWLog _logger;
    private LicenseInfo? _info = default!;

    /// <summary>
    /// The toolkit generator turns each such field into a public property that raises
    /// PropertyChanged, which needs the class to be partial.
    /// </summary>
    [ObservableProperty]
    private string? _authorizationType = default!;

    [ObservableProperty]
    private string? _isTrial = default!;

    [ObservableProperty]
    private string? _key = default!;

    [ObservableProperty]
    private string? _productCode = default!;

    [ObservableProperty]
    private string? _productName = default!;

    [ObservableProperty]
    private string? _trialPeriod = default!;
    #endregion

    public ProductDetailsViewModel(ITWLog twlogger, LicenseInfo info)
    {
        // Null info is rejected here, though Update itself still tolerates null through its
        // null-conditional reads.
        ArgumentNullException.ThrowIfNull(info, nameof(info));

        _logger = twlogger;
        Update(info);
    }
    #region Public and private methods

    public void Update(LicenseInfo info)
    {
        _info = info;

        ProductName = _info?.ProductName ?? string.Empty;
        ProductCode = _info?.ProductCode ?? string.Empty;
        IsTrial = _info?.IsTrialAllowed == true ? "Yes" : "No";
        // TrialPeriod is set only for an allowed trial with a positive period, so 30 gives "30";
        // otherwise it keeps its previous value.
        if (_info?.IsTrialAllowed == true && _info.TrialPeriod > 0)
        {
            TrialPeriod = _info.TrialPeriod.ToString() ?? string.Empty;
        }
        // A null type gives an empty string, KeyBased gives the key label, and any other value is
        // shown as user-based.
        AuthorizationType = _info?.AuthorizationType switch
        {
            jalvoLor.AuthorizationType.KeyBased => "LicenseKey-based",
            null => string.Empty,
            _ => "User-based"
        };
        Key = _info?.LicenseKey;

        _logger.Debug($"{nameof(ProductDetailsViewModel)} updated with LicenseInfo: {info}");
    }
    #endregion
}
