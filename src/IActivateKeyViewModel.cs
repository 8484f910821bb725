using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.Input;

namespace jalvoLor;
/// <summary>
/// Contract for a view that accepts and activates a typed licence key, exposing the same result
/// fields as the trial view.
/// </summary>
public interface IActivateKeyViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Four groups of four uppercase letters or digits joined by hyphens, e.g.
    /// "AB12-CD34-EF56-GH78". Lowercase input does not match.
    /// </summary>
    const string ENTRYKEYMASK = "[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}";
    IAsyncRelayCommand ActivateAsync { get; }
    string? ActivatedMessage { get; }
    bool? ActivatedSuccess { get; }
    bool ActivateEnable { get; }
    string ActivateToolTip { get; }
    string? EntryKey { get; set; }
    string EntryKeyCaption { get; }
    string EntryKeyToolTip { get; }

    /// <summary>
    /// Determines whether the entered license key is valid by checking its format against a predefined regular expression.
    /// </summary>
    /// <returns>A tuple containing:
    /// <list type="bullet">
    /// <item><description><see langword="true"/> if the key matches the expected format; otherwise, <see langword="false"/>.</description></item>
    /// <item><description>A list of validation results. If the key is invalid, the list contains a validation error message. Otherwise, the list is empty.</description></item>
    /// </list></returns>
    /// <remarks>
    /// This method uses a regular expression to ensure the key adheres to the required format.
    /// If the key is invalid, a <see cref="ValidationResult"/> is added to the results list with a relevant error message.
    /// </remarks>
    (bool, List<ValidationResult>) ValidateKeyEntry();
}

/// <summary>
/// Every property is a string, so values such as the trial flag and trial period are held in
/// display form.
/// </summary>
public interface IProductDetailsViewModel
{
    string AuthorizationType { get; set; }
    string IsTrial { get; set; }
    string Key { get; set; }
    string ProductCode { get; set; }
    string ProductName { get; set; }
    string TrialPeriod { get; set; }

    /// <summary>
    /// Updates the properties of the current instance based on the provided <paramref name="value"/>.
    /// </summary>
    void Update(LicenseInfo? value);
}
