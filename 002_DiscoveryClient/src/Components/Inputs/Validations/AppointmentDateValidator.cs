/*
 * Checks an appointment date field of the edit form, both on whole-form validation and when that
 * field changes. OnInitialized requires Model and registers a value accessor for DateFieldName,
 * which GetFieldValue then uses. ValidateField rejects, in order, weekend dates, days off, past
 * dates and today after 14:59, setting at most one error. A date passing all checks triggers
 * RefreshComponent. When errors changed, they are stored, the context is notified and, for a view
 * model, a re-render is requested.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using Discovery.Client.Helpers;

namespace Discovery.Client.Components.Inputs.Validations
{
    public class AppointmentDateValidator : FieldValidatorBase<DateTime?>
    {
        [Parameter]
        public object Model { get; set; }

        [Parameter]
        public string DateFieldName { get; set; }

        [Parameter]
        public ComponentBase ParentView { get; set; }

        [Inject]
        public IStringLocalizer<AppointmentDateValidator> Loc { get; set; }

        [Parameter]
        public Action RefreshComponent { get; set; }

        protected override void OnInitialized()
        {
            if (Model == null)
            {
                throw new InvalidOperationException($"Vous devez fournir une valeur au paramètre '{nameof(Model)}'.");
            }

            base.OnInitialized();

            var fieldIdentifier = CurrentEditContext.Field(DateFieldName);
            var accessor = CompileFunc(ref fieldIdentifier);

            _getValueFuncs.Add(fieldIdentifier, accessor);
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

        private async void CurrentEditContext_OnValidationRequested(object sender, ValidationRequestedEventArgs e)
        {
            var fieldIdentifier = CurrentEditContext.Field(DateFieldName);
            MessageStore.Clear(fieldIdentifier);
            var model = fieldIdentifier.Model;
            // Clears all errors of the base list, not only this field's. The returned flag makes
            // sure errors are still stored and announced when validation itself reports no change.
            var cleared = ClearErrors();

            OnValidationStart();

            // ValidateField runs before the OR, so it is evaluated even when errors were already
            // cleared.
            if (await ValidateField(fieldIdentifier) || cleared)
            {
                StoreErrors();
                CurrentEditContext.NotifyValidationStateChanged();

                if (IsViewModel)
                {
                    (model as IViewModel<object>)?.StateHasChanged();
                }
            }

            OnValidationEnd();
        }

        private async Task<bool> ValidateField(FieldIdentifier fieldIdentifier)
        {
            MessageStore.Clear(fieldIdentifier);

            var changed = ClearErrors(fieldIdentifier);
            var fieldValue = GetFieldValue(ref fieldIdentifier);

            // An empty date gets no error.
            if (fieldValue == null) return changed;

            //Error si le rdv ou la consultation sont le weekend
            if (fieldValue.Value.DayOfWeek == DayOfWeek.Saturday || fieldValue.Value.DayOfWeek == DayOfWeek.Sunday)
            {
                changed = PushError(fieldIdentifier, Loc["WeekEndDate"]) || changed;
                return changed;
            }

            //Error si le rdv ou le consultation sont pris les jours fériés
            string formatFieldValue = $"{fieldValue.Value.Day}/{fieldValue.Value.Month}";
            // The key is day/month without zero padding (5 March gives "5/3") and is matched
            // against DateHelper.NationalDaysOff. The second test compares the date part with the
            // dates DateHelper returns for that year.
            if (DateHelper.NationalDaysOff.Contains(formatFieldValue) || DateHelper.GetDateMondayPaqueAndAscensionByYear(fieldValue.Value.Year).Contains(fieldValue.Value.Date))
            {
                changed = PushError(fieldIdentifier, Loc["NationalDayOff"]) || changed;
                return changed;
            }

            // Compares the full value, so a time later today does not count as past; only values
            // before midnight today fail.
            if (fieldValue < DateTime.Today)
            {
                changed = PushError(fieldIdentifier, Loc["InvalidDate"]) || changed;
                return changed;
            }

            // Equality with DateTime.Today holds only for a value at midnight today. From 15:00
            // on, when Hour exceeds 14, the date is refused, while at 14:59 it still passes.
            if (fieldValue is not null && fieldValue == DateTime.Today)
            {
                if (DateTime.Now.Hour > 14)
                {
                    changed = PushError(fieldIdentifier, Loc["NoMoreAppointment"]) || changed;
                    return changed;
                }
            }

            // Reached only when every check passes, so the parent refresh follows a successful
            // validation.
            refreshParentComponent();
            return changed;
        }

        private async void CurrentEditContext_OnFieldChanged(object sender, FieldChangedEventArgs e)
        {
            var model = e.FieldIdentifier.Model;
            // Changes to other fields are ignored.
            if (e.FieldIdentifier.FieldName != DateFieldName) return;

            MessageStore.Clear(e.FieldIdentifier);
            var cleared = ClearErrors();
            OnFieldValidationStart(e.FieldIdentifier);

            if (await ValidateField(e.FieldIdentifier) || cleared)
            {
                StoreErrors();
                CurrentEditContext.NotifyValidationStateChanged();

                if (IsViewModel)
                {
                    (model as IViewModel<object>)?.StateHasChanged();
                }
            }

            OnFieldValidationEnd(e.FieldIdentifier);
        }

        public void refreshParentComponent()
        {
            RefreshComponent();
        }
    }
}
