/*
 * Backs a callback-request modal form. It seeds a CallBackModel with the given phone number, email
 * and a default appointment date, and works out which time slots can be offered for the chosen
 * date. It also lets the parent validate or reset the form. SetAvailableAppointments returns the
 * slot list and also stores it in AvailableAppointments, which the schedule placeholder reads, so
 * it must run before that placeholder is evaluated. _editForm must be assigned before
 * ValidateFormAsync is called, because it is dereferenced without a check.
 */
using System;
using System.Threading.Tasks;
using Discovery.ViewModels.Forms;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Linq;
using Discovery.BusinessLogic.Models.Contacts;
using Discovery.Client.Components.Inputs.Validations;
using Microsoft.Extensions.Localization;
using System.Collections.Generic;
using Discovery.Client.Helpers;

namespace Discovery.Client.Components.Ressources.Contacts;

public partial class CallBackCreateModalContent : ComponentBase
{
    private EditForm _editForm = null!;
    private AppointmentDateValidator _appointmentDateValidator = null!;

    public CallBackModel Model { get; private set; } = new();

    [Parameter]
    public string PhoneNumber { get; set; } = null!;

    [Parameter]
    public string Email { get; set; } = null!;

    [Parameter]
    public string ModalText { get; set; } = null!;

    [Inject]
    private IStringLocalizer<CallBackCreateModalContent> Loc { get; set; } = null!;

    [Parameter]
    public Dictionary<string, string> Licences { get; set; } = null!;

    public Dictionary<string, string> AvailableAppointments { get; set; } = null!;

    /// <summary>
    /// Licences must be set before this is read, since Any() is called on it directly.
    /// </summary>
    private string _licencePlaceHolder => Licences.Any() ? Loc["LicencePlaceholder"] : Loc["NoLicencePlaceHolder"];
    private string _schedulePlaceHolder => AvailableAppointments.Any() ? Loc["AppointementSchedulePlaceholder"] : Loc["NoAppointementSchedulePlaceholder"];

    protected override void OnInitialized()
    {
        Model.AppointmentDate = SetInitialDateTime();
        Model.PhoneNumber = PhoneNumber;
        Model.Email = Email;
        base.OnInitialized();
    }

    private Dictionary<string, string> SetAvailableAppointments()
    {
        var availableAppointements = new Dictionary<string, string>();

        // With no date chosen, the list stays empty.
        if (Model.AppointmentDate is not null)
        {
            if (Model.AppointmentDate.Value.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday)
            {
                AvailableAppointments = availableAppointements;
                return availableAppointements;
            }

            // The date is matched against NationalDaysOff as an unpadded day/month string, so 5
            // March becomes "5/3".
            var dateString = $"{Model.AppointmentDate.Value.Day}/{Model.AppointmentDate.Value.Month}";
            if (DateHelper.NationalDaysOff.Contains(dateString))
            {
                AvailableAppointments = availableAppointements;
                return availableAppointements;
            }

            // DateTime.Today is midnight, so any time on today's date passes this check and only
            // earlier days are rejected.
            if (Model.AppointmentDate < DateTime.Today)
            {
                AvailableAppointments = availableAppointements;
                return availableAppointements;
            }

            // For today, a slot is offered only while its start hour is still ahead. At 11:30 the
            // hour is 11, so only 12h-14h and 14h-17h remain, and from 14:00 on nothing is
            // offered.
            if (Model.AppointmentDate.Value.Date == DateTime.Today)
            {
                if (DateTime.Now.Hour < 10)
                {
                    availableAppointements.Add("10h-12h", "10h-12h");
                }

                if (DateTime.Now.Hour < 12)
                {
                    availableAppointements.Add("12h-14h", "12h-14h");
                }

                if (DateTime.Now.Hour < 14)
                {
                    availableAppointements.Add("14h-17h", "14h-17h");
                }
            }
            else
            {
                availableAppointements.Add("10h-12h", "10h-12h");
                availableAppointements.Add("12h-14h", "12h-14h");
                availableAppointements.Add("14h-17h", "14h-17h");
            }
        }

        AvailableAppointments = availableAppointements;
        return availableAppointements;
    }

    public async Task<bool> ValidateFormAsync()
    {
        // The awaited boolean is the form's validity, and the re-render lets validation messages
        // appear.
        var result = await _editForm.EditContext!.ValidateAsync();
        StateHasChanged();
        return result;
    }

    public void ResetForm()
    {
        // A fresh model replaces the old one, so it picks up the current PhoneNumber and Email
        // parameters.
        Model = new CallBackModel
        {
            AppointmentDate = SetInitialDateTime(),
            PhoneNumber = PhoneNumber,
            Email = Email
        };
    }

    /// <summary>
    /// Weekends move the date to Monday. From 14:00 on, when today's last slot has started, it
    /// moves to the next weekday, so Friday at 15:00 adds 3 days. The current time of day is kept
    /// in the result.
    /// </summary>
    public DateTime SetInitialDateTime()
    {
        if (DateTime.Now.DayOfWeek == DayOfWeek.Saturday)
        {
            return DateTime.Now.AddDays(2);
        }

        if (DateTime.Now.DayOfWeek == DayOfWeek.Sunday)
        {
            return DateTime.Now.AddDays(1);
        }

        if (DateTime.Now.Hour >= 14)
        {
            if (DateTime.Now.DayOfWeek == DayOfWeek.Friday)
            {
                return DateTime.Now.AddDays(3);
            }

            return DateTime.Now.AddDays(1);
        }

        return DateTime.Now;
    }
}
