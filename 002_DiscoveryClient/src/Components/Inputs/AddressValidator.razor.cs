/*
 * Validates the street, postal code, city and country fields of an IAddressViewModel inside a form
 * by hooking the edit context's validation-requested and field-changed events. A full validation
 * runs ValidateForm over every validated field, while a field change runs ValidateField on that
 * field and on the fields tied to it. Both handlers clear the message store and their errors
 * first, then record results through PushError, RemoveError and ClearErrors, whose boolean results
 * are OR-ed into one flag. StoreErrors writes the outcome back, and the view model re-renders only
 * when that flag is set. Country decides which checks apply: the five-digit postal code rule runs
 * only when AddressService reports a French country.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.ViewModel;
using System.Threading.Tasks;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using ZalnoMex.Blazor.MVVM;
using Microsoft.Extensions.Localization;
using Discovery.Client.Components.DiscoveryAddress;

namespace Discovery.Client.Components.Inputs
{
    public class AddressValidator : FieldValidatorBase<string>
    {
        [Inject] private IAddressService AddressService { get; set; }

        [Inject] private IStringLocalizer<Address> Loc { get; set; }

        [Parameter] public IAddressViewModel ViewModel { get; set; }

        [Parameter] public bool SkipEmptyForm { get; set; }

        /// <summary>
        /// Replaced on each remote check; the previous source is cancelled first so an older remote
        /// request still in flight is abandoned.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // ViewModel is required, so a missing value fails at initialization rather than inside
            // a later event handler.
            if (ViewModel is null)
                throw new InvalidOperationException("Vous devez fournir une valeur au paramètre 'ViewModel'.");
        }

        /// <summary>
        /// Overrides the base hook that attaches handlers; DisconnectEditContextEvents must detach
        /// the same two handlers so a replaced edit context stops calling into this component.
        /// </summary>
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

        /// <summary>
        /// This is async void because it is an event handler, so exceptions other than cancellation
        /// are not caught here.
        /// </summary>
        private async void CurrentEditContext_OnValidationRequested(object sender, ValidationRequestedEventArgs e)
        {
            OnValidationStart();
            MessageStore.Clear();
            ClearErrors();

            bool hasErrors;

            try
            {
                hasErrors = await ValidateForm();
            }
            catch (OperationCanceledException)
            {
                // On cancellation it returns before StoreErrors and OnValidationEnd, leaving only
                // the cleared state from above.
                return;
            }
            
            StoreErrors();

            // The view model re-renders only when a message was actually added or removed.
            if (hasErrors)
                ViewModel.StateHasChanged();

            OnValidationEnd();
        }

        private async void CurrentEditContext_OnFieldChanged(object sender, FieldChangedEventArgs e)
        {
            OnFieldValidationStart(e.FieldIdentifier);
            MessageStore.Clear();
            ClearErrors(e.FieldIdentifier);

            bool hasErrors;

            try
            {
                hasErrors = await ValidateField(e.FieldIdentifier);
            }
            catch (OperationCanceledException)
            {
                // Unlike the form handler, cancellation still calls OnFieldValidationEnd, so the
                // start and end calls for this field stay paired.
                OnFieldValidationEnd(e.FieldIdentifier);
                return;
            }
                      
            StoreErrors();

            if (hasErrors)
            {
                // NotifyValidationStateChanged makes the form's validation message components read
                // the store again after a single field change.
                CurrentEditContext.NotifyValidationStateChanged();
                ViewModel.StateHasChanged();
            }

            OnFieldValidationEnd(e.FieldIdentifier);
        }

        private async Task<bool> ValidateForm()
        {
            var hasChanges = false;

            // With SkipEmptyForm, a form whose four values are all null or empty counts as valid:
            // errors are cleared and the context is marked unmodified.
            if (SkipEmptyForm && IsEmptyForm())
            {
                CurrentEditContext.MarkAsUnmodified();
                return ClearErrors();
            }

            // A read-only view model that can still be saved gets a single ReadOnlyField error on
            // AdrRue; any other read-only form is treated as valid.
            if (ViewModel.ReadOnly)
            {
                if (ViewModel.CanSave())
                    return PushError(CurrentEditContext.Field(nameof(ViewModel.AdrRue)), Loc["ReadOnlyField"]);

                CurrentEditContext.MarkAsUnmodified();
                return ClearErrors();
            }
            
            // Country is skipped because GetFieldValue maps PayCode to the same Country value and
            // message. Feature has no case there and reads as " ", so it never fails this
            // mandatory check.
            foreach (var fieldName in GetValidatedFields().Except(new[] { nameof(ViewModel.Country) }))
            {
                if (string.IsNullOrEmpty(GetFieldValue(fieldName, out var message)))
                    hasChanges |= PushError(CurrentEditContext.Field(fieldName), message);
                else
                    hasChanges |= RemoveError(CurrentEditContext.Field(fieldName), message);
            }

            var payCode = CurrentEditContext.Field(nameof(ViewModel.PayCode));
            // Validity is checked only when PayCode has no error yet, so an empty country shows
            // just the mandatory message.
            if (!HasErrors(payCode) && !ViewModel.IsValidCountry(ViewModel.PayCode))
                hasChanges |= PushError(payCode, Loc["FieldCountryInvalid"]);
            else
                hasChanges |= RemoveError(payCode, Loc["FieldCountryInvalid"]);

            var field = CurrentEditContext.Field(nameof(ViewModel.AdrCp));
            // The postal code format is checked only when the country field has no error, and for
            // France only, as the field check does.
            if (!HasErrors(payCode) && AddressService.IsFrenchCountry(ViewModel.PayCode) &&
                IsInvalidZipCode(GetFieldValue(field.FieldName, out _)))
                hasChanges |= PushError(field, Loc["FieldCpInvalid"]);
            else
                hasChanges |= RemoveError(field, Loc["FieldCpInvalid"]);

            return hasChanges;
        }

        private async Task<bool> ValidateField(FieldIdentifier fieldIdentifier)
        {
            if (ViewModel.ReadOnly)
                return PushError(fieldIdentifier, Loc["ReadOnlyField"]);

            // Fields outside GetValidatedFields change nothing, except in read-only mode above.
            if (!IsValidatedField(fieldIdentifier.FieldName))
                return false;

            var hasChanges = false;

            if (SkipEmptyForm && IsEmptyForm())
            {
                CurrentEditContext.MarkAsUnmodified();
                return ClearErrors();
            }

            var field = fieldIdentifier;
            // A Country change is reported against PayCode, the field that carries the country
            // errors.
            if (fieldIdentifier.FieldName == nameof(ViewModel.Country))
            {
                field = CurrentEditContext.Field(nameof(ViewModel.PayCode));
            }
            else if (fieldIdentifier.FieldName == nameof(ViewModel.Feature))
            {
                // Changing Feature clears every error on street, postal code and city; the
                // mandatory check below then passes, because Feature reads as " ".
                hasChanges |= ClearErrors(CurrentEditContext.Field(nameof(ViewModel.AdrRue)));
                hasChanges |= ClearErrors(CurrentEditContext.Field(nameof(ViewModel.AdrCp)));
                hasChanges |= ClearErrors(CurrentEditContext.Field(nameof(ViewModel.AdrVille)));
            }

            if (string.IsNullOrEmpty(GetFieldValue(field.FieldName, out var message)))
                hasChanges |= PushError(field, message);
            else
                hasChanges |= RemoveError(field, message);

            if (field.FieldName == nameof(ViewModel.PayCode))
            {
                if (ViewModel.IsValidCountry(ViewModel.PayCode))
                {
                    hasChanges |= RemoveError(field, Loc["FieldCountryInvalid"]);

                    // Dans le cas où le pays sélectionné n'est pas la France ou un pays ayant un format d'adresse
                    // comportant des informations peu vérifiables (ex. pays comportant peu ou aucun code postaux),
                    // on supprime les erreurs soulevées pour l'adresse, le code postal et la ville.
                    if (!AddressService.IsFrenchCountry(ViewModel.PayCode))
                    {
                        // For a valid country that is not French, only the mandatory messages of
                        // these three fields are removed. Other messages stay, and the method
                        // returns before the postal code check.
                        hasChanges |= ClearErrors(CurrentEditContext.Field(nameof(ViewModel.AdrRue)),
                            s => s == Loc["FieldAddressMandatory"]);
                        hasChanges |= ClearErrors(CurrentEditContext.Field(nameof(ViewModel.AdrCp)),
                            s => s == Loc["FieldCpMandatory"]);
                        hasChanges |= ClearErrors(CurrentEditContext.Field(nameof(ViewModel.AdrVille)),
                            s => s == Loc["FieldCityMandatory"]);
                        
                        return hasChanges;
                    }
                }
                else
                {
                    hasChanges |= PushError(field, Loc["FieldCountryInvalid"]);
                }
            }

            // This runs on every validated field change, not only AdrCp, so switching the country
            // to France flags a postal code that was already bad.
            var cpField = CurrentEditContext.Field(nameof(ViewModel.AdrCp));
            if (AddressService.IsFrenchCountry(ViewModel.PayCode) &&
                IsInvalidZipCode(GetFieldValue(cpField.FieldName, out _)))
                hasChanges |= PushError(cpField, Loc["FieldCpInvalid"]);
            else
                hasChanges |= RemoveError(cpField, Loc["FieldCpInvalid"]);

            // Editing the city or postal code drops the combined-address messages that
            // ValidateRemote sets, since the new value makes them stale.
            if (field.FieldName == nameof(ViewModel.AdrVille))
                hasChanges |= RemoveError(CurrentEditContext.Field(nameof(ViewModel.AdrRue)), Loc["FieldAddressInvalid"]);

            if (field.FieldName == nameof(ViewModel.AdrCp))
            {
                hasChanges |= RemoveError(CurrentEditContext.Field(nameof(ViewModel.AdrRue)), Loc["FieldAddressInvalid"]);
                hasChanges |= RemoveError(CurrentEditContext.Field(nameof(ViewModel.AdrVille)),
                                Loc["FieldZipCodeAndCityMismatch"]);
            }

            return hasChanges;
        }

        /// <summary>
        /// Maps the returned flags to messages: InvalidLocality sets the city mismatch,
        /// InvalidAddress sets the street error, and each missing flag removes its message.
        /// </summary>
        private async Task<bool> ValidateRemote()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();

            var hasChanges = false;
            var errors = await AddressService.IsValidAddress(ViewModel.AdrRue, ViewModel.AdrCp, ViewModel.AdrVille,
                ViewModel.PayCode, _cancellationTokenSource.Token);

            if (errors.HasFlag(AddressValidationErrors.InvalidLocality))
                hasChanges |= PushError(CurrentEditContext.Field(nameof(ViewModel.AdrVille)),
                    Loc["FieldZipCodeAndCityMismatch"]);
            else
                hasChanges |= RemoveError(CurrentEditContext.Field(nameof(ViewModel.AdrVille)),
                    Loc["FieldZipCodeAndCityMismatch"]);

            if (errors.HasFlag(AddressValidationErrors.InvalidAddress))
                hasChanges |= PushError(CurrentEditContext.Field(nameof(ViewModel.AdrRue)), Loc["FieldAddressInvalid"]);
            else
                hasChanges |= RemoveError(CurrentEditContext.Field(nameof(ViewModel.AdrRue)), Loc["FieldAddressInvalid"]);

            return hasChanges;
        }

        /// <summary>
        /// Null and empty pass here and are left to the mandatory check. Otherwise the value needs
        /// exactly five characters, all char.IsDigit: "7500" fails on length, and "75O01" fails on
        /// the letter O.
        /// </summary>
        private static bool IsInvalidZipCode(string zipCode) =>
            zipCode is not null && (zipCode.Length is > 0 and not 5 || zipCode.Any(a => !char.IsDigit(a)));

        /// <summary>
        /// Returns the value tested for emptiness and the message shown when it is empty. An
        /// unknown name gives " " and an empty message, so it always passes.
        /// </summary>
        private string GetFieldValue(string fieldName, out string errorMessage)
        {
            switch (fieldName)
            {
                case nameof(ViewModel.AdrRue):
                    errorMessage = Loc["FieldAddressMandatory"];
                    return ViewModel.AdrRue;

                case nameof(ViewModel.AdrCp):
                    errorMessage = Loc["FieldCpMandatory"];
                    return ViewModel.AdrCp;

                case nameof(ViewModel.AdrVille):
                    errorMessage = Loc["FieldCityMandatory"];
                    return ViewModel.AdrVille;

                case nameof(ViewModel.PayCode):
                case nameof(ViewModel.Country):
                    errorMessage = Loc["FieldCountryMandatory"];
                    return ViewModel.Country;
            }

            errorMessage = string.Empty;
            return " ";
        }

        /// <summary>
        /// PayCode, not Country, is the country value tested here.
        /// </summary>
        private bool IsEmptyForm() =>
            string.IsNullOrEmpty(ViewModel.AdrRue)
            && string.IsNullOrEmpty(ViewModel.AdrCp)
            && string.IsNullOrEmpty(ViewModel.AdrVille)
            && string.IsNullOrEmpty(ViewModel.PayCode);

        private static bool IsValidatedField(string fieldName) => GetValidatedFields().Any(a => a == fieldName);
        /// <summary>
        /// Lazy sequence rebuilt on each call; IsValidatedField scans it in order.
        /// </summary>
        private static IEnumerable<string> GetValidatedFields()
        {
            yield return nameof(ViewModel.AdrRue);
            yield return nameof(ViewModel.AdrCp);
            yield return nameof(ViewModel.AdrVille);
            yield return nameof(ViewModel.PayCode);
            yield return nameof(ViewModel.Country);
            yield return nameof(ViewModel.Feature);
        }
    }
}
