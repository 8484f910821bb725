/// <summary>
/// Declares a license server contract with one asynchronous check returning a boolean result.
/// </summary>
public interface ITWLicenseServer
{
    Task<bool> CheckServiceOnlineAsync();
}
