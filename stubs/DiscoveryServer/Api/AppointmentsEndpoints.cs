// Stand-in for the web API: the contact page's checks (api/v1/appointments/licences, hasAssistance, isPremium,
// countrybylicences) and its call-back requests (callBack, premiumCallBack), recorded in the store.
using DiscoveryServer.Store;
using Privivan.Authentification.Dtos;

namespace DiscoveryServer.Api;

public static class AppointmentsEndpoints
{
    public static void MapAppointments(this RouteGroupBuilder api)
    {
        var appointments = api.MapGroup("/appointments");

        // The checks read the signed-in user's own tier only.
        appointments.MapGet("/licences/{pcfCode}", (string pcfCode, HttpContext context, DataStore store)
            => OwnTier(store, context, pcfCode, () => store.LicenceLabelsOf(pcfCode)));
        appointments.MapGet("/hasAssistance/{pcfCode}", (string pcfCode, HttpContext context, DataStore store)
            => OwnTier(store, context, pcfCode, () => store.HasAssistance(pcfCode, "Assistance")));
        appointments.MapGet("/isPremium/{pcfCode}", (string pcfCode, HttpContext context, DataStore store)
            => OwnTier(store, context, pcfCode, () => store.HasAssistance(pcfCode, "Premium")));

        // Licence numbers joined with "-"; the country of the tier that holds them, 404 when none.
        appointments.MapGet("/countrybylicences/{licNumbers}", (string licNumbers, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.CountryOfLicences(licNumbers.Split('-')) is { } country ? Results.Ok(country) : Results.NotFound();
            }
        });

        // A call-back: a phone number and an e-mail to reach the caller.
        appointments.MapPost("/callBack", (WebCallbackDto callBack, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (store.CurrentUser(context)?.User.PcfCode is not { } pcfCode)
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                return string.IsNullOrWhiteSpace(callBack.PhoneNumber) || string.IsNullOrWhiteSpace(callBack.Email)
                    ? Results.BadRequest("A call-back needs a phone number and an e-mail.")
                    : Results.Ok(store.AddCallBack(pcfCode, "Classic", callBack).Id);
            }
        });

        // A premium call-back: only while the tier's premium assistance is in force, for one of its licences, at a chosen slot.
        appointments.MapPost("/premiumCallBack", (WebCallbackDto callBack, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (store.CurrentUser(context)?.User.PcfCode is not { } pcfCode || !store.HasAssistance(pcfCode, "Premium"))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                return !store.LicenceLabelsOf(pcfCode).ContainsKey(callBack.LicenceNumber.ToString())
                       || callBack.ScheduledAppointmentDate is null || string.IsNullOrWhiteSpace(callBack.ScheduledAppointmentTimeSlot)
                    ? Results.BadRequest("A premium call-back needs one of the tier's licences, a date and a time slot.")
                    : Results.Ok(store.AddCallBack(pcfCode, "Premium", callBack).Id);
            }
        });
    }

    private static IResult OwnTier<T>(DataStore store, HttpContext context, string pcfCode, Func<T> read)
    {
        lock (store.Sync)
        {
            return DataStore.SameTier(store.CurrentUser(context)?.User.PcfCode, pcfCode) ? Results.Ok(read()) : Results.StatusCode(StatusCodes.Status403Forbidden);
        }
    }
}
