/*
 * Defines the trial activation view model: a customer email, a command that requests a trial, and
 * the message and success state that command reports back.
 */
using CommunityToolkit.Mvvm.Input;

namespace jalvoLor
{
    public interface ITrialActivationViewModel
    {
        public const string CUSTOMEREMAILMASK = @"\w+@\w+\.\w+";
        #region Properties

        #region OptionalPropertiesVisible

        #region AfterButtonPropertiesVisible

        string ActivatedMessage { get; set; }
        bool? ActivatedSuccess { get; set; }
        IRelayCommand GetTrialLicense { get; }
        /// <summary>
        /// This is read-only here, so whether the email and password inputs appear is decided by
        /// the implementation.
        /// </summary>
        bool ShowEmailAndPassword { get; }

        #endregion AfterButtonPropertiesVisible

        #endregion OptionalPropertiesVisible

        #region JustButtonPropertiesVisible

        string CustomerEmail { get; set; }

        #endregion JustButtonPropertiesVisible

        #endregion Properties
    }
}
