/*
 * Defines the portal view model: key entry and activation, trial request, deactivation, clearing
 * license data, and links to a store and a user portal. The model does not show dialogs or open
 * links itself. It raises PromptForDeleteLicenseEvent and expects a TWDialogResult back, and it
 * raises the navigate events with a Uri for the host to open. ValidateKeyEntry reports whether
 * EntryKey passes validation, together with the ValidationResult list.
 */
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using jalvoLor.Common;

namespace jalvoLor

{
    public interface IPortalViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public const string CUSTOMEREMAILMASK = @"\w+@\w+\.\w+";
        /// <summary>
        /// The pattern is four groups of four uppercase letters or digits joined by hyphens, for
        /// example "AB12-CD34-EF56-GH78". Lowercase input does not match, and without anchors a
        /// longer string containing such a run still matches.
        /// </summary>
        public const string ENTRYKEYMASK = "[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}";

        /// <summary>
        /// The handler returns a value, and with several subscribers a multicast invocation yields
        /// only the last handler's result.
        /// </summary>
        public event ShowPromptEventHandler PromptForDeleteLicenseEvent;
        #region JustBeforeButtonPropertiesVisible

        Nullable<bool> ActivatedMessageVisible { get;}
        string ActivatedMessageToolTip { get; }
        string ActivatedMessageCaption { get; }
        public event NavigateToURIEventHandler NavigateToStoreEvent;
        public event NavigateToURIEventHandler NavigateToUserPortalEvent;

        bool StoreLinkVisible { get; }
        bool UserPortalVisible { get; }

        #region AfterButtonPropertiesVisible

        string ActivatedMessage { get; }
        Nullable<bool> ActivatedSuccess { get; set; }
        IRelayCommand ClearLicenseDataCommand { get; }
        IRelayCommand DeactivateLicense { get; }
        IRelayCommand GetTrialLicense { get; }
        IRelayCommand GoToStoreCommand { get; }
        IRelayCommand GoToUserPortalCommand { get; }
        bool InvalidLicenseViewVisibility { get; }
        bool ValidLicenseViewVisibility { get; }

        #endregion AfterButtonPropertiesVisible

        #endregion JustBeforeButtonPropertiesVisible


        #region JustBeforeButtonPropertiesVisible

        /// <summary>
        /// This command is nullable, so a binding must allow for the case where none is assigned.
        /// </summary>
        IRelayCommand? ActivateWithKey { get; }
        bool ActivateEnable { get; }
        string ActivateWithKeyToolTip { get; }
        string EntryKey { get; set; }
        string EntryKeyCaption { get; }
        string EntryKeyToolTip { get; }
        string StoreLinkToolTip { get; }
        string GetTrialLicenseToolTip { get; }
        string DeactivateLicenseToolTip { get; }

        #endregion JustBeforeButtonPropertiesVisible
        #region Properties

        #region RequiredProperties

        Nullable<bool> Faulted { get; set; }
        string FaultMessage { get; set; }

        #endregion RequiredProperties

        #endregion Properties

        (bool IsValid, List<System.ComponentModel.DataAnnotations.ValidationResult>? Results) ValidateKeyEntry();
    }

    /// <summary>
    /// Receives the target address; opening it is left to the subscriber.
    /// </summary>
    public delegate void NavigateToURIEventHandler(Uri uri);

    /// <summary>
    /// Receives the text, the caption and the button set, and returns the user's choice.
    /// </summary>
    public delegate TWDialogResult ShowPromptEventHandler(string message, string title, TWMessageBoxButtons tWMessageBoxButtons);
}
