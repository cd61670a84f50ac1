/*
 * Turns subscription and add-on models into display values for a licences screen: localized texts,
 * icons, icon styles, a CSS class name, formatted dates and show/hide flags. All members are
 * static and keep no state. Add-on members decide from IsTacite and from whether ExpirationDate
 * has passed, while subscription members use the last schedule's payment status and date. Dates go
 * through DateToString, and texts come from the passed localizer.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Bill;
using Privivan.Blazor.Components.Icon;
using Microsoft.Extensions.Localization;
using System.Globalization;

namespace Discovery.Client.Components.LicensesServices;
public static class SoftwaresAndServicesHelper
{
    public static string GetServiceInfoText(IStringLocalizer<SoftwareAndServices> loc, SoftwareAddonsModel model)
    {
        // The DigiCompta adjustment below changes only the date shown in the text; the active and
        // expired checks further down still read the unadjusted ExpirationDate.
        DateTime? expirationDate = model.ExpirationDate;
        if ((model.Id == "DIGICPTA" || model.Id == "DIGICPTM") && model.ExpirationDate.HasValue)
        {
            expirationDate = GetDigiComptaExpirationDate(model);
        }
        if (!HasService(model))
            return loc["NoRenewal"];
        // HasService has already ensured that ExpirationDate has a value here; DateTime.MinValue
        // is reported as missing information rather than as an old expiry.
        if (model.ExpirationDate.HasValue && model.ExpirationDate.Value == DateTime.MinValue)
            return loc["MissingInformation"];
        // Models whose date has passed get the same ExpiredSince text whether tacit or not; only
        // active models differ by tacit renewal.
        if (!model.IsTacite && IsActif(model.ExpirationDate))
            return string.Format(loc["DoItBefore"], DateToString(expirationDate));
        else if (model.IsTacite && IsActif(model.ExpirationDate))
            return string.Format(loc["TaciteReconduction"], DateToString(expirationDate));
        else if (!model.IsTacite && !IsActif(model.ExpirationDate))
            return string.Format(loc["ExpiredSince"], DateToString(expirationDate));
        else if (model.IsTacite && !IsActif(model.ExpirationDate))
            return string.Format(loc["ExpiredSince"], DateToString(expirationDate));
        else
            return string.Empty;
    }

    public static Icons GetServiceIcon(SoftwareAddonsModel model)
    {
        // A passed date gives the check icon whatever IsTacite is; only an active tacit model gets
        // the alert icon.
        if (!model.IsTacite && IsActif(model.ExpirationDate))
            return Icons.CheckCircle;
        else if (model.IsTacite && IsActif(model.ExpirationDate))
            return Icons.Alert_1;
        else if (!model.IsTacite && !IsActif(model.ExpirationDate))
            return Icons.CheckCircle;
        else if (model.IsTacite && !IsActif(model.ExpirationDate))
            return Icons.CheckCircle;
        else
            return Icons.Alert_1;
    }

    public static IconStyle GetServiceIconStyle(SoftwareAddonsModel model)
    {
        if (!model.IsTacite && IsActif(model.ExpirationDate))
            return IconStyle.Success;
        else if (model.IsTacite && IsActif(model.ExpirationDate))
            return IconStyle.Warning;
        else if (!model.IsTacite && !IsActif(model.ExpirationDate))
            return IconStyle.Error;
        else if (model.IsTacite && !IsActif(model.ExpirationDate))
            return IconStyle.Error;
        else
            return IconStyle.Warning;
    }

    public static bool HasService(SoftwareAddonsModel softwareAddonsModel)
    {
        // A null ExpirationDate counts as no service even when the Id is not NOSERV.
        return softwareAddonsModel.Id != "NOSERV" && softwareAddonsModel.ExpirationDate.HasValue;
    }
    /// <summary>
    ///  Donne true si la date est dans le futur
    /// </summary>
    public static bool IsActif(DateTime? expirationDate) => expirationDate.HasValue && expirationDate.Value >= DateTime.UtcNow;

    public static string BuyDateToString(SoftwaresAndServicesModel model)
    {
        return DateToString(model.BuyDate);
    }

    public static string NextPaymentDateToString(SoftwaresAndServicesModel model)
    {
        return DateToString(model.LastScheduleDate ?? DateTime.MaxValue);
    }

    public static string FolderAvailabilityWarningMessage(IStringLocalizer<SoftwareAndServices> loc, SoftwaresAndServicesModel model)
    {
        string warningString = loc["FolderAvailabilityWarning"];
        // The folder stays available for 90 days after the last schedule date; with no schedule
        // date, DateTime.MaxValue is formatted instead.
        return string.Format(warningString, DateToString(model.LastScheduleDate?.AddDays(90) ?? DateTime.MaxValue));
    }

    public static string? DateToString(DateTime? date)
    {
        // The "d" pattern gives the current UI culture's short date; a null date yields null.
        return date?.ToString("d", CultureInfo.CurrentUICulture);
    }

    public static bool NoRenewal(SoftwaresAndServicesModel model)
    {
        return NoServicesAndModules(model) || Paid(model);
    }

    public static bool CanShowRenewalIcon(SoftwaresAndServicesModel model)
    {
        // A tacit subscription shows the icon only once its last schedule payment is Expired; a
        // non-tacit one shows it whenever renewal is not ruled out.
        return !NoRenewal(model) && (!model.IsTacite || TaciteExpired(model));
    }
    public static bool CanShowRenewalIcon(SoftwareAddonsModel model)
    {
        // Unlike the overload above, this decides from the expiration date rather than from a
        // payment status.
        return HasService(model) && (!model.IsTacite || (model.IsTacite && !IsActif(model.ExpirationDate)));
    }

    public static IconStyle RenewalIconStyle(SoftwaresAndServicesModel model)
    {
        return Expired(model) ? IconStyle.Error : IconStyle.Success;
    }

    public static bool TaciteExpired(SoftwaresAndServicesModel model)
    {
        return model.IsTacite && Expired(model);
    }

    public static bool TaciteNotExpired(SoftwaresAndServicesModel model)
    {
        return model.IsTacite && !Expired(model);
    }

    public static bool NotTaciteExpired(SoftwaresAndServicesModel model)
    {
        return !model.IsTacite && Expired(model);
    }

    public static bool NotTaciteNotExpired(SoftwaresAndServicesModel model)
    {
        return !model.IsTacite && !Expired(model);
    }

    public static bool Paid(SoftwaresAndServicesModel model)
    {
        return model.LastSchedulePaymentStatus == PaymentStatusDto.Paid;
    }

    public static bool Expired(SoftwaresAndServicesModel model)
    {
        return model.LastSchedulePaymentStatus == PaymentStatusDto.Expired;
    }

    public static bool Expired(DateTime date)
    {
        // Strictly before the current UTC time, so a date equal to now is not expired, consistent
        // with IsActif's inclusive comparison.
        return date < DateTime.UtcNow;
    }

    public static bool NoServices(SoftwaresAndServicesModel model)
    {
        // A null or empty list, or a single NOSERV entry, means no service; the null case
        // short-circuits before Services.Count is read.
        return (model.Services?.Count ?? 0) == 0 || (model.Services.Count == 1 && model.Services.First().Id == "NOSERV");
    }

    public static bool NoServicesAndModules(SoftwaresAndServicesModel model)
    {
        return NoServices(model) && (model.ComplementaryServices?.ToList().Count ?? 0) == 0 && (model.Modules?.Count ?? 0) == 0;
    }

    public static bool CanGetExpiredFolderInformation(SoftwaresAndServicesModel model)
    {
        // True during the 90 days after the last schedule date once payment is Expired; without a
        // schedule date MaxValue is used, so that window never closes.
        return model.IsSaas && Expired(model) && !Expired(model.LastScheduleDate?.AddDays(90) ?? DateTime.MaxValue);
    }

    public static string RenewalInformationColor(SoftwaresAndServicesModel model)
    {
        return Expired(model) ? "renewal-information-color" : string.Empty;
    }

    /// <summary>
    /// Si l'expiration digicompta dépasse l'année courante, on la ramène à l'année suivante en annuel, ou à un mois à partir d'aujourd'hui en mensuel.
    /// </summary>
    public static DateTime GetDigiComptaExpirationDate(SoftwareAddonsModel model)
    {
        DateTime date = model.ExpirationDate!.Value;
        // Local time is used here, whereas IsActif and Expired compare with UTC.
        DateTime now = DateTime.Now.Date;
        // Expiries in the current year or earlier come back unchanged, as do later ones for any Id
        // other than the two below.
        if (date.Year <= now.Year)
            return date;
        // For annual subscriptions, the month and day are kept (Feb 29 becomes Feb 28 in a non-leap
        // year) and the year is moved to next year.
        // For example, an expiry three years ahead becomes the same day next year.
        if (model.Id == "DIGICPTA")
            date = date.Date.AddYears(DateTime.Now.Year + 1 - date.Year);
        // Monthly subscriptions become one month after today, with AddMonths clamping to the last
        // day of a shorter month.
        if (model.Id == "DIGICPTM")
        {
            date = now.AddMonths(1);
        }
        return date;
    }
}
