/*
 * Defines a view model that shows the current license to a view, mostly as read-only display data.
 * Most fields come as a group: a value, a Caption, a ToolTip and a nullable Visible flag. A view
 * can bind the label, the hint and the show or hide state of each field separately from its
 * content. New data arrives through Update(ILicenseInfo), the only method. Most values are exposed
 * as preformatted strings, so turning raw license data into text is the implementer's job.
 * ActivatedMessage and ActivatedSuccess are the only settable members, so other code can post an
 * activation outcome into the same model.
 */
using CommunityToolkit.Mvvm.Input;
using LicenseSpring;
using System;
using System.CodeDom;
using System.ComponentModel.DataAnnotations;

namespace jalvoLor
{
    public interface ICurrentLicenseViewModel
    {
        public const string CUSTOMEREMAILMASK = @"\w+@\w+\.\w+";

        #region Properties

        #region OptionalPropertiesVisible

        /// <summary>
        /// Every Visible flag is a nullable bool, so a binding can see a third, unset state besides
        /// true and false.
        /// </summary>
        Nullable<bool> NoInternetDetectedVisible { get; }
        string NoInternetDetectedToolTip { get; }
        string NoInternetDetectedCaption { get; }
        string NoInternetDetected { get; }
       
        string AuthorizationType { get; }
        string AuthorizationTypeCaption { get; }
        string AuthorizationTypeToolTip { get; }
        Nullable<bool> AuthorizationTypeVisible { get; }

        string DaysRemaining { get; }
        string DaysRemainingCaption { get; }
        string DaysRemainingToolTip { get; }
        Nullable<bool> DaysRemainingVisible { get; }

        /// <summary>
        /// This is the only command in the interface. As an IAsyncRelayCommand it also exposes its
        /// running task, so a view can reflect an exploration that is still in progress.
        /// </summary>
        IAsyncRelayCommand ExploreLicensePathAsync { get; }

        /// <summary>
        /// The grace period end and remaining hours stay typed (DateTime? and double?), unlike most
        /// values here. Formatting these two is therefore left to the binding or the view.
        /// </summary>
        Nullable<DateTime> GracePeriodEndDateTime { get; }
        string GracePeriodEndDateTimeCaption { get; }
        string GracePeriodEndDateTimeToolTip { get; }
        Nullable<bool> GracePeriodEndDateTimeVisible { get; }
        Nullable<double> GracePeriodHoursRemaining { get; }
        string GracePeriodHoursRemainingCaption { get; }
        string GracePeriodHoursRemainingToolTip { get; }
        Nullable<bool> GracePeriodHoursRemainingVisible { get; }

        Nullable<bool> IsGracePeriodStarted { get; }
        string IsGracePeriodStartedCaption { get; }
        string IsGracePeriodStartedToolTip { get; }
        Nullable<bool> IsGracePeriodStartedVisible { get; }

        Nullable<bool> IsSubscriptionGracePeriodStarted { get; }
        string IsSubscriptionGracePeriodStartedCaption { get; }
        string IsSubscriptionGracePeriodStartedToolTip { get; }
        Nullable<bool> IsSubscriptionGracePeriodStartedVisible { get; }

        /// <summary>
        /// IsTrial is text while IsTrialColor is a bool?, so the shown wording and the color state
        /// are set independently; IsValid and IsValidColor follow the same split.
        /// </summary>
        string IsTrial { get; }
        string IsTrialCaption { get; }
        string IsTrialToolTip { get; }
        Nullable<bool> IsTrialVisible { get; }
        Nullable<bool> IsTrialColor { get; }

        string IsValid { get; }

       
        Nullable<bool> IsValidColor { get; }
        string IsValidCaption { get; }
        string IsValidToolTip { get; }
        Nullable<bool> IsValidVisible { get; }

        string LastChecked { get; }
        string LastCheckedCaption { get; }
        string LastCheckedToolTip { get; }
        Nullable<bool> LastCheckedVisible { get; }

        string LicenseKey { get; }
        string LicenseKeyCaption { get; }
        string LicenseKeyToolTip { get; }
        Nullable<bool> LicenseKeyVisible { get; }
        string LicensePath { get; }
        string LicensePathCaption { get; }
        string LicensePathToolTip { get; }
        Nullable<bool> LicensePathVisible { get; }
        string LicenseType { get; }
        string LicenseTypeCaption { get; }
        string LicenseTypeToolTip { get; }
        Nullable<bool> LicenseTypeVisible { get; }

        string MaxActivations { get; }
        string MaxActivationsCaption { get; }
        string MaxActivationsToolTip { get; }
        Nullable<bool> MaxActivationsVisible { get; }

        string ProductCode { get; }
        string ProductCodeCaption { get; }
        string ProductCodeToolTip { get; }
        Nullable<bool> ProductCodeVisible { get; }

        string ProductName { get; }
        string ProductNameCaption { get; }
        string ProductNameToolTip { get; }
        Nullable<bool> ProductNameVisible { get; }

        string StartDate { get; }
        string StartDateCaption { get; }
        string StartDateToolTip { get; }
        Nullable<bool> StartDateVisible { get; }
        string Status { get; }
       
        string StatusCaption { get; }
        string StatusToolTip { get; }
        Nullable<bool> StatusVisible { get; }

        string SubscriptionGracePeriod { get; }
        string SubscriptionGracePeriodCaption { get; }
        string SubscriptionGracePeriodToolTip { get; }
        Nullable<bool> SubscriptionGracePeriodVisible { get; }

        string TimesActivated { get; }
        string TimesActivatedCaption { get; }
        string TimesActivatedToolTip { get; }
        Nullable<bool> TimesActivatedVisible { get; }

        string TotalCount { get; }
        string TotalCountCaption { get; }
        string TotalCountToolTip { get; }
        Nullable<bool> TotalCountVisible { get; }

        string User { get; }
        string UserCaption { get; }
        string UserToolTip { get; }
        Nullable<bool> UserVisible { get; }
        string ValidityPeriod { get; }
        string ValidityPeriodCaption { get; }
        string ValidityPeriodToolTip { get; }
        Nullable<bool> ValidityPeriodVisible { get; }
        string ValidityWithGracePeriod { get; }
        string ValidityWithGracePeriodCaption { get; }
        string ValidityWithGracePeriodToolTip { get; }
        Nullable<bool> ValidityWithGracePeriodVisible { get; }
        #endregion OptionalPropertiesVisible

        #endregion Properties

        #region update model

        /// <summary>
        /// Almost every member of ILicenseInfo is nullable or a string, so an implementation must
        /// handle a missing value for each field rather than assume a complete record.
        /// </summary>
        void Update(ILicenseInfo info);

        #endregion update model

        /// <summary>
        /// These two are writable, unlike the display groups, so code outside Update can post an
        /// activation result. ActivatedSuccess being bool? leaves room for a state with no result.
        /// </summary>
        string ActivatedMessage { get; set; }
        Nullable<bool> ActivatedSuccess { get; set; }
    }
}
