/*
 * Validates phone inputs of an edit form. On first render it registers a value accessor for each
 * paired field. It then reacts to field changes and to whole-form validation by checking the
 * paired DiscoveryInputPhone component's number and country code through IPhoneService. Only the
 * field named by NewPhoneFieldName is actually checked; other paired fields just have their errors
 * cleared. Errors go through the base class error list. When any change is reported, the errors
 * are stored, the edit context is told that validation state changed, and the model is asked to
 * re-render if it is an IViewModel<object>.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Discovery.BusinessLogic.Services;
using Microsoft.Extensions.Localization;
using Discovery.Client.Components.UserInformations.PersonalInformations;
using Discovery.Client.Helpers;
using Microsoft.Extensions.Options;
using Discovery.BusinessLogic.Services.PhoneService;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.Inputs
{
    public class PhoneValidator : FieldValidatorBase<string>
    {
        private const string NullFieldValue = "8ED943AC-8376-46C3-89B7-6E727F8398D8";

        /// <summary>
        /// Keyed by field name. Each value is the phone input component whose Value and CountryCode
        /// are read when that field is validated, and each key gets a value accessor on first
        /// render.
        /// </summary>
        [Parameter]
        public Dictionary<string, DiscoveryInputPhone> PairedFieldsName { get; set; } = new();

        [Parameter]
        public string NewPhoneFieldName { get; set; }

        [Parameter]
        public List<string> OptionnalFields { get; set; } = new();

        [Parameter]
        public bool IsMobilePhone { get; set; }

        [Inject]
        public ICountryService CountryService { get; set; }

        [Inject]
        public IPhoneService PhoneService { get; set; }

        [Inject]
        public IStringLocalizer<PhoneValidator> Loc { get; set; }
        [Inject]
        public IStringLocalizer<ContactInformations> ContactInformationsLoc { get; set; }

        /// <summary>
        /// Queries PhoneService again on each access; nothing is cached here.
        /// </summary>
        public HashSet<CountryPhoneDto> Countries => PhoneService.GetCountriesForPhone();

        protected override void OnInitialized()
        {
            // Runs before base initialization, so a missing NewPhoneFieldName fails the component
            // at once with InvalidOperationException.
            CheckParameter(NewPhoneFieldName, nameof(NewPhoneFieldName));

            base.OnInitialized();
        }

        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            // Registration waits for the first render. The loop overwrites an accessor already
            // present for the same identifier instead of adding a second entry.
            if (firstRender && PairedFieldsName != null)
            {
                foreach (var field in PairedFieldsName)
                {
                    var fieldIdentifier = CheckFieldIntegrity(field.Key);

                    var newAccessor = CompileFunc(ref fieldIdentifier);

                    if (_getValueFuncs.TryGetValue(fieldIdentifier, out var oldAccessor))
                    {
                        _getValueFuncs[fieldIdentifier] = newAccessor;
                    }
                    else
                    {
                        _getValueFuncs.Add(fieldIdentifier, newAccessor);
                    }
                }
            }

        }

        protected override void ConnectEditContextEvents()
        {
            CurrentEditContext.OnFieldChanged += CurrentEditContext_OnFieldChanged;
            CurrentEditContext.OnValidationRequested += CurrentEditContext_OnValidationRequested;
        }

        protected override void DisconnectEditContextEvents()
        {
            CurrentEditContext.OnValidationRequested -= CurrentEditContext_OnValidationRequested;
            CurrentEditContext.OnFieldChanged -= CurrentEditContext_OnFieldChanged;
        }

        /// <summary>
        /// async void adapts the event delegate signature to the awaitable handler; the event
        /// raiser does not wait for it to finish.
        /// </summary>
        private async void CurrentEditContext_OnFieldChanged(object sender, FieldChangedEventArgs e) => await CurrentEditContext_OnFieldChangedAsync(sender, e);

        private async void CurrentEditContext_OnValidationRequested(object sender, ValidationRequestedEventArgs e) => await CurrentEditContext_OnValidationRequestedAsync(sender, e);

        private async Task CurrentEditContext_OnValidationRequestedAsync(object sender, ValidationRequestedEventArgs e)
        {
            OnValidationStart();

            object model = null;

            var hasChange = false;

            foreach (var fieldIdentifier in _getValueFuncs.Keys)
            {
                // The call is placed before the OR so every registered field is handled even after
                // an earlier one reported a change. model ends up as the first field's model.
                hasChange = await HandleFieldChangeAsync(fieldIdentifier) || hasChange;
                model ??= fieldIdentifier.Model;
            }

            OnValidationEnd();

            if (hasChange)
            {
                StoreErrors();
                CurrentEditContext.NotifyValidationStateChanged();

                (model as IViewModel<object>)?.StateHasChanged();
            }
        }

        private async Task CurrentEditContext_OnFieldChangedAsync(object sender, FieldChangedEventArgs e)
        {
            OnFieldValidationStart(e.FieldIdentifier);

            var hasChange = await HandleFieldChangeAsync(e.FieldIdentifier);

            OnFieldValidationEnd(e.FieldIdentifier);

            if (hasChange)
            {
                MessageStore.Clear(e.FieldIdentifier);

                StoreErrors();
                CurrentEditContext.NotifyValidationStateChanged();

                (e.FieldIdentifier.Model as IViewModel<object>)?.StateHasChanged();
            }
        }

        private async Task<bool> HandleFieldChangeAsync(FieldIdentifier fieldIdentifier)
        {
            // Fields not in PairedFieldsName, or paired with null, are left alone and report no
            // change.
            if (!PairedFieldsName.TryGetValue(fieldIdentifier.FieldName, out var phone) || phone is null) return false;

            var phoneNumber = phone.Value;
            var iso = phone.CountryCode;

            MessageStore.Clear(fieldIdentifier);

            // From here on, changed records whether this field's error list was altered. Each
            // later PushError or RemoveError sits before the OR so it always runs.
            var changed = ClearErrors(fieldIdentifier);

            // Blank numbers, and paired fields other than NewPhoneFieldName, stop after the
            // clearing above, so they never carry an error.
            if (!string.IsNullOrWhiteSpace(phoneNumber) && fieldIdentifier.FieldName == NewPhoneFieldName)
            {

                //Erreur pour la validité du numéro de tel
                if (!PhoneService.IsValid(phoneNumber, iso))
                {
                    changed = PushError(fieldIdentifier, Loc["InvalidPhoneNumberError"]) || changed;
                    // Returning early skips the mobile check, so at most one of the two errors is
                    // set.
                    return changed;
                }

                changed = RemoveError(fieldIdentifier, Loc["InvalidPhoneNumberError"]) || changed;

                if (IsMobilePhone)
                {
                    //Erreur si le numéro n'est pas un mobile
                    if (PhoneService.IsMobilePhone(phoneNumber, iso) == false)
                    {
                        changed = PushError(fieldIdentifier, Loc["InvalidMobilePhoneNumberError"]) || changed;
                        return changed;
                    }
                }

                // Reached when the number is valid and either IsMobilePhone is false or the number
                // is a mobile one. For example, with IsMobilePhone false a valid number ends with
                // both errors removed.
                changed = RemoveError(fieldIdentifier, Loc["InvalidMobilePhoneNumberError"]) || changed;

            }
            return changed;
        }

        /// <summary>
        /// Throws InvalidOperationException naming the parameter when its value is null, empty or
        /// whitespace.
        /// </summary>
        private static void CheckParameter(string message, string fieldName)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new InvalidOperationException($"Vous devez fournir une valeur au paramètre '{fieldName}'.");
            }
        }
    }
}
