/*
 * Checks that the value of the current password field matches the signed-in user's password. The
 * check runs only on whole-form validation, where LoginService is called with the current user's
 * id. Any field change merely clears the field's messages and the error list until the next
 * submit. A blank value is treated as correct and gets no error.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Discovery.BusinessLogic.Services;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

namespace Discovery.Client.Components.Inputs.Validations
{
    public class CheckActualPasswordValidator : FieldValidatorBase<string>
    {
        [Parameter]
        public Dictionary<string, DiscoveryInputPassword> PairedFieldsName { get; set; } = new();

        [Inject]
        public ILoginService LoginService { get; set; }

        [Inject]
        public IUserService UserService { get; set; }

        [Inject]
        public IStringLocalizer<CheckACtualPasswordValidatorLoc> Loc { get; set; }

        [Parameter]
        public string ActualPasswordFieldName { get; set; }

        protected override void OnInitialized()
        {
            // Runs before base initialization so a missing ActualPasswordFieldName fails at once.
            // The field's value accessor is then registered for GetFieldValue.
            CheckParameter(ActualPasswordFieldName, nameof(ActualPasswordFieldName));

            base.OnInitialized();

            var actualpasswordFieldIdentifier = CurrentEditContext.Field(ActualPasswordFieldName);
            var actualpasswordAccessor = CompileFunc(ref actualpasswordFieldIdentifier);

            _getValueFuncs.Add(actualpasswordFieldIdentifier, actualpasswordAccessor);
        }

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

        private void CurrentEditContext_OnFieldChanged(object sender, FieldChangedEventArgs args)
        {
            // Triggered by a change to any field, not only the password one, and it does not
            // revalidate.
            MessageStore.Clear(CurrentEditContext.Field(ActualPasswordFieldName));
            ClearErrors();
        }
        private async void CurrentEditContext_OnValidationRequested(object sender, ValidationRequestedEventArgs e)
        {
            OnValidationStart();
            var actualPasswordFieldIdentifier = CurrentEditContext.Field(ActualPasswordFieldName);

            MessageStore.Clear(actualPasswordFieldIdentifier);
            // The ClearErrors result is not kept, so errors are stored and the context notified
            // only when ValidateField reports a change.
            ClearErrors();

            if (await ValidateField(actualPasswordFieldIdentifier))
            {
                StoreErrors();
                CurrentEditContext.NotifyValidationStateChanged();
            }

            OnValidationEnd();
        }

        /// <summary>
        /// Vérifie que le mot de passe actuel est correct
        /// </summary>
        /// <returns>Boolean</returns>
        protected async Task<bool> ValidateField(FieldIdentifier fieldIdentifier)
        {
            //Retire l'erreur si le mot de passe actuel est correct, l'ajoute sinon
            var hasChanges = false ;

            // Other field names pass through with no change reported.
            if (fieldIdentifier.FieldName == ActualPasswordFieldName)
            {
                var actualPasswordfieldValue = GetFieldValue(ref fieldIdentifier);
                // A blank value counts as correct, so no server call is made and any earlier error
                // is removed.
                var isCorrectPassword = string.IsNullOrWhiteSpace(actualPasswordfieldValue);

                if (!isCorrectPassword)
                    isCorrectPassword = await CheckPassword(actualPasswordfieldValue);

                // Exactly one of RemoveError or PushError runs, and its result decides whether the
                // caller stores and announces errors.
                if(isCorrectPassword)
                    hasChanges = RemoveError(fieldIdentifier, Loc["IncorrectPassword"]) || hasChanges;
                else
                    hasChanges = PushError(fieldIdentifier, Loc["IncorrectPassword"]) || hasChanges;
            }

            return hasChanges;
        }

        private static void CheckParameter(string message, string fieldName)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new InvalidOperationException($"Vous devez fournir une valeur au paramètre '{fieldName}'.");
            }
        }

        /// <summary>
        /// Fait un appel API pour vérifier le mot de passe actuel de l'utilisateur courant
        /// </summary>
        private async Task<bool> CheckPassword(string fieldValue, CancellationToken ct = default)
        {
            // A token that is already cancelled yields false before any call. The caller passes no
            // token, so the default token applies.
            if (ct.IsCancellationRequested) return false;

            // Blank input is refused here without calling LoginService. Otherwise the result comes
            // from LoginService.CheckActualPassword for UserService.CurrentUser.Id.
            bool isCorrect = !string.IsNullOrWhiteSpace(fieldValue);
            if (isCorrect)
                isCorrect = await LoginService.CheckActualPassword(UserService.CurrentUser.Id, fieldValue, ct);

            return isCorrect;
        }
    }
}
