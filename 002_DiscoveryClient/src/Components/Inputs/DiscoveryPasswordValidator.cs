/*
 * Checks the strength of a new password field and adds or removes one localized error on it. The
 * password text comes from the paired DiscoveryInputPassword component stored under
 * NewPasswordFieldName in PairedFieldsName, not from the edit model. Both edit context events run
 * the same ValidateField, and changes to other fields are ignored.
 */
using Discovery.Client.Components.Inputs.Validations;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.Inputs
{
    public class DiscoveryPasswordValidator : FieldValidatorBase<string>, IDisposable
    {
        private CancellationTokenSource _checkRemotePasswordCanceller;
        private bool _disposedValue;

        [Inject]
        public IStringLocalizer<DiscoveryInputPasswordLoc> Loc { get; set; }

        [Parameter]
        public string NewPasswordFieldName { get; set; }

        [Parameter]
        public Dictionary<string, DiscoveryInputPassword> PairedFieldsName { get; set; } = new();

        protected override void ConnectEditContextEvents()
        {
            CurrentEditContext.OnValidationRequested += CurrentEditContext_OnValidationRequested;
            CurrentEditContext.OnFieldChanged += CurrentEditContext_OnFieldChanged;
        }

        protected override void DisconnectEditContextEvents()
        {
            CurrentEditContext.OnValidationRequested -= CurrentEditContext_OnValidationRequested;
            CurrentEditContext.OnFieldChanged -= CurrentEditContext_OnFieldChanged;
        }

        private void CurrentEditContext_OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
        {
            OnValidationStart();

            FieldIdentifier fieldIdentifier = CurrentEditContext.Field(NewPasswordFieldName);

            MessageStore.Clear(fieldIdentifier);
            ClearErrors();

            // StoreErrors runs only when ValidateField reports a change. Unlike the field-changed
            // path, this handler does not call NotifyValidationStateChanged.
            if (ValidateField(fieldIdentifier))
            {
                StoreErrors();
            }

            OnValidationEnd();
        }

        private void CurrentEditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
        {
            var fieldIdentifier = e.FieldIdentifier; 
            if (fieldIdentifier.FieldName != NewPasswordFieldName)
            {
                return;
            }

            MessageStore.Clear(fieldIdentifier);
            ClearErrors();

            if (ValidateField(e.FieldIdentifier))
            {
                StoreErrors();
                CurrentEditContext.NotifyValidationStateChanged();
            }
        }

        private bool ValidateField(FieldIdentifier fieldIdentifier)
        {
            bool hasChanges = false;

            if (fieldIdentifier.FieldName == NewPasswordFieldName)
            {
                // With no paired component for the field there is nothing to read, so no error is
                // added or removed and the result is false.
                if (!PairedFieldsName.TryGetValue(NewPasswordFieldName, out var pairedField))
                {
                    return false;
                }

                string newPassword = pairedField.Value;

                // Empty or whitespace-only passwords are not flagged, and any earlier strength
                // error on them is removed. Only non-blank text that fails PasswordHelper.IsValid
                // gets the error.
                if (!string.IsNullOrWhiteSpace(newPassword) &&
                    !BusinessLogic.Helper.PasswordHelper.IsValid(newPassword))
                {
                    hasChanges |= PushError(fieldIdentifier, Loc["PasswordSecurityErrorMessage"]);
                }
                else
                {
                    hasChanges |= RemoveError(fieldIdentifier, Loc["PasswordSecurityErrorMessage"]);
                }
            }

            return hasChanges;
        }

        protected override void Dispose(bool disposing)
        {
            // _disposedValue makes repeated Dispose calls cancel at most once, while base.Dispose
            // is called every time.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _checkRemotePasswordCanceller?.Cancel();
                }

                _disposedValue = true;
            }

            base.Dispose(disposing);
        }
    }
}
