// Stand-in for the web API: online backups (api/v1/OnlineBackup…), read and written by OnlineBackupService.
using Discovery.BusinessLogic.Models;
using Discovery.Dto.OnlineBackup;
using DiscoveryServer.Store;
using Privivan.Common.Paginate;

namespace DiscoveryServer.Api;

/// <summary>
/// A user sees the backups of their own tier only (403 for another tier, 404 for a backup that is
/// not theirs); renaming and deleting take an admin of the tier. Each change goes in the history.
/// </summary>
public static class OnlineBackupEndpoints
{
    public static void MapOnlineBackup(this RouteGroupBuilder api)
    {
        var backups = api.MapGroup("/OnlineBackup");

        backups.MapGet("/{pcfCode}", (string pcfCode, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return IsOwnTier(store, context, pcfCode)
                    ? Results.Ok(context.Request.Paginate(store.OnlineBackupsOf(pcfCode).Select(b => DataStore.Copy(b.Backup))))
                    : Results.Forbid();
            }
        });

        backups.MapGet("/{pcfCode}/history", (string pcfCode, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!IsOwnTier(store, context, pcfCode))
                {
                    return Results.Forbid();
                }

                var page = context.Request.Paginate(store.Data.OnlineBackupEvents
                    .Where(e => string.Equals(e.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase)));
                return Results.Ok(new PaginatedResponse<OnlineBackupHistoryDto>(page.Datas.Select(DataStore.ToDto).ToList(), page.TotalItems));
            }
        });

        backups.MapGet("/{pcfCode}/fileSizes", (string pcfCode, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return IsOwnTier(store, context, pcfCode) ? Results.Ok(store.OnlineBackupFileSizesOf(pcfCode).ToList()) : Results.Forbid();
            }
        });

        backups.MapGet("/download/{backupId:int}", (int backupId, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (OwnBackup(store, context, backupId) is not { } backup)
                {
                    return Results.NotFound();
                }

                store.AddOnlineBackupEvent(backup, BackupEvent.DownloadBackup);
                return Results.File(DataStore.OnlineBackupBytes(backup.Backup), "application/zip", backup.Backup.FileName);
            }
        });

        // Only the name the user gives it changes; a blank name is refused.
        backups.MapPut("", (OnlineBackupDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (OwnBackup(store, context, dto.Id) is not { } backup)
                {
                    return Results.NotFound();
                }
                if (!IsAdmin(store, context))
                {
                    return Results.Forbid();
                }
                if (string.IsNullOrWhiteSpace(dto.CustomName))
                {
                    return Results.BadRequest();
                }

                backup.Backup.CustomName = dto.CustomName.Trim();
                store.AddOnlineBackupEvent(backup, BackupEvent.UpdateBackup);
                return Results.Ok();
            }
        });

        backups.MapPost("/delete/{backupId:int}", (int backupId, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Delete(store, context, new[] { backupId });
            }
        });

        // All or nothing: one id that is not the user's deletes none.
        backups.MapPost("/delete", (int[] backupIds, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Delete(store, context, backupIds);
            }
        });
    }

    private static IResult Delete(DataStore store, HttpContext context, IReadOnlyCollection<int> backupIds)
    {
        var found = backupIds.Select(id => OwnBackup(store, context, id)).ToList();
        if (found.Count == 0 || found.Any(b => b is null))
        {
            return Results.NotFound();
        }
        if (!IsAdmin(store, context))
        {
            return Results.Forbid();
        }

        foreach (var backup in found)
        {
            store.Data.OnlineBackups.Remove(backup!);
            store.AddOnlineBackupEvent(backup!, BackupEvent.DeleteBackup);
        }
        return Results.Ok();
    }

    private static bool IsOwnTier(DataStore store, HttpContext context, string pcfCode)
        => string.Equals(store.CurrentUser(context)?.User.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase);

    private static bool IsAdmin(DataStore store, HttpContext context)
        => store.CurrentUser(context)?.User.Roles.Contains("Admin", StringComparer.OrdinalIgnoreCase) == true;

    private static StoredOnlineBackup? OwnBackup(DataStore store, HttpContext context, int backupId)
        => store.FindOnlineBackup(backupId) is { } backup && IsOwnTier(store, context, backup.PcfCode) ? backup : null;
}
