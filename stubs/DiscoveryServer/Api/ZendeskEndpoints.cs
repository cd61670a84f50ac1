// Stand-in for the web API: support tickets (api/v1/zendesk/tickets) and the files they refer to (api/v1/files/{groupKey}), recorded in the store.
using System.Text.Json;
using DiscoveryServer.Store;

namespace DiscoveryServer.Api;

public static class ZendeskEndpoints
{
    public static void MapZendesk(this RouteGroupBuilder api)
    {
        // ZendeskService's ticket; a ticket needs a subject. Answers the new ticket's number.
        api.MapPost("/zendesk/tickets", (JsonElement ticket, DataStore store) =>
        {
            var stored = new StoredTicket { Ticket = ticket.Clone(), CreatedAt = DateTime.UtcNow };
            if (string.IsNullOrWhiteSpace(stored.Field("Subject")))
            {
                return Results.BadRequest("A ticket needs a subject.");
            }

            lock (store.Sync)
            {
                stored.Id = store.Data.Tickets.Count + 1;
                store.Data.Tickets.Add(stored);
            }

            return Results.Ok(new { id = stored.Id });
        });

        // One multipart file per call, its form field named after the file's key.
        api.MapPost("/files/{groupKey}", async (string groupKey, HttpRequest request, DataStore store) =>
        {
            if (!request.HasFormContentType)
            {
                return Results.BadRequest();
            }

            var form = await request.ReadFormAsync();
            if (form.Files.Count == 0)
            {
                return Results.BadRequest("No file.");
            }

            lock (store.Sync)
            {
                var by = store.CurrentUser(request.HttpContext)?.User.Email;
                foreach (var file in form.Files)
                {
                    store.Data.Files.Add(new StoredFile
                    {
                        GroupKey = groupKey, Key = file.Name, FileName = file.FileName,
                        ContentType = file.ContentType, Size = file.Length, UploadedBy = by,
                    });
                }
            }

            return Results.Ok();
        });
    }
}
